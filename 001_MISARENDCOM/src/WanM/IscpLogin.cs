/*
 * Logs the gateway into the central server and tracks the link state. DoLogin tries the current
 * address, then every other configured address once. On the first connection it sends LOGIN with
 * the user, password and thumbprint and waits up to ten seconds for LOGIN_ACK. Success stores the
 * server time, marks the link OK, starts the receive and file-data threads, then asks for today's
 * file list. Each failure after the login starts goes through loginFailed, which clears the login
 * request, closes the connection and logs the reason. DoLogin, DoLogOff and OnLinkBroken all
 * record the link through SetCommStatus.
 */
using System;
using System.Collections.Generic;
using misaren.WanM.DotNetWanM;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.FileTranTask;
using MISAREN.Log;
using LogLevel = MISAREN.Log.LogLevel;

namespace MISAREN.DCOM.WanM
{
  /// <summary>登录中心服务器</summary>
  public class IscpLogin
  {
    private static IscpLogin instance = new IscpLogin();

    public static IscpLogin GetInstance()
    {
      return instance;
    }

    /// <summary>
    /// DoLogin uses CtlInterface, and loginFailed uses UiInterface without a null check, so both
    /// must be set before a login.
    /// </summary>
    public CTLInterface CtlInterface { get; set; }
    public UIInterface UiInterface { get; set; }

    /// <summary>中心服务器的时间, as its login answer gave it</summary>
    public DateTime ServiceTime { get; private set; }

    /// <summary>每个XML流用户本次登录以来的消息数</summary>
    public Dictionary<string, int> XMLMsgOfUserCount { get; } = new Dictionary<string, int>();

    /// <summary>本站上次最大的流水号 by kind, as the settings keep them</summary>
    public Dictionary<DCOM_DB_TYPE, int> MaxLSNum { get; } = new Dictionary<DCOM_DB_TYPE, int>();

    /// <summary>
    /// Milliseconds to wait for the login answer once the connection is up.
    /// </summary>
    private const int LOGINTIMEOUT = 10000;
    private ILog logger = objectFactory.GetInstance().CreateLoggerObject();
    private ConfigInfoXML config = ConfigInfoXML.GetInstance();

    /// <summary>
    /// Connects to CurrentIPAddress (then the other addresses of the list) and logs in; on success the
    /// link is OK, the receive and file-data threads run and the day's file list is asked for.
    /// </summary>
    public bool DoLogin(string _userName, string _password, string _thumbprint)
    {
      // The login request is raised before any attempt and lowered again by loginFailed and
      // DoLogOff.
      GlobalBuffer.GetInstance().HasRequireLogin = true;
      WanMCommProxy proxy = WanMCommProxy.GetInstance();
      List<string> addresses = new List<string>();
      // Example: a current address B and a list of A, B and C are tried in the order B, A, C,
      // since duplicates are skipped.
      addresses.Add(config.CurrentIPAddress);
      foreach (string ip in config.Get_ServerIPAddressConfigValue())
        if (!addresses.Contains(ip))
          addresses.Add(ip);

      string connectedIp = null;
      foreach (string ip in addresses)
      {
        // Empty entries and "...", the text of an unfilled IP address box, are skipped without a
        // connection attempt.
        if (string.IsNullOrEmpty(ip) || ip == "...")
          continue;
        logger.PublishMsg(LogLevel.INFO, true, "正在连接中心服务器{0}:{1}...", ip, config.ServerPort);
        if (proxy.Connect(ip, (ushort)config.ServerPort, _thumbprint))
        {
          connectedIp = ip;
          break;
        }
        logger.PublishMsg(LogLevel.WARN, true, "连接中心服务器{0}:{1}失败", ip, config.ServerPort);
      }
      if (null == connectedIp)
        return loginFailed("无法连接到任何一个中心服务器地址");
      // The working address is stored so the next login tries it first.
      config.CurrentIPAddress = connectedIp;

      Message msg = IscpMsgType.New(IscpMsgType.LOGIN);
      IscpMsgType.Put(msg, _userName);
      IscpMsgType.Put(msg, _password);
      IscpMsgType.Put(msg, _thumbprint);
      proxy.Send(msg);
      Message ack = new Message();
      ErrorCode err = proxy.Recv(ack, LOGINTIMEOUT);
      if (err != ErrorCode.OK)
        return loginFailed("没有收到登录应答(" + err + ")");
      // The answer is read field by field in the LOGIN_ACK order of kind, result, ticks and
      // reason, so the reads must follow that order.
      if (IscpMsgType.I32(ack) != IscpMsgType.LOGIN_ACK)
        return loginFailed("登录应答格式错误");
      int result = IscpMsgType.I32(ack);
      // The ticks become a DateTime whose Kind is Unspecified.
      DateTime serverTime = new DateTime(IscpMsgType.I64(ack));
      string reason = IscpMsgType.Str(ack);
      // A nonzero result logs the server's own reason text.
      if (result != 0)
        return loginFailed(reason);

      ServiceTime = serverTime;
      // The link is marked OK and the controller is told before the threads start and the file
      // list is fetched.
      SetCommStatus(COMMSTATUS.COMMSTATUS_LINKOK, true);
      GlobalBuffer.GetInstance().ChangeSysDefXMLUserLoginStatus(true);
      CtlInterface.OnLinkOK();
      CtlInterface.ServiceTimeUpdate();
      RecvMsgThread.StartupThread();
      SendFileDataThread.StartupThread();
      FileTaskManager.GetInstance().DeactiveFileTask();
      FileTaskManager.GetInstance().FetchFileList(DateTime.Today);
      return true;
    }

    private bool loginFailed(string _reason)
    {
      GlobalBuffer.GetInstance().HasRequireLogin = false;
      WanMCommProxy.GetInstance().Close();
      // The reason is appended rather than passed as an argument; with no arguments PublishMsg
      // writes it as it is, so braces in it stay unchanged.
      logger.PublishMsg(LogLevel.ERROR, true, "登录中心服务器失败，原因:" + _reason);
      UiInterface.ChangeCommunicationButtonStatus(true, false);
      return false;
    }

    /// <summary>登出中心服务器 and close the connection</summary>
    public void DoLogOff()
    {
      GlobalBuffer.GetInstance().HasRequireLogin = false;
      WanMCommProxy proxy = WanMCommProxy.GetInstance();
      // LOGOFF is sent only over a live connection, while the close and the broken-link status
      // happen in every case.
      if (proxy.IsConnected)
        proxy.Send(IscpMsgType.New(IscpMsgType.LOGOFF));
      proxy.Close();
      SetCommStatus(COMMSTATUS.COMMSTATUS_BROKENLINK, true);
    }

    public void OnLinkBroken()
    {
      SetCommStatus(COMMSTATUS.COMMSTATUS_BROKENLINK, true);
    }

    /// <summary>Records the link state and shows it; _notify also writes it to the window's messages.</summary>
    public void SetCommStatus(COMMSTATUS _status, bool _notify)
    {
      GlobalBuffer.GetInstance().ChangeCommStatus(_status);
      // The icon shows connected only for COMMSTATUS_LINKOK; every other status shows it as
      // broken.
      if (null != UiInterface)
        UiInterface.ChangeCommunicationStateIcon(COMMSTATUS.COMMSTATUS_LINKOK == _status);
      if (_notify)
        logger.PublishMsg(LogLevel.INFO, true, COMMSTATUS.COMMSTATUS_LINKOK == _status ? "与中心服务器的连接正常" : "与中心服务器的连接已断开");
    }

    /// <summary>上传日志到中心服务器; InvalidOperationException while there is no link</summary>
    public void SendLogMsgToISCP(string _format, params object[] _args)
    {
      // The text is formatted before the link check, so a bad format throws even when the link is
      // down.
      string text = _args.Length == 0 ? _format : string.Format(_format, _args);
      // Both a missing link and a failed send throw InvalidOperationException, which the caller
      // must catch.
      if (COMMSTATUS.COMMSTATUS_LINKOK != GlobalBuffer.GetInstance().CommStatus)
        throw new InvalidOperationException("与中心服务器的连接未建立，不能上传日志");
      Message msg = IscpMsgType.New(IscpMsgType.UPLOAD_LOG);
      IscpMsgType.Put(msg, config.UserName);
      IscpMsgType.Put(msg, text);
      ErrorCode err = WanMCommProxy.GetInstance().Send(msg);
      if (err != ErrorCode.OK)
        throw new InvalidOperationException("上传日志失败:" + err);
    }

    public void ResetXMLMsgOfUserCount()
    {
      lock (XMLMsgOfUserCount)
        XMLMsgOfUserCount.Clear();
    }

    public void GetMaxLSNum()
    {
      // Copies the three counters as they stand now, so later serial numbers handed out by
      // ManageInstTran do not show here until this runs again.
      MaxLSNum[DCOM_DB_TYPE.DCOM_DB_ZJSX] = config.ZJSXLSNum;
      MaxLSNum[DCOM_DB_TYPE.DCOM_DB_XMLSX] = config.XMLSXLSNum;
      MaxLSNum[DCOM_DB_TYPE.DCOM_DB_XMLSTREAM] = config.XMLStreamLSNum;
      logger.PublishMsg(LogLevel.INFO, "本站上次最大的流水号:ZJSX={0},XMLSX={1},XMLStream={2}", config.ZJSXLSNum, config.XMLSXLSNum, config.XMLStreamLSNum);
    }
  }
}
