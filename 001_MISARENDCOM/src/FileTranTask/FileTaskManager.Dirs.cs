using System;

namespace MISAREN.DCOM.FileTranTask
{
  /// <summary>文件目录的建立与历史文件的清理</summary>
  public partial class FileTaskManager
  {
    public bool CreateFileDir() { throw new NotImplementedException(); }
    public void ClearHistoricFile() { throw new NotImplementedException(); }
  }
}
