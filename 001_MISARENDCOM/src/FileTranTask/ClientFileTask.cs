using System;

namespace MISAREN.DCOM.FileTranTask
{
  /// <summary>一个文件传输任务</summary>
  public class ClientFileTask
  {
    public CFTInfo CFTInfo = new CFTInfo();
    /// <summary>文件所属日期 (its date folder on the server and here)</summary>
    public DateTime FileDate;
    /// <summary>已下载的字节数</summary>
    public long TransSize;
    public bool IsFinished;
  }

  /// <summary>文件传输任务的信息</summary>
  public class CFTInfo
  {
    public int FileId;
    public string FileName;
    public string FilePath;
    public long FileSize;
    public DateTime FileTime;
    public string FileType;
    public string Receiver;
  }
}
