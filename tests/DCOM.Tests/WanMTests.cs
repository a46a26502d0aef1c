/*
 * Tests the WanM communication library: context start-up and shutdown, listeners, connections,
 * message encoding and config checks. WanMEvents records every callback as a (kind, connection,
 * error) tuple under a lock and wakes any waiters. Tests then call Wait(kind), which blocks until
 * that kind arrives and consumes it, so each Wait matches one callback whatever order different
 * kinds arrive in. Started inits and starts a context; Shut stops, joins, destroys and disposes
 * it, in that order.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using misaren.WanM.DotNetWanM;
using Xunit;

namespace DCOM.Tests
{
    // Records the callbacks of one context; accepted connections get a config with a message handler.
    class WanMEvents : ICommContextEventHandler, IMessageEventHandler, IConnectionEventHandler, ILogHandler
    {
        /// <summary>
        /// Holds every recorded callback; it is also the monitor that Add and Wait use.
        /// </summary>
        readonly List<Tuple<string, Connection, ErrorCode>> m_seen = new List<Tuple<string, Connection, ErrorCode>>();
        void Add(string what, Connection c, ErrorCode e = ErrorCode.OK)
        {
            // PulseAll wakes every waiter, and each one checks again for its own kind.
            lock (m_seen) { m_seen.Add(Tuple.Create(what, c, e)); Monitor.PulseAll(m_seen); }
        }

        // Takes the first event of that kind, waiting up to 10 s for it.
        public Tuple<string, Connection, ErrorCode> Wait(string what)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            lock (m_seen)
                while (true)
                {
                    // Find takes the oldest event of that kind. Removing it means the next Wait
                    // for the same kind gets the next one, as with the two "close" events in
                    // ListenConnectSendReceiveClose.
                    Tuple<string, Connection, ErrorCode> t = m_seen.Find(x => x.Item1 == what);
                    if (t != null) { m_seen.Remove(t); return t; }
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) throw new TimeoutException(what);
                    // Monitor.Wait releases the lock while waiting for the time left; the loop
                    // checks again after each wake-up, whatever its cause.
                    Monitor.Wait(m_seen, left);
                }
        }

        public void OnConnectOK(Connection c) { Add("ok", c); }
        public void OnConnectionClose(Connection c, ErrorCode e, String info) { Add("close", c, e); }
        public void OnConnectFail(Connection c, ErrorCode e, String info) { Add("fail", c, e); }
        public void OnListenerReady(Listener l) { Add("ready", null); }
        public void OnListenerClose(Listener l, ErrorCode e, String info) { Add("lclose", null, e); }
        public void OnConnectionAccepted(Listener l, Connection c, out ConnectionConfig cfg)
        {
            // Accepted connections get this object as both message and event handler, so
            // server-side messages and closes are recorded too.
            cfg = new ConnectionConfig { MsgHandler = this, EventHandler = this };
            Add("accepted", c);
        }
        public void OnAcceptFailed(Listener l, String peer, String ifc, UInt16 port, ErrorCode e, String info) { Add("acceptfail", null, e); }
        public void OnMessage(Connection c) { Add("msg", c); }
        public Int32 OnMessageParse(Connection c, Byte[] buffer) { return 0; }
        public void OnHeartBeatWanted(Connection c) { }
        public void OnSendQueueWritable(Connection c, Int32 prio) { }
        public void OnRecvQueueFull(Connection c) { }
        public void Log(LogLevel level, String message) { }
    }

    public class WanMTests
    {

        /// <summary>
        /// Init and Start must both succeed; maxConn defaults to 1024.
        /// </summary>
        static CommContext Started(WanMEvents ev, Int32 maxConn = 1024)
        {
            CommContext ctx = new CommContext();
            CommContextConfig cfg = new CommContextConfig { EventHandler = ev, LogHandler = ev, MaxConnNum = maxConn };
            Assert.True(ctx.Init(cfg));
            Assert.True(ctx.Start());
            return ctx;
        }

        static void Shut(CommContext ctx)
        {
            // Stop, Join, Destroy, Dispose: the order in which every test that starts a context
            // ends it.
            ctx.Stop();
            ctx.Join();
            ctx.Destroy();
            ctx.Dispose();
        }

        [Fact]
        public void ListenConnectSendReceiveClose()
        {
            WanMEvents ev = new WanMEvents();
            CommContext ctx = Started(ev);
            UInt16 port = (UInt16)TestPorts.Free();
            Listener lsn = ctx.CreateListener(new ListenerConfig { ListenPort = port });
            // The listener's status is read only after its ready callback.
            ev.Wait("ready");
            Assert.Equal(ListenerStatus.LS_Listening, lsn.GetStatus());

            ConnectionConfig ccfg = new ConnectionConfig { MsgHandler = ev };
            Connection client = ctx.CreateConnection(ccfg, "127.0.0.1", port);
            // "accepted" and "ok" may arrive in either order; Wait by kind handles both.
            Connection server = ev.Wait("accepted").Item2;
            Assert.True(client == ev.Wait("ok").Item2);
            Connection noConn = null;
            Listener noLsn = null;
            // Checks that == and != against null give the expected answers for both types.
            Assert.True(noConn == null && noLsn == null);
            Assert.False(noConn != null || noLsn != null || client == null || lsn == null);
            Assert.Equal(ConnectionStatus.CS_Connected, client.GetStatus());
            Assert.NotEqual(client.GetId(), server.GetId());
            // For argument 2 the available buffer is 4 << 20 = 4,194,304.
            Assert.Equal(4u << 20, client.GetMsgBufAval(2));

            Message m = new Message();
            // Layout: the Int32 at bytes 0–3 and the Int64 at 4–11, then the string and bytes.
            // SetPosition(4) followed by WriteInt overwrites the Int64 with MinValue.
            m.AppendInt((Int32)7);
            m.AppendInt((Int64)0);
            m.AppendString("登录 user");
            m.AppendBytes(new Byte[] { 1, 2, 3 });
            Assert.Equal(ErrorCode.OK, m.SetPosition(4));
            m.WriteInt(Int64.MinValue);
            // The message is sent with priority 2 and zlib. The receiver still reports the same
            // data length, so the compression does not show in the received message.
            m.MsgProperty = new MessageProperty { Priority = 2, CompressModel = CompressModel.COMPRESS_ZLIB };
            Assert.Equal(ErrorCode.OK, client.SendMsg(m, 1000));

            Assert.True(server == ev.Wait("msg").Item2);
            Message r = new Message();
            Assert.Equal(ErrorCode.OK, server.RecvMsg(r, 1000, false));
            Int32 kind; Int64 big; String text; Byte[] bytes;
            Assert.Equal(m.GetDataLen(), r.GetDataLen());
            Assert.Equal(ErrorCode.OK, r.ReadInt(out kind));
            Assert.Equal(ErrorCode.OK, r.ReadInt(out big));
            Assert.Equal(ErrorCode.OK, r.ReadString(out text));
            Assert.Equal(ErrorCode.OK, r.ReadBytes(out bytes));
            Assert.Equal(7, kind);
            Assert.Equal(Int64.MinValue, big);
            Assert.Equal("登录 user", text);
            Assert.Equal(new Byte[] { 1, 2, 3 }, bytes);

            ConnectionInfo si = server.GetConnectionInfo();
            ConnectionInfo ci = client.GetConnectionInfo();
            Assert.Equal("127.0.0.1", si.PeerIp);
            Assert.Equal(port, ci.Port);
            Assert.Equal(1, ci.SendMessageCount);
            Assert.Equal(1, si.RecvMessageCount);
            // The bytes the client sent equal the bytes the server received.
            Assert.Equal(ci.SendBytes, si.RecvBytes);
            Assert.True(Math.Abs((DateTime.Now - si.LastRecvTime).TotalMinutes) < 1);

            client.Close();
            Assert.Equal(ConnectionStatus.CS_Closed, client.GetStatus());
            // A closed connection refuses to send with CONNECTION_NOT_ACTIVE.
            Assert.Equal(ErrorCode.CONNECTION_NOT_ACTIVE, client.SendMsg(m));
            // The client's own close is recorded first, with OK; the server side then sees
            // CONNECTION_BROKEN.
            Assert.Equal(ErrorCode.OK, ev.Wait("close").Item3);
            Assert.Equal(ErrorCode.CONNECTION_BROKEN, ev.Wait("close").Item3);
            Assert.Equal(ConnectionStatus.CS_DisConnected, server.GetStatus());
            // Stop and Join run before the listener status is read; Shut calls them again.
            ctx.Stop();
            ctx.Join();
            Assert.Equal(ListenerStatus.LS_Closed, lsn.GetStatus());
            Shut(ctx);
        }

        [Fact]
        public void ConnectFailsWhenNothingListens()
        {
            WanMEvents ev = new WanMEvents();
            CommContext ctx = Started(ev);
            Connection c = ctx.CreateConnection(new ConnectionConfig(), "127.0.0.1", (UInt16)TestPorts.Free());
            // A connect to a port where nothing listens fails through the "fail" callback with
            // CONNECTING_FAILED.
            Assert.Equal(ErrorCode.CONNECTING_FAILED, ev.Wait("fail").Item3);
            Assert.Equal(ConnectionStatus.CS_DisConnected, c.GetStatus());
            Message m = new Message();
            // Receiving on a connection that never connected gives CONNECTION_NOT_ACTIVE.
            Assert.Equal(ErrorCode.CONNECTION_NOT_ACTIVE, c.RecvMsg(m, 100, false));
            Shut(ctx);
        }

        [Fact]
        public void ListenFailsOnTakenPort_AndLimitRefusesAccept()
        {
            WanMEvents ev = new WanMEvents();
            // MaxConnNum 1 lets this context hold one connection.
            CommContext ctx = Started(ev, 1);
            UInt16 port = (UInt16)TestPorts.Free();
            ctx.CreateListener(new ListenerConfig { ListenPort = port });
            ev.Wait("ready");
            // A second listener on a taken port is reported through "lclose" with LISTEN_FAILED.
            ctx.CreateListener(new ListenerConfig { ListenPort = port });
            Assert.Equal(ErrorCode.LISTEN_FAILED, ev.Wait("lclose").Item3);

            WanMEvents ev2 = new WanMEvents();
            CommContext other = Started(ev2);
            // A connect that failed first still leaves room for the one accepted connection.
            ctx.CreateConnection(new ConnectionConfig(), "127.0.0.1", (UInt16)TestPorts.Free());
            ev.Wait("fail");
            other.CreateConnection(new ConnectionConfig(), "127.0.0.1", port);
            ev.Wait("accepted");
            other.CreateConnection(new ConnectionConfig(), "127.0.0.1", port);
            // The second incoming connection is over the limit of 1 and is refused with
            // REACH_CONNECTION_LIMIT.
            Assert.Equal(ErrorCode.REACH_CONNECTION_LIMIT, ev.Wait("acceptfail").Item3);
            Shut(other);
            Shut(ctx);
        }

        [Fact]
        public void ReceiveWaitsThenTimesOut_AndNoWaitReportsEmpty()
        {
            WanMEvents ev = new WanMEvents();
            CommContext ctx = Started(ev);
            UInt16 port = (UInt16)TestPorts.Free();
            ctx.CreateListener(new ListenerConfig { ListenPort = port });
            ev.Wait("ready");
            Connection c = ctx.CreateConnection(new ConnectionConfig(), "127.0.0.1", port);
            ev.Wait("ok");
            Message m = new Message();
            // Without a timeout, an empty queue returns QUEUE_EMPTY at once; with 200 ms the call
            // waits and then gives RECV_TIMEOUT.
            Assert.Equal(ErrorCode.QUEUE_EMPTY, c.RecvMsg(m, false));
            Assert.Equal(ErrorCode.RECV_TIMEOUT, c.RecvMsg(m, 200, false));
            m.MsgProperty = new MessageProperty { Priority = 9 };
            // Priority 9 is rejected with DATA_ERROR, while priority 2 was accepted in
            // ListenConnectSendReceiveClose.
            Assert.Equal(ErrorCode.DATA_ERROR, c.SendMsg(m));
            Shut(ctx);
        }

        [Fact]
        public void MessagePositions()
        {
            Message m = new Message();
            // A UInt16 takes 2 bytes. Position 2 (the end) is valid and 3 is not, and -1 throws.
            m.AppendInt((UInt16)1);
            Assert.Throws<ArgumentNullException>(() => m.SetPosition(-1));
            Assert.Equal(ErrorCode.MESSAGE_POS_INVALID, m.SetPosition(3));
            Assert.Equal(ErrorCode.OK, m.SetPosition(2));
            // Writing at the end grows the message, leaving the position at 4.
            m.WriteInt((Int16)(-2));
            Assert.Equal(4, m.GetPosition());
            m.SetPosition(0);
            UInt16 a; Int16 b; UInt32 c; Byte[] bytes;
            m.ReadInt(out a);
            m.ReadInt(out b);
            Assert.Equal(1, a);
            Assert.Equal(-2, b);
            // With nothing after position 4, reading a UInt32 fails.
            Assert.Equal(ErrorCode.MESSAGE_POS_INVALID, m.ReadInt(out c));
            m.AppendInt((Int32)100);
            Assert.Equal(ErrorCode.MESSAGE_POS_INVALID, m.ReadBytes(out bytes));
            // The failed ReadBytes leaves the position at 4.
            Assert.Equal(4, m.GetPosition());
        }

        [Fact]
        public void ConfigsAreCheckedAndReadBack()
        {
            ConnectionConfig cc = new ConnectionConfig { SendRate = 500, RecvQueueLen = 64 };
            Assert.True(cc.IsValid);
            Assert.Equal(500, cc.SendRate);
            // A heartbeat with a heartbeat time of 0 is invalid.
            cc.NeedHeartBeat = 1;
            cc.TimeHeartBeat = 0;
            Assert.False(cc.IsValid);
            cc.NeedHeartBeat = 0;
            // SslCfg returns an object whose changes show in cc: mode 4 makes cc invalid, and mode
            // 3 makes the SSL config valid.
            SslConfig ssl = cc.SslCfg;
            ssl.UseSsl = true;
            ssl.CertificationMode = 4;
            Assert.False(cc.IsValid);
            ssl.CertificationMode = 3;
            Assert.True(cc.SslCfg.IsValid);

            // A default ListenerConfig is invalid, and its network interface defaults to loopback.
            Assert.False(new ListenerConfig().IsValid);
            Assert.Equal("127.0.0.1", new ListenerConfig().NetworkInterface);
            CommContext ctx = new CommContext();
            // MaxConnNum 0 makes Init fail, so Start fails too, yet Destroy and Dispose are still
            // called.
            Assert.False(ctx.Init(new CommContextConfig { MaxConnNum = 0 }));
            Assert.False(ctx.Start());
            ctx.Destroy();
            ctx.Dispose();
        }
    }
}
