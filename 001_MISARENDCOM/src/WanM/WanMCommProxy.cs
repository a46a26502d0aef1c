/*
 * Wraps the WanM library into one outgoing connection to the central server. Init creates and
 * starts the communication context once, with this object as its event handler. Connect creates a
 * connection and blocks on an AutoResetEvent until OnConnectOK or OnConnectFail signals it. Send
 * and Recv then use that connection until Close clears it. Uninit closes the connection and stops,
 * joins and disposes the context. Only the closing of the latest connection is passed on to
 * ConnectionCloseEvent.
 */
using System;
using System.Threading;
using misaren.WanM.DotNetWanM;
using MISAREN.DCOM.Configuration;
using MISAREN.Log;
using LogLevel = MISAREN.Log.LogLevel;

namespace MISAREN.DCOM.WanM
{
  /// <summary>与中心服务器的WanM连接: the communication context and the one connection to the central server</summary>
  public class WanMCommProxy : ICommContextEventHandler
  {
    public delegate void ConnectionCloseDgt(Connection connection, ErrorCode errCode, string errInfo);
    public delegate void BeforeConnectionDgt(string _ip, ushort _port, string _thumbprint);

    /// <summary>
    /// ConnectionCloseEvent is raised only for the latest connection.
    /// </summary>
    public event ConnectionCloseDgt ConnectionCloseEvent;
    /// <summary>
    /// BeforeConnectionEvent runs before every attempt.
    /// </summary>
    public event BeforeConnectionDgt BeforeConnectionEvent;

    private static WanMCommProxy instance = new WanMCommProxy();

    public static WanMCommProxy GetInstance()
    {
      return instance;
    }

    public ILog Logger { get; set; }

    private CommContext commCtx = null;
    private Connection connection = null;
    /// <summary>The connection last made: only its closing is reported (an earlier one's may come late)</summary>
    private Connection lastConnection = null;
    private readonly AutoResetEvent connectDone = new AutoResetEvent(false);
    private bool connectOK = false;

    public void Init()
    {
      // A second Init does nothing. Connect uses commCtx, so Init must run before it.
      if (null != commCtx)
        return;
      CommContextConfig cfg = new CommContextConfig();
      cfg.EventHandler = this;
      commCtx = new CommContext();
      commCtx.Init(cfg);
      commCtx.Start();
    }

    public void Uninit()
    {
      if (null == commCtx)
        return;
      // The connection is closed while the context still runs, then the context is stopped, joined
      // and disposed before the field is cleared.
      Close();
      commCtx.Stop();
      commCtx.Join();
      commCtx.Dispose();
      commCtx = null;
    }

    /// <summary>连接中心服务器, waiting until the connection is up or has failed</summary>
    public bool Connect(string _ip, ushort _port, string _thumbprint)
    {
      if (null != BeforeConnectionEvent)
        BeforeConnectionEvent(_ip, _port, _thumbprint);
      ConfigInfoXML config = ConfigInfoXML.GetInstance();
      ConnectionConfig cfg = new ConnectionConfig();
      cfg.SendRate = config.SendRate;
      cfg.RecvRate = config.RecvRate;
      // Clearing the event and the flag before the connection is created keeps a signal left over
      // from an earlier attempt from ending this wait.
      connectDone.Reset();
      connectOK = false;
      Connection conn = commCtx.CreateConnection(cfg, _ip, _port);
      connection = conn;
      lastConnection = conn;
      // The wait is the connection config's TimeOut plus five seconds, in milliseconds; for
      // example, a TimeOut of 10 waits 15000 ms. On failure lastConnection still names this
      // connection, so its closing is still reported.
      if (!connectDone.WaitOne((cfg.TimeOut + 5) * 1000) || !connectOK)
      {
        conn.Close();
        connection = null;
        return false;
      }
      // The rates from the configuration are set again on the live connection once it is up.
      conn.SetSendRate(config.SendRate);
      conn.SetRecvRate(config.RecvRate);
      return true;
    }

    public void Close()
    {
      // The field is cleared before Close, so a concurrent Send or Recv gets CONNECTION_NOT_ACTIVE
      // and a second Close does nothing.
      Connection conn = connection;
      connection = null;
      if (!ReferenceEquals(null, conn))
        conn.Close();
    }

    public bool IsConnected
    {
      get
      {
        Connection conn = connection;
        // The field is read once into a local, so a concurrent Close cannot clear it between the
        // null check and GetStatus.
        return !ReferenceEquals(null, conn) && conn.GetStatus() == ConnectionStatus.CS_Connected;
      }
    }

    public ErrorCode Send(Message _msg)
    {
      Connection conn = connection;
      if (ReferenceEquals(null, conn))
        return ErrorCode.CONNECTION_NOT_ACTIVE;
      return conn.SendMsg(_msg, -1);
    }

    public ErrorCode Recv(Message _msg, int _timeOut)
    {
      Connection conn = connection;
      if (ReferenceEquals(null, conn))
        return ErrorCode.CONNECTION_NOT_ACTIVE;
      return conn.RecvMsg(_msg, _timeOut, false);
    }

    #region ICommContextEventHandler
    public void OnConnectOK(Connection _connection)
    {
      // The flag is set before the event, so the waiting Connect reads true once it wakes.
      connectOK = true;
      connectDone.Set();
    }

    public void OnConnectFail(Connection _connection, ErrorCode _errCode, string _errInfo)
    {
      if (null != Logger)
        Logger.PublishMsg(LogLevel.WARN, "连接中心服务器失败:{0} {1}", _errCode, _errInfo);
      // The event is set on failure too, so Connect returns at once instead of waiting out its
      // timeout.
      connectOK = false;
      connectDone.Set();
    }

    public void OnConnectionClose(Connection _connection, ErrorCode _errCode, string _errInfo)
    {
      // Example: when a new Connect has replaced connection A with B, a late close of A returns
      // here without a log line or event.
      if (!_connection.Equals(lastConnection))
        return;
      if (null != Logger)
        Logger.PublishMsg(LogLevel.WARN, true, "与中心服务器的连接已断开:" + _errInfo);
      if (null != ConnectionCloseEvent)
        ConnectionCloseEvent(_connection, _errCode, _errInfo);
    }

    /// <summary>
    /// This proxy opens no listener, so the listener and accept callbacks do nothing, and an
    /// accepted connection would get a null config.
    /// </summary>
    public void OnListenerReady(Listener _listener) { }
    public void OnListenerClose(Listener _listener, ErrorCode _errCode, string _errInfo) { }
    public void OnConnectionAccepted(Listener _lstn, Connection _connection, out ConnectionConfig _connectionConfig)
    {
      _connectionConfig = null;
    }
    public void OnAcceptFailed(Listener _listener, string _peerIp, string _interfaceIp, ushort _port, ErrorCode _errCode, string _errInfo) { }
    #endregion
  }
}
