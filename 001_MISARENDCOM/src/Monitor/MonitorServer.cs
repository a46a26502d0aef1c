using System;

namespace MISAREN.DCOM.Monitor
{
  /// <summary>运行监视</summary>
  public class MonitorServer
  {
    private static MonitorServer instance = new MonitorServer();

    public static MonitorServer GetInstance()
    {
      return instance;
    }

    public void Start() { throw new NotImplementedException(); }
    public void Quit() { throw new NotImplementedException(); }
  }
}
