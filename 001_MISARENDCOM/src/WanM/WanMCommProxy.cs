using System;
using misaren.WanM.DotNetWanM;
using MISAREN.Log;

namespace MISAREN.DCOM.WanM
{
  /// <summary>与中心服务器的WanM连接</summary>
  public class WanMCommProxy
  {
    public delegate void ConnectionCloseDgt(Connection connection, ErrorCode errCode, string errInfo);
    public delegate void BeforeConnectionDgt(string _ip, ushort _port, string _thumbprint);

    public event ConnectionCloseDgt ConnectionCloseEvent;
    public event BeforeConnectionDgt BeforeConnectionEvent;

    private static WanMCommProxy instance = new WanMCommProxy();

    public static WanMCommProxy GetInstance()
    {
      return instance;
    }

    public ILog Logger { get; set; }

    public void Init() { throw new NotImplementedException(); }
    public void Uninit() { throw new NotImplementedException(); }
  }
}
