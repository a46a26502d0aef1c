using System;

namespace MISAREN.DCOM.Common
{
  public enum MSGTYPE
  {
    MSGDESC = 0,
  }

  /// <summary>提示信息的格式</summary>
  public static class ISCPMsgFormatList
  {
    /// <summary>The format of a message kind: {0} names the operation, {1} the reason.</summary>
    public static string GetMsgFormat(string _language, MSGTYPE _type)
    {
      return "{0}操作失败，原因:{1}";
    }
  }
}
