using System;

namespace MISAREN.DCOM.Common
{
  /// <summary>终端用户的登录记录</summary>
  public partial class GlobalBuffer
  {
    public object FindISTUserLogin(string _userName)
    {
      throw new NotImplementedException();
    }
  }
}
