/*
 * Runs the D-COM gateway's control layer as a single object: the private constructor creates a
 * CTLInterface and subscribes a handler to each of its events. Most handlers forward a get or set
 * to the ConfigInfoXML singleton, or forward a file or serial-number request to FileTaskManager or
 * ManageInstTran. onInitialDCOMSystem performs start-up in a fixed order: it wires the other
 * singletons to this interface and the UI, resets timestamps and link state, prepares directories
 * and databases, starts the remoting servers and finally initialises WanM. Login and logoff run on
 * worker threads or on the caller's thread, and a closed connection stops the worker threads.
 * Messages from the three worker threads, plus a thread-state snapshot, go to four size-capped log
 * files through serializeRealMessage, which keeps a stream, a writer and a recent-line buffer for
 * each file. UiInterface must be assigned before the interface events fire, because most handlers
 * call uiInterface without a null check.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using MISAREN;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.MACL;
using MISAREN.DCOM.InstTran;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.DBFile;
using MISAREN.DCOM.FileTranTask;
using MISAREN.Log;
using MISAREN.DCOM.ControlerInterface;
using System.Web.Services.Protocols;
using System.Net;
using MISAREN.DCOM.Monitor;
using MISAREN.DCOM.XMLStreamUI;
using System.Runtime.Remoting;
using MISAREN.DCOM.ISTUserManagement;
using MISAREN.DCOM.ISTVoucher;
using MISAREN.DCOM.ISTConfig;
using MISAREN.DCOM.ISTBIZ;
using MISAREN.DCOM.SyncDCOMMainPC;
using MISAREN.DCOM.WanM;

namespace MISAREN.DCOM.Business
{
  /// <summary>
  /// ctlDcom主要用于initial DCOM系统参数，特别是initial UI的错误状态
  /// 
  /// </summary>
  public class ctlDCOM
  {
    #region Private attributes

    /// <summary>
    /// Field initializers run when the singleton is constructed, so these paths are fixed from
    /// LogFileDir as it is at that moment; changing LogFileDir later does not move these logs.
    /// </summary>
    private string recvLogFileName = ConfigInfoXML.GetInstance().LogFileDir + "\\RecvMsgThread.log";
    private string sendFileDataLogFileName = ConfigInfoXML.GetInstance().LogFileDir + "\\SendFileDataThread.log";
    private string sendInstLogFileName = ConfigInfoXML.GetInstance().LogFileDir + "\\SendInstThread.log";
    private string threadStateLogFileName = ConfigInfoXML.GetInstance().LogFileDir + "\\ThreadState.log";
    /// <summary>
    /// Each buffer holds the latest lines of one log, at most REALMESSAGELOCALBUFFERSIZE of them.
    /// When the file is truncated, serializeRealMessage replays this buffer so the new file does
    /// not start empty.
    /// </summary>
    private List<string> recvBuffer=new List<string>();
    private List<string> sendFileDataBuffer = new List<string>();
    private List<string> sendInstBuffer = new List<string>();
    private List<string> threadStateBuffer = new List<string>();
    /// <summary>
    /// These stay null until the first message for their log arrives. serializeRealMessage opens
    /// them then and replaces them on roll-over, which is why they are passed by ref.
    /// </summary>
    private FileStream recvFileStream = null;
    private FileStream sendFileDataFileStream = null;
    private FileStream sendInstFileStream = null;
    private FileStream threadStateFileStream = null;
    /// <summary>
    /// Sliding window size: once 60 lines are buffered, each new line drops the oldest.
    /// </summary>
    private const int REALMESSAGELOCALBUFFERSIZE = 60;
    /// <summary>
    /// The size check runs before a write, so a file can grow past this by the line or lines
    /// written after the limit was crossed.
    /// </summary>
    private const int REALMESSAGEFILESIZE = 1000*1000;//文件的最大字节数
    private StreamWriter sendInstStreamWriter = null;
    private StreamWriter sendFileDataStreamWriter = null;
    private StreamWriter recvStreamWriter = null;
    private StreamWriter threadStateStreamWriter = null;
    /// <summary>
    /// Only GetInstance calls this. The handlers are subscribed here, before any caller can reach
    /// the interface. logger and config are field initializers, so they are already set when
    /// setCTLInterface runs.
    /// </summary>
    private ctlDCOM()
    {
      ctlInterface = new CTLInterface();
      setCTLInterface();
    }

    /// <summary>
    /// 删除过期的日志
    /// </summary>
    /// <param name="_logCount">保留日志文件的最大个数，0代表不保留,400代表保留400个</param>
    /// <returns>执行情况,0表示成功</returns>
    private int deleteOutdateLog(int _logCount)
    {
      // Uses the directory of LogFilePath, not LogFileDir, so this pruning can touch a different
      // folder from the thread logs.
      string logDir = Path.GetDirectoryName(ConfigInfoXML.GetInstance().LogFilePath);
      string[] logFiles = Directory.GetFiles(logDir,ConfigInfoXML.IscpLogWildName);
      // Sorting by name places the files to delete at the front. The loop walks from index Length
      // - _logCount - 1 down to 0, keeping the last _logCount. Example: 35 files with _logCount 30
      // gives a start index of 4, so indices 4..0 (five files) are deleted and 30 remain. With
      // fewer than _logCount files the start index is negative and nothing is deleted. With
      // _logCount 0 every file is deleted.
      Array.Sort(logFiles);
      for (int currentLogIndex = logFiles.Length - _logCount - 1;
        currentLogIndex >= 0;
        currentLogIndex--)
      {
        File.Delete(logFiles[currentLogIndex]);
      }

      logFiles = null;

      // The result is always 0. Errors from GetFiles or File.Delete surface as exceptions, not as
      // a return code.
      return 0;
    }

    /// <summary>
    /// Appends two timestamped lines to ThreadState.log through the same rolling writer as the
    /// other logs: first the running positions, then the thread states of the instruction-send,
    /// file-data-send and receive threads.
    /// </summary>
    internal void RefreshThreadState()
    {
      serializeRealMessage(threadStateLogFileName, ref threadStateFileStream, ref threadStateStreamWriter, ref threadStateBuffer,
        DateTime.Now.ToString()+"\t发送指令线程运行位置:"
        + SendInstDataThread.RunningPosition+",发送文件数据线程运行位置:"+SendFileDataThread.RunningPosition+",接收线程运行位置:"
        +RecvMsgThread.RunningPosition);

      serializeRealMessage(threadStateLogFileName, ref threadStateFileStream, ref threadStateStreamWriter, ref threadStateBuffer,
        DateTime.Now.ToString() + "\t发送指令线程状态:"
        + SendInstDataThread.GetThreadState() + ",发送文件数据线程状态:" + SendFileDataThread.GetThreadState() + ",接收线程状态:"
        + RecvMsgThread.GetThreadState());
    }

    /// <summary>
    /// 在D-COM终端权限文件下载完成后，调用此接口更新D-COM终端权限
    /// </summary>
    private void onDownloadAuthListFileOK()
    {
      // No try/catch here, so an exception from UpdateAuthList reaches whoever raised
      // DownloadAuthListFileOKEvent.
      logger.PublishMsg(LogLevel.INFO, true, "D-COM终端权限文件下载完成，准备更新D-COM终端权限...");
      ISTUserCfg.UpdateAuthList();
    }

    /// <summary>
    /// 在USERCONFIG.ZIP下载完成后，调用此接口更新网关服务上的配置文件
    /// </summary>
    private void onDownloadConfigFileOK()
    {
      logger.PublishMsg(LogLevel.INFO, true, "USERCONFIG.ZIP终端用户配置文件下载完成，准备更新网关上的终端用户配置文件...");
      try
      {
        ISTUserCfg.UpdateConfigFile();
      }
      catch (Exception err)
      {
        // After logging the message, stack trace and exception type, the exception is rethrown so
        // the raiser of DownloadConfigFileOKEvent still sees the failure.
        logger.PublishMsg(LogLevel.CRITICAL, true, "更新网关上的终端用户配置文件时失败，原因:" + err.Message + "(位置:" + err.StackTrace + "\t" + err.GetType().ToString() + "类型异常)");
        throw err;
      }
    }
    #endregion

    #region public methods

    /// <summary>
    /// Set by the first GetInstance call. That first call also runs the constructor, which
    /// subscribes every handler. Later calls return the same object, so the subscriptions happen
    /// once per process.
    /// </summary>
    static private ctlDCOM instance = null;

    static public ctlDCOM GetInstance()
    {
      if (instance == null)
      {
        instance = new ctlDCOM();
      }

      return instance;
    }

    /// <summary>
    /// Forces a full collection at most once every 30 seconds, using the time stored in
    /// GlobalBuffer. Example: last collection at 10:00:00; a call at 10:00:20 (20000 ms) does
    /// nothing, and a call at 10:00:31 collects and stores the new time. Math.Abs means a clock
    /// moved back by more than 30 s also triggers a collection.
    /// </summary>
    private void onExeGC()
    {
      DateTime d = DateTime.Now;
      TimeSpan span = d - GlobalBuffer.GetInstance().LastTimeGC;
      if (Math.Abs(span.TotalMilliseconds) > 30000)
      {
        GlobalBuffer.GetInstance().ChangeLastTimeGC(d);
        GC.Collect();
      }
    }

    /// <summary>
    /// Must be set before InitialDCOMSystemEvent fires. SetInteractiveInterface casts this value to
    /// IWorkerEvt, and most handlers call it directly.
    /// </summary>
    public UIInterface UiInterface
    {
      get
      {
        return uiInterface;
      }
      set
      {
        uiInterface = value;
      }
    }

    /// <summary>
    /// Has three paths. On the first message it opens the file for append, writes and buffers the
    /// line. Later, if the file has reached REALMESSAGEFILESIZE, it truncates the file, replays the
    /// buffered lines, writes the new line and empties the buffer. Otherwise it writes the line and
    /// pushes it into the sliding buffer.
    /// </summary>
    private void serializeRealMessage(string _fileName,
     ref FileStream _tarFileStream, ref StreamWriter _tarStreamWriter,
     ref List<string> _localBuf, string _msg)
    {
      if (null == _tarFileStream)//表示没有打开文件，打开文件
      {
        // Append keeps a file left by an earlier run whole; the size check below cuts it back.
        _tarFileStream = new FileStream(_fileName,
         FileMode.Append, FileAccess.Write);

        _tarStreamWriter = new StreamWriter(_tarFileStream);

        _localBuf.Add(_msg);
        _tarStreamWriter.WriteLine(_msg);
      }
      else//该日志文件已打开，检查文件大小，然后写日志
      {
        if (_tarFileStream.Length >= REALMESSAGEFILESIZE)//如果文件已经写了REALMESSAGEFILESIZE字节，截掉该文件已有内容，从头写
        {
          // The old stream is closed first so its handle is released and the same path can be
          // reopened with FileMode.Truncate.
          _tarFileStream.Close();
          _tarFileStream.Dispose();
          _tarFileStream = new FileStream(_fileName, FileMode.Truncate, FileAccess.Write);
          _tarStreamWriter = new StreamWriter(_tarFileStream);
          foreach (string line in _localBuf)
          {
            _tarStreamWriter.WriteLine(line);
          }
          
          _tarStreamWriter.WriteLine(_msg);//将当前缓冲的一条记录写到该日志
          // After a roll-over the buffer is empty and the current message is not in it. The next
          // roll-over therefore replays only the lines written since this one.
          _localBuf.Clear();//如果文件已超过REALMESSAGEFILESIZE个字节，则清除本地缓冲
        }
        else//没有超过REALMESSAGEFILESIZE个字节，直接写日志
        {
          _tarStreamWriter.WriteLine(_msg);
          if (_localBuf.Count >= REALMESSAGELOCALBUFFERSIZE)
          {
            _localBuf.RemoveAt(0);
            _localBuf.Add(_msg);
          }
          else
          {
            _localBuf.Add(_msg);
          }
        }
      }

      // Flushing every message keeps FileStream.Length current for the next size check, and puts
      // each line on disk immediately.
      _tarStreamWriter.Flush();
    }

    /// <summary>
    /// The three handlers differ only in which file, stream, writer and buffer they pass. Each
    /// prefixes the current time and a tab; the log level is ignored.
    /// </summary>
    private void RecvMsgThread_LogMessageEvent(LogLevel _level, string _msg)
    {
      serializeRealMessage(recvLogFileName, ref recvFileStream, ref recvStreamWriter,
        ref recvBuffer, DateTime.Now.ToString() + "\t" + _msg);
      
    }

    private void SendInstDataThread_LogMessageEvent(LogLevel _level, string _msg)
    {
      serializeRealMessage(sendInstLogFileName, ref sendInstFileStream, ref sendInstStreamWriter,
        ref sendInstBuffer, DateTime.Now.ToString() + "\t" + _msg);
    }

    private void SendFileDataThread_LogMessageEvent(LogLevel _level, string _msg)
    {
      serializeRealMessage(sendFileDataLogFileName, ref sendFileDataFileStream, ref sendFileDataStreamWriter,
        ref sendFileDataBuffer, DateTime.Now.ToString() + "\t" + _msg);
    }

    public UIInterface GetUIInterface()
    {
      return uiInterface;
    }

    public CTLInterface CtlInterface
    {
      get { return ctlInterface; }
    }

    /// <summary>
    /// One DateTime is taken and written to all five GlobalBuffer timestamps, so they all share the
    /// same start value.
    /// </summary>
    private void setIntialTime()
    {
      DateTime t = DateTime.Now;
      GlobalBuffer.GetInstance().ChangeLastTimeInst(t);
      GlobalBuffer.GetInstance().ChangeLastTimeFileTask(t);
      GlobalBuffer.GetInstance().ChangeLastTimeFileData(t);
      GlobalBuffer.GetInstance().ChangeLastTimeReconnect(t);
      GlobalBuffer.GetInstance().ChangeLastTimeMarketInfo(t);
    }

    private CTLInterface ctlInterface = null;


    /// <summary>
    /// Runs only from the constructor. Besides the CTLInterface events, it hooks WanM connection
    /// events and routes every logger publication to ctlInterface.DisplayMsg.
    /// </summary>
    private void setCTLInterface()
    {
      ctlInterface.InitialDCOMSystemEvent += new CTLInterface.InitialDCOMSystemDgt(onInitialDCOMSystem);
      ctlInterface.ExeGCEvent += new CTLInterface.ExeGCDgt(onExeGC);
      ctlInterface.OnLinkOKEvent += new CTLInterface.OnLinkOKDgt(onLinkOK);
      ctlInterface.LogOffFromISCPEvent += new CTLInterface.LogOffFromISCPDgt(onLogOffFromISCP);
      ctlInterface.LoginToISCPEvent += new CTLInterface.LoginToISCPDgt(onLoginToISCP);
      ctlInterface.DisplayMsgEvent += new PublishMsgDgt(onDisplayMsg);
      ctlInterface.ServiceTimeUpdateEvent += new CTLInterface.ServiceTimeUpdateDgt(onServiceTimeUpdate);
      ctlInterface.UploadLogToISCPEvent += new CTLInterface.UploadLogToISCPDgt(onUploadLogToISCP);
      ctlInterface.DownloadOutdatedFileEvent += new CTLInterface.DownloadOutdatedFileDgt(dispatchDownloadOutdatedFileMsg);
      ctlInterface.GetFileTransPercentEvent += new CTLInterface.GetFileTransPercentDgt(dispatchGetFileTransPercentMsg);
      ctlInterface.SnapshotFileStatusInfoEvent += new CTLInterface.SnapshotFileStatusInfoDgt(dispatchSnapshotFileStatusInfoMsg);
      ctlInterface.DownloadManualDnldTypeFileEvent += new CTLInterface.DownloadManualDnldTypeFileDgt(dispatchDownloadManualDnldTypeFileMsg);
      ctlInterface.DownloadConfigFileEvent += new CTLInterface.DownloadConfigFileDgt(dispatchDownloadConfigFileMsg);
      ctlInterface.GetBizFileListEvent += new CTLInterface.GetBizFileListDgt(dispatchGetBizFileListMsg);
      ctlInterface.GetLSNumEvent += new CTLInterface.GetLSNumDgt(dispatchGetLSNumMsg);
      ctlInterface.GetLSNumSegEvent += new CTLInterface.GetLSNumSegDgt(dispatchGetLSNumSegMsg);
      ctlInterface.GetStoreFileDateCountEvent += new CTLInterface.GetStoreFileDateCountDgt(dispatchGetStoreFileDateCountMsg);
      ctlInterface.GetInstFileDiresEvent += new CTLInterface.GetInstFileDiresDgt(dispatchGetInstFileDiresMsg);
      ctlInterface.GetBizFileBaseDirEvent += new CTLInterface.GetBizFileBaseDirDgt(dispatchGetBizFileDirMsg);
      ctlInterface.GetAnnounceFileBaseDirEvent += new CTLInterface.GetAnnounceFileBaseDirDgt(dispatchGetAnnounceFileDirMsg);
      ctlInterface.GetAutoDnldMDTypeFileEvent += new CTLInterface.GetAutoDnlMDTypeFileDgt(dispatchGetAutoDnldMDTypeFileMsg);
      ctlInterface.SetAutoDnldMDTypeFileEvent += new CTLInterface.SetAutoDnldMDTypeFileDgt(dispatchSetAutoDnlMDTypeFileMsg);
      ctlInterface.SetInstGroupInfoEvent += new CTLInterface.SetInstGroupInfoDgt(dispatchSetInstGroupInfoMsg);
      ctlInterface.SetStoreFileDateCountEvent += new CTLInterface.SetStoreFileDateCountDgt(dispatchSetStoreFileDateCountMsg);
      ctlInterface.SetBizFileBaseDirEvent += new CTLInterface.SetBizFileBaseDirDgt(dispatchSetBizFileDirMsg);
      ctlInterface.SetAnnounceFileBaseDirEvent += new CTLInterface.SetAnnounceFileBaseDirDgt(dispatchSetAnnounceFileBaseDirMsg);
      ctlInterface.SaveConfigEvent += new CTLInterface.SaveConfigDgt(dispatchSaveConfigMsg);
      ctlInterface.GetAutoUploadFileDirEvent += new CTLInterface.GetAutoUploadFileDirDgt(dispatchGetAutoUploadFileDirMsg);
      ctlInterface.SetAutoUploadFileDirEvent += new CTLInterface.SetAutoUploadFileDirDgt(dispatchSetAutoUploadFileDirMsg);
      ctlInterface.GetISTUploadFileDirEvent += new CTLInterface.GetISTUploadFileDirDgt(dispatchGetISTUploadFileDirMsg);
      ctlInterface.SetISTUploadFileDirEvent += new CTLInterface.SetISTUploadFileDirDgt(dispatchSetISTUploadFileDirMsg);
      ctlInterface.GetAutoBackupEvent += new CTLInterface.GetAutoBackupDgt(dispatchGetAutoBackupMsg);
      ctlInterface.SetAutoBackupEvent += new CTLInterface.SetAutoBackupDgt(dispatchSetAutoBackupMsg);

      ctlInterface.GetUseEKeyEvent += new CTLInterface.GetUseEKeyDgt(dispatchGetUseEKeyEvent);
      ctlInterface.SetUseEKeyEvent += new CTLInterface.SetUseEKeyDgt(dispatchSetUseEKeyEvent);

      ctlInterface.GetServerAddressEvent += new CTLInterface.GetServerAddressDgt(dispatchGetServerAddressMsg);
      ctlInterface.GetRecvRateEvent += new CTLInterface.GetRecvRateDgt(dispatchGetRecvRateMsg);
      ctlInterface.GetSendRateEvent += new CTLInterface.GetSendRateDgt(dispatchGetSendRateMsg);
      ctlInterface.SetRecvRateEvent += new CTLInterface.SetRecvRateDgt(dispatchSetRecvRateMsg);
      ctlInterface.SetSendRateEvent += new CTLInterface.SetSendRateDgt(dispatchSetSendRateMsg);
      ctlInterface.SetIsLogXMLDataEvent += new CTLInterface.SetIsLogXMLDataDgt(dispatchSetIsLogXMLDataMsg);
      ctlInterface.SetServerAddressEvent += new CTLInterface.SetServerAddressDgt(dispatchSetServerAddressMsg);


      ctlInterface.DownloadAuthListFileOKEvent += new CTLInterface.DownloadAuthListFileOKDgt(onDownloadAuthListFileOK);
      ctlInterface.DownloadConfigFileOKEvent += new CTLInterface.DownloadConfigFileOKDgt(onDownloadConfigFileOK);
      ctlInterface.GetIsLogXMLDataEvent += new CTLInterface.GetIsLogXMLDataDgt(DispatchGetIsLogXMLDataMsg);

      ctlInterface.GetXMLStrmUIUserEvent += new CTLInterface.GetXMLStrmUIUserDgt(ctlInterface_GetXMLStrmUIUserEvent);
      ctlInterface.SetXMLStrmUIUserInfoEvent += new CTLInterface.SetXMLStrmUIUserInfoDgt(ctlInterface_SetXMLStrmUIUserInfoEvent);

      ctlInterface.SyncDCOMMainPC_GetDataEvent += new CTLInterface.SyncDCOMMainPC_GetDataDgt(ctlInterface_SyncDCOMMainPC_GetDataEvent);
      ctlInterface.SyncDCOMMainPC_QueryEvent += new CTLInterface.SyncDCOMMainPC_QueryDgt(ctlInterface_SyncDCOMMainPC_QueryEvent);
      ctlInterface.UserIsLoginEvent += new CTLInterface.UserIsLoginDgt(ctlInterface_UserIsLoginEvent);
      WanMCommProxy.GetInstance().ConnectionCloseEvent += new WanMCommProxy.ConnectionCloseDgt(ctlDCOM_ConnectionCloseEvent);
      WanMCommProxy.GetInstance().BeforeConnectionEvent += new WanMCommProxy.BeforeConnectionDgt(ctlDCOM_BeforeConnectionEvent);
      logger.PublishMsgEvent += ctlInterface.DisplayMsg;
    }

    /// <summary>
    /// A user counts as logged in exactly when GlobalBuffer holds a login record for that name.
    /// </summary>
    private bool ctlInterface_UserIsLoginEvent(string _userName)
    {
      if (null != (GlobalBuffer.GetInstance().FindISTUserLogin(_userName)))
      {
        return true;
      }

      return false;
    }

    private void ctlInterface_SetXMLStrmUIUserInfoEvent(List<MISAREN.DCOM.Entity.XMLStreamUI.EtyXMLSTRMUIUser> _xmlStrmUIUsers)
    {
      config.Set_XMLSTRMUserInfo(_xmlStrmUIUsers);
    }

    private List<MISAREN.DCOM.Entity.XMLStreamUI.EtyXMLSTRMUIUser> ctlInterface_GetXMLStrmUIUserEvent()
    {
      return config.Get_XMLSTRMUIUserInfo();
    }

    private void dispatchSetIsLogXMLDataMsg(bool isLogXMLData)
    {
      config.IsLogXMLData = isLogXMLData;
    }

    /// <summary>
    /// Gives the UI button state the pair (false, true), the reverse of the pair used when a link
    /// closes with no login pending. The address, port and thumbprint are not used.
    /// </summary>
    private void ctlDCOM_BeforeConnectionEvent(String _ip, ushort _port, string _thumbprint)
    {
      uiInterface.ChangeCommunicationButtonStatus(false, true);
    }

    /// <summary>
    /// Stores a copy, so later changes to the caller's list do not reach config. The current
    /// address is kept if it appears in the new list (exact string match); otherwise the first new
    /// address becomes current. Example: current "A" and new list ["B","C"] make "B" current. An
    /// empty list makes ipAddress[0] throw.
    /// </summary>
    private void dispatchSetServerAddressMsg(List<string> ipAddress)
    {
      List<string> localIpAddress = new List<string>();
      foreach (string ip in ipAddress)
      {
        localIpAddress.Add(ip);
      }
      config.Set_ServerIPAddressConfigValue(localIpAddress);

      string currentIp = config.CurrentIPAddress;
      bool isExist = false;
      foreach (string ip in ipAddress)
      {
        if (currentIp == ip)
        {
          isExist = true;
          break;
        }
      }

      if (!isExist)
        config.CurrentIPAddress = ipAddress[0];
    }

    private bool DispatchGetIsLogXMLDataMsg()
    {
      return config.IsLogXMLData;
    }

    private void dispatchSetSendRateMsg(int sendRate)
    {
      config.SendRate = sendRate;
    }

    private void dispatchSetRecvRateMsg(int recvRate)
    {
      config.RecvRate = recvRate;
    }

    private int dispatchGetSendRateMsg()
    {
      return config.SendRate;
    }

    private int dispatchGetRecvRateMsg()
    {
      return config.RecvRate;
    }

    private List<string> dispatchGetServerAddressMsg()
    {
      return config.Get_ServerIPAddressConfigValue();
    }

    /// <summary>
    /// Marks the link broken and the system-defined XML user as logged out. If a login is still
    /// required, it deactivates file tasks and stops the receive and file-data threads; otherwise
    /// it restores the UI buttons. In both cases every XML stream user is kicked out. The
    /// connection, error code and text are not read.
    /// </summary>
    private void ctlDCOM_ConnectionCloseEvent(misaren.WanM.DotNetWanM.Connection connection, misaren.WanM.DotNetWanM.ErrorCode errCode, string errInfo)
    {
      //修改当前的通讯状态为断链
      IscpLogin.GetInstance().SetCommStatus(COMMSTATUS.COMMSTATUS_BROKENLINK, false);
      GlobalBuffer.GetInstance().ChangeSysDefXMLUserLoginStatus(false);
      if (GlobalBuffer.GetInstance().HasRequireLogin)
      {

        FileTaskManager.GetInstance().DeactiveFileTask();
        RecvMsgThread.StopThread();
        SendFileDataThread.StopThread();
      }
      else
      {
        uiInterface.ChangeCommunicationButtonStatus(true, false);
      }
      XMLStreamServer.GetInstance().KickOutAllUser();
    }

    /// <summary>
    /// Both setters in this group only assign the property and always report true.
    /// </summary>
    private bool dispatchSetUseEKeyEvent(bool _useEKey)
    {
      config.UseEKey = _useEKey;
      return true;
    }

    private bool dispatchGetUseEKeyEvent()
    {
      return config.UseEKey;
    }

    private bool dispatchSetAutoBackupMsg(bool _autoBackup)
    {
      config.AutoBackup = _autoBackup;
      return true;
    }

    private bool dispatchGetAutoBackupMsg()
    {
      return config.AutoBackup;
    }

    /// <summary>
    /// 查询某天业务文件清单
    /// </summary>
    /// <param name="_date">要查询的日期</param>
    /// <param name="_fileInfo">找到的文件信息</param>
    /// <returns>操作结果类型</returns>
    private RSERV_ERR_TYPE dispatchGetBizFileListMsg(DateTime _date,out Dictionary<string, ISCPFileInfo> _fileInfo)
    {
      return FileTaskManager.GetInstance().GetBizFileList(_date, out _fileInfo);
    }
    /// <summary>
    /// 是否更新终端的MD类型的文件
    /// </summary>
    /// <param name="_autoDnldMDTypeFile"></param>
    /// <returns></returns>
    private int dispatchSetAutoDnlMDTypeFileMsg(bool _autoDnldMDTypeFile)
    {
      config.AutoDnldMDTypeFile = _autoDnldMDTypeFile;
      return 0;
    }

    private bool dispatchGetAutoDnldMDTypeFileMsg()
    {
      return config.AutoDnldMDTypeFile;
    }

    private int dispatchSetAutoUploadFileDirMsg(string _fileDir)
    {
      config.AutoUploadFileDir = _fileDir;
      return 0;
    }

    private string dispatchGetAutoUploadFileDirMsg()
    {
      return config.AutoUploadFileDir;
    }

    private int dispatchSetISTUploadFileDirMsg(string _fileDir)
    {
      config.ISTUploadFileBaseDir = _fileDir;
      return 0;
    }

    private string dispatchGetISTUploadFileDirMsg()
    {
      return config.ISTUploadFileBaseDir;
    }

    private int dispatchSaveConfigMsg()
    {
      config.Save();
      return 0;
    }

    private int dispatchSetAnnounceFileBaseDirMsg(string _fileDir)
    {
      config.AnnounceFileBaseDir = _fileDir;
      return 0;
    }

    private int dispatchSetBizFileDirMsg(string _fileDir)
    {
      config.BizFileBaseDir = _fileDir;
      return 0;
    }

    private int dispatchSetStoreFileDateCountMsg(int _dateCount)
    {
      config.StoreFileDateCount = _dateCount;
      return 0;
    }

    private int dispatchSetInstGroupInfoMsg(Dictionary<string, EtyInstGroupInfo> _fileDires)
    {
      config.Set_InstGroupInfoConfigValue(_fileDires);
      return 0;
    }

    private string dispatchGetAnnounceFileDirMsg()
    {
      return config.AnnounceFileBaseDir;
    }

    private string dispatchGetBizFileDirMsg()
    {
      return config.BizFileBaseDir;
    }

    private int dispatchGetStoreFileDateCountMsg()
    {
      return config.StoreFileDateCount;
    }

    private Dictionary<string, EtyInstGroupInfo> dispatchGetInstFileDiresMsg()
    {
      return config.Get_InstGroupInfoConfigValue();
    }

    /// <summary>
    /// Hands out serial numbers from ManageInstTran: a single one here, and num of them in the
    /// overload below.
    /// </summary>
    private string dispatchGetLSNumMsg(DCOM_DB_TYPE _dbType)
    {
      
      return ManageInstTran.GetInstance().GetAvailableLSNum(_dbType);
    }

    private List<string> dispatchGetLSNumSegMsg(DCOM_DB_TYPE _dbType, int num)
    {

      return ManageInstTran.GetInstance().GetAvailableLSNum(_dbType, num);
    }

    /// <summary>
    /// Builds the list of what this station holds for main/backup sync. It starts with four fixed
    /// entries (auth index, config info, RTGS config, voucher), each with its last update time from
    /// GlobalBuffer. Then it adds one BIZINFO entry per key in XmlUpdateTime and one CONFIG entry
    /// per key in DcomCfgUpdateTime. Example: 2 XML keys and 4 config keys give 10 entries. The
    /// result is always OK.
    /// </summary>
    private SYNC_DCOMMainPC_RETURNTYPE ctlInterface_SyncDCOMMainPC_QueryEvent(out List<EtySyncDCOMMainPC_QueryInfo> _queryList)
    {
      _queryList = new List<EtySyncDCOMMainPC_QueryInfo>();
      EtySyncDCOMMainPC_QueryInfo queryInfo=new EtySyncDCOMMainPC_QueryInfo();
      queryInfo.LastTime = GlobalBuffer.GetInstance().UserCfgUpdateTime;
      queryInfo.QueryType = SYNC_DCOMMainPC_TYPE.TYPE_DCOM_AUTH_INDEX;
      _queryList.Add(queryInfo);

      queryInfo=new EtySyncDCOMMainPC_QueryInfo();
      queryInfo.LastTime = GlobalBuffer.GetInstance().AccountCfgUpdateTime;
      queryInfo.QueryType = SYNC_DCOMMainPC_TYPE.TYPE_DCOM_CFGINFO;
      _queryList.Add(queryInfo);

      queryInfo = new EtySyncDCOMMainPC_QueryInfo();
      queryInfo.LastTime = GlobalBuffer.GetInstance().RtgsCfgUpdateTime;
      queryInfo.QueryType = SYNC_DCOMMainPC_TYPE.TYPE_DCOM_RTGSCFG;
      _queryList.Add(queryInfo);

      queryInfo = new EtySyncDCOMMainPC_QueryInfo();
      queryInfo.LastTime = GlobalBuffer.GetInstance().VoucherUpdateTime;
      queryInfo.QueryType = SYNC_DCOMMainPC_TYPE.TYPE_DCOM_VOUCHER;
      _queryList.Add(queryInfo);

      Dictionary<string, DateTime> xmlUpdateTime = GlobalBuffer.GetInstance().XmlUpdateTime;
      foreach (KeyValuePair<string, DateTime> pair in xmlUpdateTime)
      {
        queryInfo = new EtySyncDCOMMainPC_QueryInfo();
        queryInfo.LastTime = pair.Value;
        queryInfo.BizName = pair.Key;
        queryInfo.QueryType = SYNC_DCOMMainPC_TYPE.TYPE_DCOM_BIZINFO;
        _queryList.Add(queryInfo);
      }

      Dictionary<string, DateTime> dcomCfgUpdateTime=GlobalBuffer.GetInstance().DcomCfgUpdateTime;
      foreach (KeyValuePair<string, DateTime> pair in dcomCfgUpdateTime)
      {
        queryInfo = new EtySyncDCOMMainPC_QueryInfo();
        queryInfo.LastTime = pair.Value;
        queryInfo.BizName = pair.Key;
        queryInfo.QueryType = SYNC_DCOMMainPC_TYPE.TYPE_DCOM_CONFIG;
        _queryList.Add(queryInfo);
      }

      return SYNC_DCOMMainPC_RETURNTYPE.SYNC_DCOMMAINPC_RETURN_OK;
    }

    /// <summary>
    /// Picks the data source by sync type; _bizName is used only for BIZINFO and CONFIG. A type not
    /// listed leaves _data null, and the result is still OK.
    /// </summary>
    private SYNC_DCOMMainPC_RETURNTYPE ctlInterface_SyncDCOMMainPC_GetDataEvent(SYNC_DCOMMainPC_TYPE _syncType, string _bizName, out object _data)
    {
      SYNC_DCOMMainPC_RETURNTYPE syncRet = SYNC_DCOMMainPC_RETURNTYPE.SYNC_DCOMMAINPC_RETURN_OK;
      _data = null;
      switch (_syncType)
      {
        case SYNC_DCOMMainPC_TYPE.TYPE_DCOM_AUTH_INDEX:
          _data = ISTUserCfg.GetUserDataSet();
          break;
        case SYNC_DCOMMainPC_TYPE.TYPE_DCOM_CFGINFO:
          _data = ISTCfg.GetCfgDataSet();
          break;
        case SYNC_DCOMMainPC_TYPE.TYPE_DCOM_RTGSCFG:
          _data = ISTManageVoucher.GetRtgsCfgDS();
          break;
        case SYNC_DCOMMainPC_TYPE.TYPE_DCOM_VOUCHER:
          _data = ISTManageVoucher.GetVoucherDataSet();
          break;
        case SYNC_DCOMMainPC_TYPE.TYPE_DCOM_BIZINFO:
          _data = ISTManageBIZ.GetBizInfo(_bizName);
          break;
        case SYNC_DCOMMainPC_TYPE.TYPE_DCOM_CONFIG:
          _data = this.GetDCOMCfgData(_bizName);
          break;
      }
      return syncRet;
    }

    /// <summary>
    /// Reads the group under a lock on config, so the values in one group are read together with
    /// respect to other code that also locks config. Every value is converted to a string. An
    /// unrecognised name returns an object with no fields filled.
    /// </summary>
    private object GetDCOMCfgData(string _bizName)
    {
      EtySyncDCOMMainPC_DCOMCfgData data = new EtySyncDCOMMainPC_DCOMCfgData();
      lock (config)
      {
        switch (_bizName)
        {
          case "DcomCfg_LSNum_Type":
            data.ZJSXLSNum = config.ZJSXLSNum.ToString();
            data.XMLSXLSNum = config.XMLSXLSNum.ToString();
            data.XMLStreamLSNum = config.XMLStreamLSNum.ToString();
            break;
          case "DcomCfg_NetCfg_Type":
            data.ServerIpAddressList = config.Get_ServerIPAddressConfigValue();
            data.CurrentIPAddress = config.CurrentIPAddress;
            break;
          case "DcomCfg_XMLCfg_Type":
            data.XMLSTRMUIUserList = config.Get_XMLSTRMUIUserInfo();
            break;
          case "DcomCfg_Other_Type":
            data.SendRate = config.SendRate.ToString();
            data.RecvRate = config.RecvRate.ToString();
            data.UseEkey = config.UseEKey.ToString();
            data.IsLogXMLData = config.IsLogXMLData.ToString();
            data.StoreFileDateCount = config.StoreFileDateCount.ToString();
            data.AutoBackup = config.AutoBackup.ToString();
            data.AutoDnldMDTypeFile = config.AutoDnldMDTypeFile.ToString();
            break;
        }
      }
      return data;
    }

    /// <summary>
    /// 手工补下载数据类型的文件
    /// </summary>
    /// <param name="_fileID">文件ID</param>
    /// <returns>操作结果类型</returns>
    private RSERV_ERR_TYPE dispatchDownloadManualDnldTypeFileMsg(int _fileID)
    {
      return FileTaskManager.GetInstance().DownloadManualDnldTypeFile(_fileID);
    }

    /// <summary>
    /// The false result is mapped by casting MSGPROC_INTERNAL_ERROR to RSERV_ERR_TYPE, so the
    /// numeric value carries over. dispatchDownloadOutdatedFileMsg maps failure the same way.
    /// </summary>
    private RSERV_ERR_TYPE dispatchDownloadConfigFileMsg()
    {
      RSERV_ERR_TYPE result =  RSERV_ERR_TYPE.RSERV_ERR_OK;
      bool ret = FileTaskManager.GetInstance().DownloadConfigFile();
      if (!ret)
        result = (RSERV_ERR_TYPE)MSGPROC_ERR_TYPE.MSGPROC_INTERNAL_ERROR;
      return result;
    }

    /// <summary>
    /// 查询文件下载信息
    /// </summary>
    /// <param name="_fileStatusInfos">找到的文件下载信息</param>
    /// <returns>操作结果类型</returns>
    private RSERV_ERR_TYPE dispatchSnapshotFileStatusInfoMsg(out Dictionary<int, ISCPFileInfo> _fileStatusInfos)
    {
      return FileTaskManager.GetInstance().SnapshotFileStatusInfo(out _fileStatusInfos);
    }

    private void onServiceTimeUpdate()
    {
      uiInterface.OnServiceTimeUpdate();
    }

    private int dispatchGetFileTransPercentMsg(int _fileID)
    {
      return FileTaskManager.GetInstance().GetFileTransPercent(_fileID);
    }

    private RSERV_ERR_TYPE dispatchDownloadOutdatedFileMsg(DateTime dt, String FileFullName, int FileID)
    {
      RSERV_ERR_TYPE result = RSERV_ERR_TYPE.RSERV_ERR_OK;
      bool ret = FileTaskManager.GetInstance().DownloadOutdatedFile(dt, FileFullName, FileID);
      if (!ret)
        result = (RSERV_ERR_TYPE)MSGPROC_ERR_TYPE.MSGPROC_INTERNAL_ERROR;
      return result;
    }

    /// <summary>
    /// Holds only the most recently started login thread; earlier ones are not joined or stopped.
    /// </summary>
    private Thread loginThread = null;

    /// <summary>
    /// Thread body for asyncLoginToISCP, with the credentials of its own call.
    /// </summary>
    private void loginToISCPThread(string _userName, string _passWord, string _thumbprint)
    {
      IscpLogin.GetInstance().DoLogin(_userName, _passWord, _thumbprint);
    }

    /// <summary>
    /// Each thread gets the credentials of its own call, so a second call cannot replace them.
    /// </summary>
    private void asyncLoginToISCP(string _userName, string _passWord, string _thumbprint)
    {
      // The anonymous method captures this call's parameters. The bool returned by DoLogin is
      // discarded on this path.
      loginThread = new Thread(delegate () { this.loginToISCPThread(_userName, _passWord, _thumbprint); });
      loginThread.Start();
    }

    /// <summary>
    /// Maps DoLogin's bool to 0 for success and -1 for failure, on the caller's thread.
    /// </summary>
    private int synchLoginToISCP(string _userName, string _passWord,string _thumbprint)
    {
      bool result = IscpLogin.GetInstance().DoLogin(_userName, _passWord, _thumbprint);
      int retcode = 0;
      if (!result)
        retcode = -1;
      return retcode;
    }

    /// <summary>
    /// Always returns 0 as soon as the thread starts, before the login result is known.
    /// </summary>
    private int onLoginToISCP(string _userName, string _passWord, string _thumbprint)
    {
      asyncLoginToISCP(_userName, _passWord, _thumbprint);
      return 0;
    }

    /// <summary>
    /// The worker threads are stopped before DoLogOff. The UI buttons are restored only if
    /// GlobalBuffer already shows a broken link.
    /// </summary>
    private void doLogOff()
    {
      //停止接收线程
      SendInstDataThread.StopThread();
      SendFileDataThread.StopThread();
      RecvMsgThread.StopThread();

      if (COMMSTATUS.COMMSTATUS_BROKENLINK == GlobalBuffer.GetInstance().CommStatus)
        uiInterface.ChangeCommunicationButtonStatus(true, false);
      IscpLogin.GetInstance().DoLogOff();
    }
    /// <summary>
    /// 登出ISCP服务器
    /// </summary>
    /// <param name="_synch">是否为同步登出处理，false则为异步登出处理</param>
    /// <returns>操作结果</returns>
    private int onLogOffFromISCP(bool _synch)
    {
      if (!_synch)
      {
        Thread onLogoffThread = new Thread(new ThreadStart(doLogOff));
        onLogoffThread.Start();
      }
      else
      {
        doLogOff();
      }
      return 0;
    }

    private void onLinkOK()
    {
      uiInterface.OnLinkOK();
    }

    private void onLinkBroken()
    {
      IscpLogin.GetInstance().OnLinkBroken();
    }

    /// <summary>
    /// The flag is static, so CheckFileTypeConfigInfo runs once per process; later calls only set
    /// the flag again.
    /// </summary>
    private void checkFileTypeConfig()
    {
      if (!hasCheckedFileTypeConfig)
      {
        ManagConfig.GetInstance().CheckFileTypeConfigInfo(ConfigInfoXML.GetInstance());
      }

      hasCheckedFileTypeConfig = true;
    }

    private static bool hasCheckedFileTypeConfig = false;

    /// <summary>
    /// 退出系统
    /// </summary>
    public void OnQuitSys()
    {
      //保存一些配置信息
      config.Save();

      if (GlobalBuffer.GetInstance().HasRequireLogin)
      {
        GlobalBuffer.GetInstance().HasRequireLogin = false;
        onLogOffFromISCP(true);
      }
      // 释放资源
      onSysQuit();
    }

    /// <summary>
    /// Closes the active transfer stream if there is one. When this user is the receiver, the
    /// file's write time is set to the task's file time after the close, so the final flush cannot
    /// overwrite it. Then WanM, the monitor server and the XML stream server are shut down.
    /// </summary>
    private void onSysQuit()
    {

      if (FileTaskManager.GetInstance().ActiveFS != null && FileTaskManager.GetInstance().ActiveFileId != -1)
      {
        ClientFileTask _fileTask = FileTaskManager.GetInstance().GetFileTaskByFileId(FileTaskManager.GetInstance().ActiveFileId);
        if (null != _fileTask)
        {
          if (_fileTask.CFTInfo.Receiver == config.UserName)
          {
            FileTaskManager.GetInstance().ActiveFS.Close();

            File.SetLastWriteTime(_fileTask.CFTInfo.FilePath, _fileTask.CFTInfo.FileTime);
          }
          else
          {
            FileTaskManager.GetInstance().ActiveFS.Close();
          }
        }
      }
      WanMCommProxy.GetInstance().Uninit();
      MonitorServer.GetInstance().Quit();
      XMLStreamServer.GetInstance().Quit();
    }

    /// <summary>
    /// Only SoapException, WebException and InvalidOperationException are caught. Each is logged
    /// twice: as WARN with its type, message and stack, and as CRITICAL in the localized message
    /// format. Any other exception propagates to the caller.
    /// </summary>
    private void onUploadLogToISCP(String strformat, params object[] list)
    {
      try
      {
        IscpLogin.GetInstance().SendLogMsgToISCP(strformat, list);
      }
      catch (SoapException oe)
      {
        logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}",oe.GetType(),oe.Message,oe.StackTrace);
        logger.PublishMsg(LogLevel.CRITICAL, true, ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.MSGDESC), "uploadLogs", oe.Message);
      }
      catch (WebException we)
      {
        logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", we.GetType(), we.Message, we.StackTrace);
        logger.PublishMsg(LogLevel.CRITICAL, true, ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.MSGDESC), "uploadLogs", we.Message);
      }
      catch (InvalidOperationException ioe)
      {
        logger.PublishMsg(LogLevel.WARN, "{0}:{1}\r\n{2}", ioe.GetType(), ioe.Message, ioe.StackTrace);
        logger.PublishMsg(LogLevel.CRITICAL, true, ISCPMsgFormatList.GetMsgFormat(config.DspLanguage, MSGTYPE.MSGDESC), "uploadLogs", ioe.Message);
      }
    }

    /// <summary>
    /// The remoting configuration is loaded from D-COM.Config before any server starts. The four
    /// IST services start only on the main PC. The result is always 0.
    /// </summary>
    private int StartupRemotingServers()
    {
      RemotingConfiguration.Configure("D-COM.Config"); //现在使用配置文件来配置Remoting服务器端（未来迁移到其他基础设施时很方便配置）

      Remoting.RemotingServer.StartupRemotingServer();

      //如果是D-COM主站，则启动以下Remoting服务
      if (GlobalBuffer.GetInstance().IsDCOMMainPC)
      {
        ISTManageVoucher.StartupRemotingServer();
        ISTCfg.StartupRemotingServer();
        ISTUserCfg.StartupRemotingServer();
        ISTManageBIZ.StartupRemotingServer();
      }

      MonitorServer.GetInstance().Start();
      //内线系统初始化   
      XMLStreamServer.GetInstance().Start();
     
      return 0;
    }

    /// <summary>
    /// A failed load is only logged, as ERROR with the reason; execution continues with default
    /// values.
    /// </summary>
    public void LoadConfig()
    {
      ConfigInfoXML config = ConfigInfoXML.GetInstance();
      String reason = "";
      if (!config.LoadEx(ref reason))
      {
        logger.PublishMsg(LogLevel.ERROR, true, "D-COM通信网关系统读取配置文件失败，将采用系统默认配置值，原因:" + reason);
      }
    }

    /// <summary>
    /// SetInteractiveInterface runs first so every component has its interfaces before it is used.
    /// The link starts marked broken with the icon off. A directory-creation failure shows a
    /// message box, logs and returns -1, skipping every later step. Any exception shows a message
    /// box, logs and also yields -1.
    /// </summary>
    private int onInitialDCOMSystem()
    {
      int ret = 0;
      try
      {
        SetInteractiveInterface();

        setIntialTime();
        GlobalBuffer.GetInstance().ChangeCommStatus(COMMSTATUS.COMMSTATUS_BROKENLINK);
        GlobalBuffer.GetInstance().ChangeSysDefXMLUserLoginStatus(false);
        uiInterface.ChangeCommunicationStateIcon(false);

        //删除过期的Log文件，保留最近的30个(ISCPClientLog_xxxx.xml)
        deleteOutdateLog(30);

        FileTaskManager ftm = FileTaskManager.GetInstance();
        if (!ftm.CreateFileDir())
        {
          MessageBox.Show("初始化D-COM通信网关系统失败，原因:创建必要的文件目录失败!", "系统错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
          logger.PublishMsg(LogLevel.CRITICAL, true, "初始化D-COM通信网关系统失败，原因:创建必要的文件目录失败");
          return -1;
        }

        ftm.ClearHistoricFile();
        ManageInstTran mfit = ManageInstTran.GetInstance();
        mfit.InitialDBFDatabase();
        mfit.InitialISFDatabase();

        mfit.AutoBackupDBF();//自动拷贝BLSMountenc/XX.dbf到BLSDataBackupenc目录

        IscpLogin.GetInstance().ResetXMLMsgOfUserCount();
        mfit.CheckOtherDateHBOfXXDBF(); //检查XX.dbf的除当前日期外的有效心跳部分

        StartupRemotingServers();

        // TypeInfo is set from config before the file-type check reads the configuration.
        ftm.TypeInfo = config.Get_TypeInfoConfigValue();
        checkFileTypeConfig();

        //如果本站不是D-COM主站，则创建主备站数据同步线程
        if (!GlobalBuffer.GetInstance().IsDCOMMainPC)
        {
          // Only a backup station starts this sync thread; a main PC instead serves the IST
          // remoting services started above.
          SyncDCOMMainPCDataThread.StartupThread();
        }

        IscpLogin.GetInstance().GetMaxLSNum(); //获取本站上次最大的流水号

        ISTManageBIZ.DailyInitTimerInit();

        // WanM is initialised last, and its logger is assigned after Init.
        WanMCommProxy.GetInstance().Init();
        WanMCommProxy.GetInstance().Logger = logger;
      }
      catch (Exception e)
      {
        MessageBox.Show("初始化D-COM通信网关系统失败,原因:" + e.Message, "系统错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
        logger.PublishMsg(LogLevel.CRITICAL, true, "初始化DCOM系统失败,原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常)," +
          "位置:" + e.StackTrace + ".");
        ret = -1;
      }

      return ret;
    }

    /// <summary>
    /// Casts uiInterface to IWorkerEvt twice, which throws if the UI object does not implement it.
    /// Each call adds another subscription to the three thread log events, so a second call would
    /// write each thread message twice.
    /// </summary>
    public void SetInteractiveInterface()
    {
      FileTaskManager.GetInstance().CtlInterface = ctlInterface;
      FileTaskManager.GetInstance().UIInterface = (IWorkerEvt)uiInterface;
      ManageInstTran.GetInstance().CtlInterface = ctlInterface;
      IscpLogin.GetInstance().CtlInterface = ctlInterface;
      IscpLogin.GetInstance().UiInterface = uiInterface;
      ManagConfig.GetInstance().CtlInterface = ctlInterface;
      Remoting.RemotingServer.CtlInterface = ctlInterface;
      ISTUserCfg.CtlInterface = ctlInterface;
      Remoting.RemotingServer.WorkerEvt = (IWorkerEvt)uiInterface;
      SendFileDataThread.RealPublicMessageEvent += new RealPublicMessageDgt(SendFileDataThread_LogMessageEvent);
      SendInstDataThread.RealPublicMessageEvent += new RealPublicMessageDgt(SendInstDataThread_LogMessageEvent);
      RecvMsgThread.RealPublicMessageEvent += new RealPublicMessageDgt(RecvMsgThread_LogMessageEvent);
    }
    #endregion

    #region LogUI

    /// <summary>
    /// Messages published while uiInterface is null are dropped.
    /// </summary>
    private void onDisplayMsg(string _msg, LogLevel _logLevel)
    {
      if (null != uiInterface)
        uiInterface.NewMessage(_logLevel, _msg);
    }

    #endregion

    #region Attribute drived from old version
    /// <summary>
    /// Assigned only through UiInterface. logger comes from objectFactory per instance, and config
    /// caches the ConfigInfoXML singleton.
    /// </summary>
    private UIInterface uiInterface;

    private ILog logger = objectFactory.GetInstance().CreateLoggerObject();
    private ConfigInfoXML config = ConfigInfoXML.GetInstance();


    #endregion

  }
}
