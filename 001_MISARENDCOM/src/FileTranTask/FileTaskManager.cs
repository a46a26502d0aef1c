/*
 * Keeps one date's list of files from the central server and downloads the files one at a time.
 * The receive thread feeds OnFileList, OnFileData and OnFileEnd, and each finished or failed file
 * starts the next waiting one through startNext. The list, the waiting queue, the active task and
 * its open stream are shared between that thread and other callers, and one lock guards them all.
 * Manual, configuration and outdated downloads join the same queue, which DeactiveFileTask
 * empties. A finished user configuration or authority list file is reported to CtlInterface.
 */
using System;
using System.Collections.Generic;
using System.IO;
using misaren.WanM.DotNetWanM;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.WanM;
using MISAREN.Log;
using LogLevel = MISAREN.Log.LogLevel;

namespace MISAREN.DCOM.FileTranTask
{
  /// <summary>文件任务管理: the day's file tasks from the central server, downloaded one at a time</summary>
  public partial class FileTaskManager
  {
    /// <summary>
    /// Created once when the class is first used; GetInstance always returns this object.
    /// </summary>
    private static FileTaskManager instance = new FileTaskManager();

    public static FileTaskManager GetInstance()
    {
      return instance;
    }

    /// <summary>终端用户配置文件 and 终端权限文件: their arrival raises DownloadConfigFileOK / DownloadAuthListFileOK</summary>
    public const string ConfigFileName = "USERCONFIG.ZIP";
    public const string AuthListFileName = "AUTHLIST.XML";

    public ILog Logger
    {
      // A logger is asked from the factory on every access.
      get { return objectFactory.GetInstance().CreateLoggerObject(); }
    }

    public CTLInterface CtlInterface { get; set; }
    public IWorkerEvt UIInterface { get; set; }
    public TypeInfo TypeInfo { get; set; }

    public FileStream ActiveFS { get; private set; }
    /// <summary>
    /// It is -1 while no file is being transferred; OnFileData and OnFileEnd ignore messages for
    /// any other id.
    /// </summary>
    public int ActiveFileId { get; private set; } = -1;

    /// <summary>Where the last USERCONFIG.ZIP / authority list file arrived</summary>
    public string ConfigFilePath { get; private set; }
    public string AuthListFilePath { get; private set; }

    private readonly object sync = new object();
    /// <summary>
    /// The date of the list last received; GetBizFileList matches files on disk to list entries
    /// only for this date.
    /// </summary>
    private DateTime taskDate = DateTime.MinValue;
    private List<ClientFileTask> dayTasks = new List<ClientFileTask>();
    private readonly Queue<ClientFileTask> waiting = new Queue<ClientFileTask>();
    private ClientFileTask activeTask = null;
    private ConfigInfoXML config = ConfigInfoXML.GetInstance();

    /// <summary>请求某天的文件清单 from the central server</summary>
    public bool FetchFileList(DateTime _date)
    {
      Message msg = IscpMsgType.New(IscpMsgType.FILELIST_REQ);
      IscpMsgType.Put(msg, _date.ToString(IscpMsgType.DateFormat));
      return WanMCommProxy.GetInstance().Send(msg) == ErrorCode.OK;
    }

    /// <summary>收到文件清单: keeps the tasks and queues every file not yet here (MD types only with AutoDnldMDTypeFile)</summary>
    internal void OnFileList(DateTime _date, List<ClientFileTask> _tasks)
    {
      lock (sync)
      {
        taskDate = _date;
        dayTasks = _tasks;
        foreach (ClientFileTask task in _tasks)
        {
          task.FileDate = _date;
          // The local path is fixed here, so TypeInfo must be set before the list arrives; without
          // it every file is placed in the data folder.
          task.CFTInfo.FilePath = GetFilePath(_date, task.CFTInfo.FileName, task.CFTInfo.FileType);
          task.CFTInfo.Receiver = config.UserName;
          FileInfo fi = new FileInfo(task.CFTInfo.FilePath);
          // here already: the same size, and the server's time within a millisecond (Mono sets it to the microsecond)
          if (fi.Exists && fi.Length == task.CFTInfo.FileSize && Math.Abs((fi.LastWriteTime - task.CFTInfo.FileTime).TotalMilliseconds) < 1)
          {
            task.TransSize = fi.Length;
            task.IsFinished = true;
          }
          else if (config.AutoDnldMDTypeFile || !isMDType(task.CFTInfo.FileType))
          {
            // The queue is not cleared here, so tasks from an earlier list stay queued ahead of
            // the new ones.
            waiting.Enqueue(task);
          }
        }
      }
      Logger.PublishMsg(LogLevel.INFO, true, "收到{0}的文件清单，共{1}个文件", _date.ToString(config.DateTimeFormatShortDate), _tasks.Count);
      if (null != UIInterface)
        UIInterface.OnFetchFileTaskOk(_date, _tasks.ToArray());
      // Starts the first queued file unless a transfer is already running.
      startNext();
    }

    /// <summary>The day's data or announcement folder of a file, by its type</summary>
    public string GetFilePath(DateTime _date, string _fileName, string _fileType)
    {
      // A file goes to the announcement folder when TypeInfo lists its type among AnnounceTypes;
      // with no TypeInfo everything goes under BizFileBaseDir.
      bool announce = null != TypeInfo && TypeInfo.AnnounceTypes.Contains(_fileType);
      string baseDir = announce ? config.AnnounceFileBaseDir : config.BizFileBaseDir;
      return Path.Combine(Path.Combine(baseDir, _date.ToString(config.DateTimeFormatShortDate)), _fileName);
    }

    private bool isMDType(string _fileType)
    {
      return null != TypeInfo && TypeInfo.MDTypes.Contains(_fileType);
    }

    /// <summary>Opens the next waiting file and asks the server for it, unless one is being transferred</summary>
    private void startNext()
    {
      lock (sync)
      {
        // Only one file transfers at a time, so a caller returns here while activeTask is set.
        if (null != activeTask || waiting.Count == 0)
          return;
        ClientFileTask task = waiting.Dequeue();
        CFTInfo info = task.CFTInfo;
        Directory.CreateDirectory(Path.GetDirectoryName(info.FilePath));
        // FileMode.Create truncates any earlier or partial copy, so each download rewrites the
        // file from its first byte, in step with TransSize being reset to 0.
        ActiveFS = new FileStream(info.FilePath, FileMode.Create, FileAccess.Write);
        activeTask = task;
        ActiveFileId = info.FileId;
        task.TransSize = 0;
        task.IsFinished = false;
        Message msg = IscpMsgType.New(IscpMsgType.FILE_REQ);
        IscpMsgType.Put(msg, task.FileDate.ToString(IscpMsgType.DateFormat));
        msg.AppendInt(info.FileId);
        IscpMsgType.Put(msg, info.FileName);
        // When the request cannot be sent, the stream is closed and the whole queue is cleared,
        // not only this file.
        if (WanMCommProxy.GetInstance().Send(msg) != ErrorCode.OK)
          DeactiveFileTask();
      }
    }

    internal void OnFileData(int _fileId, byte[] _data)
    {
      lock (sync)
      {
        // Data arriving with no file active, or for a file other than the active one, is dropped.
        if (null == activeTask || _fileId != ActiveFileId)
          return;
        ActiveFS.Write(_data, 0, _data.Length);
        activeTask.TransSize += _data.Length;
      }
      // The UI is notified after the lock is released.
      if (null != UIInterface)
        UIInterface.OnFileData(_fileId);
    }

    internal void OnFileEnd(int _fileId, int _result, DateTime _fileTime)
    {
      ClientFileTask task;
      lock (sync)
      {
        task = activeTask;
        if (null == task || _fileId != ActiveFileId)
          return;
        ActiveFS.Close();
        ActiveFS = null;
        activeTask = null;
        ActiveFileId = -1;
        // A nonzero result means the server had no such file; the local file is deleted and the
        // task stays unfinished.
        if (0 != _result)
        {
          File.Delete(task.CFTInfo.FilePath);
          Logger.PublishMsg(LogLevel.ERROR, true, "中心服务器上没有文件{0}", task.CFTInfo.FileName);
        }
        else
        {
          task.CFTInfo.FileTime = _fileTime;
          // The server's time is copied onto the local file so that a later OnFileList for this
          // date finds the file already here by size and time.
          File.SetLastWriteTime(task.CFTInfo.FilePath, _fileTime);
          task.IsFinished = true;
        }
      }
      // The finally block starts the next file even when a UI or control handler throws.
      try
      {
        if (task.IsFinished)
        {
          Logger.PublishMsg(LogLevel.INFO, true, "文件{0}下载完成", task.CFTInfo.FileName);
          if (null != UIInterface)
            UIInterface.OnFileOk(_fileId);
          // The name is compared upper-cased, so any letter case of the two special file names
          // triggers its event.
          string name = task.CFTInfo.FileName.ToUpperInvariant();
          if (ConfigFileName == name)
          {
            ConfigFilePath = task.CFTInfo.FilePath;
            CtlInterface.DownloadConfigFileOK();
          }
          else if (AuthListFileName == name)
          {
            AuthListFilePath = task.CFTInfo.FilePath;
            CtlInterface.DownloadAuthListFileOK();
          }
        }
      }
      finally
      {
        startNext();
      }
    }

    public ClientFileTask GetFileTaskByFileId(int _fileId)
    {
      lock (sync)
      {
        // The active task is checked first because tasks queued by enqueueOther are not in
        // dayTasks.
        if (null != activeTask && activeTask.CFTInfo.FileId == _fileId)
          return activeTask;
        foreach (ClientFileTask task in dayTasks)
          if (task.CFTInfo.FileId == _fileId)
            return task;
      }
      return null;
    }

    public RSERV_ERR_TYPE DownloadManualDnldTypeFile(int _fileId)
    {
      if (COMMSTATUS.COMMSTATUS_LINKOK != GlobalBuffer.GetInstance().CommStatus)
        return RSERV_ERR_TYPE.RSERV_ERR_NOLINK;
      lock (sync)
      {
        ClientFileTask task = dayTasks.Find(t => t.CFTInfo.FileId == _fileId);
        if (null == task)
          return RSERV_ERR_TYPE.RSERV_ERR_NOTFOUND;
        // A task that is already transferring or waiting is not queued twice; a finished task is
        // downloaded again.
        if (task != activeTask && !waiting.Contains(task))
          waiting.Enqueue(task);
      }
      startNext();
      return RSERV_ERR_TYPE.RSERV_ERR_OK;
    }

    public bool DownloadConfigFile()
    {
      // The configuration file is requested for today with file id 0.
      return enqueueOther(DateTime.Today, ConfigFileName, 0);
    }

    public bool DownloadOutdatedFile(DateTime _date, string _fileName, int _fileId)
    {
      return enqueueOther(_date, _fileName, _fileId);
    }

    /// <summary>Queues a file that is not in the day's list</summary>
    private bool enqueueOther(DateTime _date, string _fileName, int _fileId)
    {
      if (COMMSTATUS.COMMSTATUS_LINKOK != GlobalBuffer.GetInstance().CommStatus)
        return false;
      ClientFileTask task = new ClientFileTask();
      task.FileDate = _date.Date;
      task.CFTInfo.FileId = _fileId;
      // Any folder part is stripped from the name used for the local file, while the type is taken
      // from the name as given.
      task.CFTInfo.FileName = Path.GetFileName(_fileName);
      task.CFTInfo.FileType = IscpMsgType.FileTypeOf(_fileName);
      task.CFTInfo.FilePath = GetFilePath(task.FileDate, task.CFTInfo.FileName, task.CFTInfo.FileType);
      task.CFTInfo.Receiver = config.UserName;
      lock (sync)
        waiting.Enqueue(task);
      startNext();
      return true;
    }

    public RSERV_ERR_TYPE SnapshotFileStatusInfo(out Dictionary<int, ISCPFileInfo> _infos)
    {
      _infos = new Dictionary<int, ISCPFileInfo>();
      lock (sync)
        foreach (ClientFileTask task in dayTasks)
          _infos[task.CFTInfo.FileId] = toFileInfo(task.CFTInfo, task.TransSize, task.IsFinished);
      return RSERV_ERR_TYPE.RSERV_ERR_OK;
    }

    /// <summary>下载百分比 of a file of the day's list; -1 for an unknown id</summary>
    public int GetFileTransPercent(int _fileId)
    {
      ClientFileTask task = GetFileTaskByFileId(_fileId);
      if (null == task)
        return -1;
      if (task.IsFinished)
        return 100;
      // A size of zero or less reads as 0 instead of dividing by zero.
      if (task.CFTInfo.FileSize <= 0)
        return 0;
      // Example: 300 of 1200 bytes gives 300*100/1200 = 25. The product is taken as a long, and
      // integer division rounds down.
      return (int)(task.TransSize * 100 / task.CFTInfo.FileSize);
    }

    /// <summary>某天数据目录中的文件, from the disk</summary>
    public RSERV_ERR_TYPE GetBizFileList(DateTime _date, out Dictionary<string, ISCPFileInfo> _infos)
    {
      _infos = new Dictionary<string, ISCPFileInfo>();
      string dir = Path.Combine(config.BizFileBaseDir, _date.ToString(config.DateTimeFormatShortDate));
      if (!Directory.Exists(dir))
        return RSERV_ERR_TYPE.RSERV_ERR_NOTFOUND;
      foreach (string file in Directory.GetFiles(dir))
      {
        FileInfo fi = new FileInfo(file);
        CFTInfo info = new CFTInfo();
        info.FileName = fi.Name;
        info.FileSize = fi.Length;
        info.FileTime = fi.LastWriteTime;
        info.FileType = IscpMsgType.FileTypeOf(fi.Name);
        lock (sync)
        {
          // File ids are filled in only when the date is that of the current list; otherwise
          // FileId stays 0.
          ClientFileTask task = _date.Date == taskDate ? dayTasks.Find(t => t.CFTInfo.FileName == fi.Name) : null;
          if (null != task)
            info.FileId = task.CFTInfo.FileId;
          bool active = null != activeTask && activeTask.CFTInfo.FilePath == fi.FullName;
          // Every file on disk is reported finished except the one being written, and its current
          // length is given as the transferred size.
          _infos[fi.Name] = toFileInfo(info, fi.Length, !active);
        }
      }
      return RSERV_ERR_TYPE.RSERV_ERR_OK;
    }

    private static ISCPFileInfo toFileInfo(CFTInfo _info, long _transSize, bool _finished)
    {
      ISCPFileInfo fi = new ISCPFileInfo();
      fi.FileId = _info.FileId;
      fi.FileName = _info.FileName;
      fi.FileSize = _info.FileSize;
      fi.FileTime = _info.FileTime;
      fi.FileType = _info.FileType;
      fi.TransSize = _transSize;
      fi.IsFinished = _finished;
      return fi;
    }

    /// <summary>Stops the transfer in progress and forgets the waiting files; a partial file is fetched again with the next list</summary>
    public void DeactiveFileTask()
    {
      lock (sync)
      {
        if (null != ActiveFS)
          ActiveFS.Close();
        ActiveFS = null;
        activeTask = null;
        ActiveFileId = -1;
        // Waiting tasks are dropped, but the tasks in dayTasks keep their progress flags; tasks
        // queued outside the list are lost.
        waiting.Clear();
      }
    }
  }
}
