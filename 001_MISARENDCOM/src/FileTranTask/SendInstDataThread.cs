using System;
using System.Threading;
using MISAREN.Log;

namespace MISAREN.DCOM.FileTranTask
{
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
      throw new NotImplementedException();
    }
  }
}
