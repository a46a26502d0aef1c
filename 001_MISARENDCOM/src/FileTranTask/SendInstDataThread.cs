using System;
using System.Threading;
using MISAREN.Log;

namespace MISAREN.DCOM.FileTranTask
{
  /// <summary>发送指令线程: the thread is never created, so its state reads 线程未生成 and stopping it has nothing to wait for.</summary>
  public static class SendInstDataThread
  {
    public static event RealPublicMessageDgt RealPublicMessageEvent;
    public static string RunningPosition = "";
    private static Thread workThread = null;

    public static string GetThreadState()
    {
      return null == workThread ? "线程未生成" : workThread.ThreadState.ToString();
    }

    public static int StopThread()
    {
      if (null != workThread)
      {
        while (workThread.IsAlive)
          Thread.Sleep(100);
        workThread = null;
        if (null != RealPublicMessageEvent)
          RealPublicMessageEvent(LogLevel.INFO, "发送指令线程已停止");
      }
      return 0;
    }
  }
}
