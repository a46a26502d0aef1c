using System;

namespace MISAREN.DCOM.ISTBIZ
{
  /// <summary>每日初始化定时器</summary>
  public partial class ISTManageBIZ
  {
    public static void DailyInitTimerInit() { throw new NotImplementedException(); }
  }
}
