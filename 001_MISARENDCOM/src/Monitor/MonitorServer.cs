/*
 * Runs a periodic check on a timer every five seconds, with the first tick at once. Each tick asks
 * ctlDCOM to refresh its thread states and then calls ExeGC on its control interface. Any
 * exception is logged instead of leaving the timer callback. Quit disposes the timer and clears
 * it.
 */
using System;
using System.Threading;
using MISAREN.DCOM.Business;
using MISAREN.Log;

namespace MISAREN.DCOM.Monitor
{
  /// <summary>运行监视: every MONITORINTERVAL ms writes the thread states to ThreadState.log and lets the GC run</summary>
  public class MonitorServer
  {
    private static MonitorServer instance = new MonitorServer();

    public static MonitorServer GetInstance()
    {
      return instance;
    }

    private const int MONITORINTERVAL = 5000;
    private Timer timer = null;

    public void Start()
    {
      timer = new Timer(new TimerCallback(onTimer), null, 0, MONITORINTERVAL);
    }

    public void Quit()
    {
      // Quit does nothing to the timer when Start was never called.
      if (null != timer)
        timer.Dispose();
      timer = null;
    }

    private void onTimer(object _state)
    {
      try
      {
        // The GC call runs only when the refresh did not throw, since both share the same try
        // block.
        ctlDCOM.GetInstance().RefreshThreadState();
        ctlDCOM.GetInstance().CtlInterface.ExeGC();
      }
      catch (Exception e)
      {
        objectFactory.GetInstance().CreateLoggerObject().PublishMsg(LogLevel.ERROR, "运行监视失败，原因:{0}", e.Message);
      }
    }
  }
}
