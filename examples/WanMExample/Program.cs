// WanM on loopback: a listener, a connection to it, one message each way, printed on both sides.
// Usage: WanMExample [port]   (default 47811)
using System;
using System.Threading;
using misaren.WanM.DotNetWanM;

/// <summary>
/// One instance serves as event, message and log handler for both ends, so callbacks for the
/// listener side and the client side all arrive here.
/// </summary>
class Program : ICommContextEventHandler, IMessageEventHandler, ILogHandler
{
    /// <summary>
    /// Signalled when the client gets the reply or the connect fails; Main waits on it.
    /// </summary>
    readonly ManualResetEvent m_done = new ManualResetEvent(false);

    static int Main(string[] args)
    {
        // UInt16.Parse throws on text that is not a number from 0 to 65535.
        UInt16 port = args.Length > 0 ? UInt16.Parse(args[0]) : (UInt16)47811;
        Program p = new Program();
        using (CommContext ctx = new CommContext())
        using (CommContextConfig cfg = new CommContextConfig { EventHandler = p, LogHandler = p })
        using (ListenerConfig lcfg = new ListenerConfig { ListenPort = port })
        using (ConnectionConfig ccfg = new ConnectionConfig { MsgHandler = p })
        {
            ctx.Init(cfg);
            ctx.Start();
            ctx.CreateListener(lcfg);
            ctx.CreateConnection(ccfg, "127.0.0.1", port);
            // Waits at most 10 seconds; a timeout gives exit code 1 and prints "timed out".
            bool ok = p.m_done.WaitOne(10000);
            // Stop, Join and Destroy run inside the using blocks, so the context is shut down
            // before any config is disposed.
            ctx.Stop();
            ctx.Join();
            ctx.Destroy();
            Console.WriteLine(ok ? "done" : "timed out");
            return ok ? 0 : 1;
        }
    }

    static void Send(Connection c, string text)
    {
        using (Message m = new Message())
        {
            // Each message is an Int32 kind, here 1, followed by a length-prefixed UTF-8 string;
            // OnMessage reads them back in that order.
            m.AppendInt(1);
            m.AppendString(text);
            c.SendMsg(m);
        }
    }

    public void OnListenerReady(Listener listener) { Console.WriteLine("[server] listening"); }

    public void OnConnectionAccepted(Listener lstn, Connection connection, out ConnectionConfig connectionConfig)
    {
        Console.WriteLine("[server] accepted connection " + connection.GetId());
        // Each accepted connection gets a fresh config, again with this object as its message
        // handler.
        connectionConfig = new ConnectionConfig { MsgHandler = this };
    }

    public void OnConnectOK(Connection connection)
    {
        Console.WriteLine("[client] connected");
        Send(connection, "hello from client");
    }

    public void OnMessage(Connection connection)
    {
        using (Message m = new Message())
        {
            connection.RecvMsg(m, false);
            Int32 kind;
            String text;
            m.ReadInt(out kind);
            m.ReadString(out text);
            // The text tells which side this is. Only the server receives the client's greeting,
            // so it replies, and the client's receipt of that reply ends the run.
            bool server = text == "hello from client";
            Console.WriteLine((server ? "[server]" : "[client]") + " got kind " + kind + ": " + text);
            if (server) Send(connection, "hello from server");
            else m_done.Set();
        }
    }

    public void OnConnectFail(Connection connection, ErrorCode errCode, String errInfo)
    {
        Console.WriteLine("[client] connect failed: " + errCode + " " + errInfo);
        // Signalling on failure lets Main finish at once instead of waiting out the timeout.
        m_done.Set();
    }

    public void OnConnectionClose(Connection connection, ErrorCode errCode, String errInfo) { Console.WriteLine("closed " + connection.GetId() + ": " + errCode); }
    public void OnListenerClose(Listener listener, ErrorCode errCode, String errInfo) { Console.WriteLine("[server] listener closed: " + errCode); }
    public void OnAcceptFailed(Listener listener, String peerIp, String interfaceIp, UInt16 port, ErrorCode errCode, String errInfo) { }
    public Int32 OnMessageParse(Connection connection, Byte[] buffer) { return 0; }
    public void Log(LogLevel level, String message) { Console.WriteLine("  log " + level + ": " + message); }
}
