using System;

namespace MISAREN.DCOM.FileTranTask
{
  /// <summary>一个文件传输任务</summary>
  public class ClientFileTask
  {
    public CFTInfo CFTInfo = new CFTInfo();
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
