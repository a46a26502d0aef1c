using System;

namespace MISAREN.DCOM.DBFile
{
  /// <summary>dBase表文件</summary>
  public static class DBFFile
  {
  }
}
