using System;

namespace MISAREN.DCOM
{
  /// <summary>转换与系统函数</summary>
  public static class ConvFunc
  {
    /// <summary>Sets the clock to a yyyyMMddHHmmss time where the system allows it.</summary>
    public static void SetLocalTime(string _time) { throw new NotImplementedException(); }
  }
}
