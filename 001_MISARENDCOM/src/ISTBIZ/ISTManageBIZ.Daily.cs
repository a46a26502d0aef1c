/*
 * Arms a one-shot timer for the next midnight. Each firing runs DailyInit, logs any exception, and
 * arms the timer again for the following midnight.
 */
using System;
using System.Threading;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.InstTran;
using MISAREN.DCOM.WanM;
using MISAREN.Log;

namespace MISAREN.DCOM.ISTBIZ
{
  /// <summary>每日初始化定时器: at each midnight redoes the day-dependent steps of the system init</summary>
  public partial class ISTManageBIZ
  {
    private static Timer dailyInitTimer = null;

    public static void DailyInitTimerInit()
    {
      if (null == dailyInitTimer)
        dailyInitTimer = new Timer(new TimerCallback(onDailyInit));
      // The due time is the span to the next midnight and the period is infinite, so the timer
      // fires once; at 22:30, for example, it fires in 1.5 hours.
      dailyInitTimer.Change(DateTime.Today.AddDays(1) - DateTime.Now, Timeout.InfiniteTimeSpan);
    }

    private static void onDailyInit(object _state)
    {
      ILog logger = objectFactory.GetInstance().CreateLoggerObject();
      try
      {
        logger.PublishMsg(LogLevel.INFO, true, "开始每日初始化...");
        DailyInit();
      }
      catch (Exception e)
      {
        logger.PublishMsg(LogLevel.CRITICAL, true, "每日初始化失败,原因:" + e.Message + "(" + e.GetType().ToString() + "类型异常)");
      }
      // The timer is rearmed even after a failure, so one bad run does not stop the runs that
      // follow.
      DailyInitTimerInit();
    }

    /// <summary>系统初始化中与日期有关的步骤</summary>
    internal static void DailyInit()
    {
      FileTaskManager.GetInstance().ClearHistoricFile();
      ManageInstTran mfit = ManageInstTran.GetInstance();
      mfit.InitialDBFDatabase();
      mfit.InitialISFDatabase();
      mfit.AutoBackupDBF();
      IscpLogin.GetInstance().ResetXMLMsgOfUserCount();
      mfit.CheckOtherDateHBOfXXDBF();
    }
  }
}
