using System;

namespace MISAREN.DCOM.MACL
{
  /// <summary>当前操作员</summary>
  public class Account
  {
  }
}
