using System;
using System.Collections.Generic;
using System.IO;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Entity;
using MISAREN.Log;

namespace MISAREN.DCOM.FileTranTask
{
  /// <summary>文件任务管理: the day's file tasks from the central server</summary>
  public partial class FileTaskManager
  {
    private static FileTaskManager instance = new FileTaskManager();

    public static FileTaskManager GetInstance()
    {
      return instance;
    }

    public ILog Logger
    {
      get { return objectFactory.GetInstance().CreateLoggerObject(); }
    }

    public CTLInterface CtlInterface { get; set; }
    public IWorkerEvt UIInterface { get; set; }
    public TypeInfo TypeInfo { get; set; }

    public FileStream ActiveFS { get; private set; }
    public int ActiveFileId { get; private set; } = -1;

    public ClientFileTask GetFileTaskByFileId(int _fileId) { throw new NotImplementedException(); }
    public RSERV_ERR_TYPE DownloadManualDnldTypeFile(int _fileId) { throw new NotImplementedException(); }
    public bool DownloadConfigFile() { throw new NotImplementedException(); }
    public bool DownloadOutdatedFile(DateTime _date, string _fileName, int _fileId) { throw new NotImplementedException(); }
    public RSERV_ERR_TYPE SnapshotFileStatusInfo(out Dictionary<int, ISCPFileInfo> _infos) { throw new NotImplementedException(); }
    public int GetFileTransPercent(int _fileId) { throw new NotImplementedException(); }
    public RSERV_ERR_TYPE GetBizFileList(DateTime _date, out Dictionary<string, ISCPFileInfo> _infos) { throw new NotImplementedException(); }
    public void DeactiveFileTask() { throw new NotImplementedException(); }
  }
}
