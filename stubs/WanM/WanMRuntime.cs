// Stand-in for the native WanM run-time: a communication context with its run thread, and
// connections and listeners over TCP carrying length-framed messages. Callbacks run on the
// context's run thread. SSL, rate limits and heartbeats are not rebuilt (settings only).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using misaren.WanM;

internal static unsafe partial class NativeModule
{
    static readonly ConcurrentDictionary<uint, object> s_objs = new ConcurrentDictionary<uint, object>();
    static int s_lastId;

    internal static T Vt<T>(IntPtr handler) { return (T)GCHandle.FromIntPtr(*(IntPtr*)handler).Target; }
    static CtxImpl Ctx(CommContext* p) { return p == null || p->mImpl == IntPtr.Zero ? null : (CtxImpl)GCHandle.FromIntPtr(p->mImpl).Target; }
    static ConnImpl Conn(Connection* p) { object o; return p != null && s_objs.TryGetValue(p->mId, out o) ? o as ConnImpl : null; }
    static LstnImpl Lstn(Listener* p) { object o; return p != null && s_objs.TryGetValue(p->mId, out o) ? o as LstnImpl : null; }
    internal static uint NewId(object o) { uint id = (uint)Interlocked.Increment(ref s_lastId); s_objs[id] = o; return id; }

    // ---- context ----
    internal static CommContext* CreateCommCtx()
    {
        CommContext* p = New<CommContext>();
        p->mImpl = GCHandle.ToIntPtr(GCHandle.Alloc(new CtxImpl()));
        return p;
    }

    internal static bool CommContext_Init(CommContext* p, CommContextConfig* cfg, void* evh, void* logh)
    {
        CtxImpl c = Ctx(p);
        c.Evh = (IntPtr)evh; c.Logh = (IntPtr)logh; c.MaxConn = cfg->mMaxConnNum;
        return c.Inited = CommCtxCfgIsValid(cfg);
    }

    internal static bool CommContext_Start(CommContext* p) { CtxImpl c = Ctx(p); return c != null && c.Start(); }
    internal static bool CommContext_Run(CommContext* p) { CtxImpl c = Ctx(p); return c != null && c.Inited && c.Run(); }
    internal static void CommContext_Stop(CommContext* p) { Ctx(p)?.Stop(); }
    internal static void CommContext_Join(CommContext* p) { Ctx(p)?.Join(); }
    internal static void CommContext_destroy(CommContext* p) { CtxImpl c = Ctx(p); if (c != null) { c.Stop(); c.Join(); c.Detach(); } }

    internal static void delete_CommContext(CommContext* p)
    {
        CtxImpl c = Ctx(p);
        if (c == null) return;
        c.Stop(); c.Join(); c.Detach();
        foreach (uint id in c.Ids) { object o; s_objs.TryRemove(id, out o); }
        GCHandle.FromIntPtr(p->mImpl).Free();
        p->mImpl = IntPtr.Zero;
    }

    internal static Connection* CommContext_Connect(CommContext* p, ConnectionConfig* cfg, string ip, ushort port, void* ceh, void* meh)
    {
        ConnImpl c = new ConnImpl(Ctx(p), cfg, (IntPtr)ceh, (IntPtr)meh);
        c.PeerIp = ip; c.Port = port;
        c.Status = ConnectionStatus.CS_Connecting;
        bool valid = ConnCfgIsValid(cfg);
        new Thread(() => c.DoConnect(valid)) { IsBackground = true }.Start();
        return Ref<Connection>(c.Id);
    }

    internal static Listener* CommContext_Listen(CommContext* p, ListenerConfig* cfg)
    {
        LstnImpl l = new LstnImpl(Ctx(p), new string(c_str(&cfg->mNetworkInterface)), cfg->mListenPort);
        l.Open(ListenerCfgIsValid(cfg));
        return Ref<Listener>(l.Id);
    }

    internal static T* Ref<T>(uint id) where T : unmanaged
    {
        T* p = New<T>();
        *(uint*)p = id;
        return p;
    }

    // ---- connection ----
    internal static Connection* CreateConnection() { return New<Connection>(); }
    internal static void AssignConnection(Connection* dst, Connection* src) { dst->mId = src->mId; }
    internal static void DestroyConnection(Connection* p) { p->mId = 0; }
    internal static void CloseConnection(Connection* p) { Conn(p)?.Close(); }
    internal static ErrorCode SendMsg(Connection* p, Message* m, int timeOut) { ConnImpl c = Conn(p); return c == null ? ErrorCode.CONNECTION_NOT_ACTIVE : c.Send(m, timeOut); }
    internal static ErrorCode SendMsg(Connection* p, Message* m) { return SendMsg(p, m, 0); }
    internal static ErrorCode RecvMsg(Connection* p, Message* m, int timeOut, bool peek) { ConnImpl c = Conn(p); return c == null ? ErrorCode.CONNECTION_NOT_ACTIVE : c.Recv(m, timeOut, peek); }
    internal static ErrorCode RecvMsg(Connection* p, Message* m, bool peek) { return RecvMsg(p, m, 0, peek); }
    internal static uint GetConnectionId(Connection* p) { return p->mId; }
    internal static ConnectionStatus GetConnectionStatus(Connection* p) { ConnImpl c = Conn(p); return c == null ? ConnectionStatus.CS_Invalid : c.Status; }
    internal static void SetConnectionSendRate(Connection* p, int rate) { ConnImpl c = Conn(p); if (c != null) c.SendRate = rate; }
    internal static void SetConnectionRecvRate(Connection* p, int rate) { ConnImpl c = Conn(p); if (c != null) c.RecvRate = rate; }
    internal static bool ConnIsEqual(Connection* a, Connection* b) { return a->mId == b->mId; }
    internal static uint GetMsgBufAny(Connection* p, int prio) { ConnImpl c = Conn(p); return c == null ? 0 : c.Aval(prio); }

    internal static void GetConnInfo(Connection* p, ConnectionInfo* info)
    {
        ConnImpl c = Conn(p);
        if (c == null) return;
        StrSet(&info->mPeerIp, c.PeerIp);
        info->mPort = c.Port;
        info->mSendMessageCount = c.SendCount; info->mRecvMessageCount = c.RecvCount;
        info->mSendBytes = c.SendBytes; info->mRecvBytes = c.RecvBytes;
        info->mLastSendTime = c.LastSend; info->mLastRecvTime = c.LastRecv;
    }

    // ---- listener ----
    internal static Listener* CreateListener() { return New<Listener>(); }
    internal static void AssignListener(Listener* dst, Listener* src) { dst->mId = src->mId; }
    internal static void DestroyListener(Listener* p) { p->mId = 0; }
    internal static void CloseListener(Listener* p) { Lstn(p)?.Close(ErrorCode.OK, "listener closed"); }
    internal static uint GetListenerId(Listener* p) { return p->mId; }
    internal static ListenerStatus GetListenerStatus(Listener* p) { LstnImpl l = Lstn(p); return l == null ? ListenerStatus.LS_Invalid : l.Status; }
    internal static bool ListenerIsEqual(Listener* a, Listener* b) { return a->mId == b->mId; }
}

internal sealed unsafe class CtxImpl
{
    internal IntPtr Evh, Logh;
    internal int MaxConn;
    internal bool Inited;
    internal readonly List<uint> Ids = new List<uint>();
    readonly List<object> m_objs = new List<object>();
    readonly BlockingCollection<Action> m_events = new BlockingCollection<Action>();
    Thread m_run;

    internal void Add(uint id, object o) { lock (m_objs) { Ids.Add(id); m_objs.Add(o); } }

    internal int Active()
    {
        int n = 0;
        lock (m_objs)
            foreach (object o in m_objs)
            {
                ConnImpl c = o as ConnImpl;
                if (c != null && c.Status >= ConnectionStatus.CS_Initial && c.Status <= ConnectionStatus.CS_Connected) n++;
            }
        return n;
    }

    internal void Post(Action a) { try { m_events.Add(a); } catch (InvalidOperationException) { } }

    internal bool Start()
    {
        if (!Inited || m_run != null) return false;
        m_run = new Thread(() => Run()) { IsBackground = true, Name = "WanM run" };
        m_run.Start();
        return true;
    }

    internal bool Run()
    {
        foreach (Action a in m_events.GetConsumingEnumerable())
        {
            try { a(); } catch (Exception e) { LogNow(3, "callback failed: " + e.Message); }
        }
        return true;
    }

    // Closes everything (their close callbacks still run), then ends the run loop.
    internal void Stop()
    {
        if (m_events.IsAddingCompleted) return;
        object[] all;
        lock (m_objs) all = m_objs.ToArray();
        foreach (object o in all)
        {
            if (o is ConnImpl) ((ConnImpl)o).Close();
            else ((LstnImpl)o).Close(ErrorCode.OK, "listener closed");
        }
        m_events.CompleteAdding();
    }

    internal void Join()
    {
        Thread t = m_run;
        if (t != null && t != Thread.CurrentThread) t.Join();
    }

    internal void Log(int level, string msg) { Post(() => LogNow(level, msg)); }

    void LogNow(int level, string msg)
    {
        IntPtr h = Logh;
        if (h == IntPtr.Zero) return;
        try { NativeModule.Vt<ILogEvents>(h).Log((void*)h, level, msg); } catch (Exception) { }
    }

    // After destroy the handlers belong to the wrapper again (it frees them): no more calls.
    internal void Detach() { Evh = Logh = IntPtr.Zero; }

    // Runs f on the run thread with the context handler and fresh native refs of a connection
    // and/or listener, freed afterwards.
    internal void Event(uint conn, uint lstn, Action<ICommContextEvents, IntPtr, IntPtr, IntPtr> f)
    {
        Post(() =>
        {
            IntPtr evh = Evh;
            if (evh == IntPtr.Zero) return;
            Connection* c = NativeModule.Ref<Connection>(conn);
            Listener* l = NativeModule.Ref<Listener>(lstn);
            try { f(NativeModule.Vt<ICommContextEvents>(evh), evh, (IntPtr)c, (IntPtr)l); }
            finally { NativeModule.delete(c); NativeModule.delete(l); }
        });
    }
}

internal sealed unsafe class ConnImpl
{
    const int Header = 12; // body length, priority, compress model
    internal readonly uint Id;
    internal readonly CtxImpl Ctx;
    internal IntPtr Ceh, Meh;
    internal volatile ConnectionStatus Status = ConnectionStatus.CS_Initial;
    internal int SendQueueLen, RecvQueueLen, SendRate, RecvRate, TimeOut;
    internal string PeerIp = "";
    internal ushort Port;
    internal long SendCount, RecvCount, SendBytes, RecvBytes, LastSend, LastRecv;
    TcpClient m_tcp;
    Stream m_stream;
    readonly object m_lock = new object();
    readonly Queue<byte[]>[] m_sendQ = new Queue<byte[]>[NativeModule.PriorityLevels];
    readonly int[] m_sendQBytes = new int[NativeModule.PriorityLevels];
    readonly bool[] m_wantWritable = new bool[NativeModule.PriorityLevels];
    readonly Queue<byte[]> m_recvQ = new Queue<byte[]>();
    int m_recvQBytes;
    bool m_closeFired;

    internal ConnImpl(CtxImpl ctx, ConnectionConfig* cfg, IntPtr ceh, IntPtr meh)
    {
        Ctx = ctx; Ceh = ceh; Meh = meh;
        Apply(cfg);
        for (int i = 0; i < m_sendQ.Length; i++) m_sendQ[i] = new Queue<byte[]>();
        Id = NativeModule.NewId(this);
        ctx.Add(Id, this);
    }

    internal void Apply(ConnectionConfig* cfg)
    {
        SendQueueLen = cfg->mSendQueueLen; RecvQueueLen = cfg->mRecvQueueLen;
        SendRate = cfg->mSendRate; RecvRate = cfg->mRecvRate; TimeOut = cfg->mTimeOut;
    }

    internal void DoConnect(bool valid)
    {
        ErrorCode err = ErrorCode.CONFIG_INVALID;
        string info = "connection config invalid";
        if (valid && Ctx.Active() > Ctx.MaxConn) { err = ErrorCode.REACH_CONNECTION_LIMIT; info = "connection limit reached"; }
        else if (valid)
        {
            err = ErrorCode.CONNECTING_FAILED;
            TcpClient t = new TcpClient();
            try
            {
                if (!t.ConnectAsync(PeerIp, Port).Wait(TimeOut > 0 ? TimeOut * 1000 : -1)) throw new TimeoutException("connect timed out");
                if (Attach(t, ConnectionStatus.CS_Connecting))
                {
                    Ctx.Log(1, "connected to " + PeerIp + ":" + Port);
                    Ctx.Event(Id, 0, (h, s, c, l) => h.OnConnectOK((void*)s, (Connection*)c));
                }
                return;
            }
            catch (Exception e) { info = e.GetBaseException().Message; t.Close(); }
        }
        lock (m_lock) { if (Status != ConnectionStatus.CS_Connecting) return; Status = ConnectionStatus.CS_DisConnected; }
        Ctx.Log(3, "connect to " + PeerIp + ":" + Port + " failed: " + info);
        Ctx.Event(Id, 0, (h, s, c, l) => h.OnConnectFail((void*)s, (Connection*)c, err, info));
        ReleaseHandlers();
    }

    // Takes the socket and starts the reader and writer, unless the connection was closed meanwhile.
    internal bool Attach(TcpClient t, ConnectionStatus from)
    {
        lock (m_lock)
        {
            if (Status != from) { t.Close(); return false; }
            m_tcp = t; m_stream = t.GetStream();
            Status = ConnectionStatus.CS_Connected;
        }
        new Thread(ReadLoop) { IsBackground = true }.Start();
        new Thread(WriteLoop) { IsBackground = true }.Start();
        return true;
    }

    internal void Close()
    {
        ConnectionStatus was;
        lock (m_lock)
        {
            was = Status;
            if (was == ConnectionStatus.CS_Closed) return;
            Status = ConnectionStatus.CS_Closed;
            Monitor.PulseAll(m_lock);
            // Under the lock, so this close is told before the writer can close the socket.
            if (was == ConnectionStatus.CS_Connected) FireClose(ErrorCode.OK, "connection closed");
            else if (was != ConnectionStatus.CS_DisConnected) ReleaseHandlers(); // no socket yet
        }
    }

    void Broken(string info)
    {
        lock (m_lock)
        {
            if (Status != ConnectionStatus.CS_Connected) return;
            Status = ConnectionStatus.CS_DisConnected;
            Monitor.PulseAll(m_lock);
        }
        m_tcp.Close();
        FireClose(ErrorCode.CONNECTION_BROKEN, info);
    }

    void FireClose(ErrorCode err, string info)
    {
        lock (m_lock) { if (m_closeFired) return; m_closeFired = true; }
        Ctx.Log(1, "connection " + Id + " closed: " + info);
        Ctx.Event(Id, 0, (h, s, c, l) => h.OnConnectionClose((void*)s, (Connection*)c, err, info));
        ReleaseHandlers();
    }

    void ReleaseHandlers()
    {
        Ctx.Post(() =>
        {
            IntPtr ceh = Ceh, meh = Meh;
            Ceh = Meh = IntPtr.Zero;
            if (ceh != IntPtr.Zero) NativeModule.Vt<IConnectionEvents>(ceh).Release((void*)ceh);
            if (meh != IntPtr.Zero) NativeModule.Vt<IMessageEvents>(meh).Release((void*)meh);
        });
    }

    void ConnEvent(Action<IConnectionEvents, IntPtr, IntPtr> f)
    {
        uint id = Id;
        Ctx.Post(() =>
        {
            IntPtr h = Ceh;
            if (h == IntPtr.Zero) return;
            Connection* c = NativeModule.Ref<Connection>(id); try { f(NativeModule.Vt<IConnectionEvents>(h), h, (IntPtr)c); } finally { NativeModule.delete(c); } });
    }

    internal uint Aval(int prio)
    {
        if (prio < 0 || prio >= m_sendQ.Length) return 0;
        lock (m_lock) return (uint)Math.Max(0, SendQueueLen - m_sendQBytes[prio]);
    }

    internal ErrorCode Send(Message* m, int timeOut)
    {
        MessageProperty prop = m->mProp;
        if (!NativeModule.MessagePropertyIsValid(&prop)) return ErrorCode.DATA_ERROR;
        byte[] body = NativeModule.Message_GetBody(m);
        if (prop.mCompressModel == 1) body = NativeModule.Deflate(body);
        byte[] frame = new byte[Header + body.Length];
        BitConverter.GetBytes(body.Length).CopyTo(frame, 0);
        BitConverter.GetBytes(prop.mPriority).CopyTo(frame, 4);
        BitConverter.GetBytes(prop.mCompressModel).CopyTo(frame, 8);
        body.CopyTo(frame, Header);
        int p = prop.mPriority;
        DateTime end = DateTime.UtcNow.AddMilliseconds(timeOut);
        lock (m_lock)
        {
            if (body.Length > SendQueueLen) return ErrorCode.DATA_LEN_INVALID;
            while (Status == ConnectionStatus.CS_Connected && m_sendQBytes[p] + body.Length > SendQueueLen)
            {
                m_wantWritable[p] = true;
                if (timeOut == 0) return ErrorCode.QUEUE_FULL;
                int left = timeOut < 0 ? -1 : (int)(end - DateTime.UtcNow).TotalMilliseconds;
                if (timeOut > 0 && left <= 0) return ErrorCode.SEND_TIMEOUT;
                Monitor.Wait(m_lock, left);
            }
            if (Status != ConnectionStatus.CS_Connected) return ErrorCode.CONNECTION_NOT_ACTIVE;
            m_sendQ[p].Enqueue(frame);
            m_sendQBytes[p] += body.Length;
            Monitor.PulseAll(m_lock);
        }
        return ErrorCode.OK;
    }

    internal ErrorCode Recv(Message* m, int timeOut, bool peek)
    {
        byte[] frame;
        DateTime end = DateTime.UtcNow.AddMilliseconds(timeOut);
        lock (m_lock)
        {
            while (m_recvQ.Count == 0)
            {
                if (Status != ConnectionStatus.CS_Connected) return ErrorCode.CONNECTION_NOT_ACTIVE;
                if (timeOut == 0) return ErrorCode.QUEUE_EMPTY;
                int left = timeOut < 0 ? -1 : (int)(end - DateTime.UtcNow).TotalMilliseconds;
                if (timeOut > 0 && left <= 0) return ErrorCode.RECV_TIMEOUT;
                Monitor.Wait(m_lock, left);
            }
            frame = peek ? m_recvQ.Peek() : m_recvQ.Dequeue();
            if (!peek) { m_recvQBytes -= frame.Length - Header; Monitor.PulseAll(m_lock); }
        }
        byte[] body = new byte[frame.Length - Header];
        Buffer.BlockCopy(frame, Header, body, 0, body.Length);
        MessageProperty prop;
        prop.mPriority = BitConverter.ToInt32(frame, 4);
        prop.mCompressModel = BitConverter.ToInt32(frame, 8);
        NativeModule.Message_SetBody(m, prop.mCompressModel == 1 ? NativeModule.Inflate(body) : body, prop);
        return ErrorCode.OK;
    }

    // Sends the highest priority first; after Close it drains what is queued, then closes the socket.
    void WriteLoop()
    {
        try
        {
            while (true)
            {
                byte[] frame = null;
                lock (m_lock)
                {
                    int p;
                    while ((p = Pending()) < 0 && Status == ConnectionStatus.CS_Connected) Monitor.Wait(m_lock);
                    if (p < 0) break;
                    frame = m_sendQ[p].Dequeue();
                    m_sendQBytes[p] -= frame.Length - Header;
                    Monitor.PulseAll(m_lock);
                    if (m_wantWritable[p])
                    {
                        m_wantWritable[p] = false;
                        ConnEvent((h, s, c) => h.OnSendQueueWritable((void*)s, (Connection*)c, p));
                    }
                }
                m_stream.Write(frame, 0, frame.Length);
                SendCount++; SendBytes += frame.Length; LastSend = NativeModule.Now();
            }
        }
        catch (Exception e) { Broken(e.Message); }
        if (Status == ConnectionStatus.CS_Closed) m_tcp.Close();
    }

    int Pending()
    {
        for (int p = m_sendQ.Length - 1; p >= 0; p--) if (m_sendQ[p].Count > 0) return p;
        return -1;
    }

    void ReadLoop()
    {
        string info = "peer closed the connection";
        try
        {
            byte[] head = new byte[Header];
            while (ReadFull(head))
            {
                byte[] frame = new byte[Header + BitConverter.ToInt32(head, 0)];
                head.CopyTo(frame, 0);
                if (!ReadFull(frame, Header)) break;
                RecvCount++; RecvBytes += frame.Length; LastRecv = NativeModule.Now();
                lock (m_lock)
                {
                    if (m_recvQBytes >= RecvQueueLen)
                        ConnEvent((h, s, c) => h.OnRecvQueueFull((void*)s, (Connection*)c));
                    while (m_recvQBytes >= RecvQueueLen && Status == ConnectionStatus.CS_Connected) Monitor.Wait(m_lock);
                    m_recvQ.Enqueue(frame);
                    m_recvQBytes += frame.Length - Header;
                    Monitor.PulseAll(m_lock);
                }
                uint id = Id;
                Ctx.Post(() =>
                {
                    IntPtr mh = Meh;
                    if (mh == IntPtr.Zero) return;
                    Connection* c = NativeModule.Ref<Connection>(id); try { NativeModule.Vt<IMessageEvents>(mh).OnMessage((void*)mh, c); } finally { NativeModule.delete(c); } });
            }
        }
        catch (Exception e) { info = e.Message; }
        Broken(info);
    }

    bool ReadFull(byte[] b, int from = 0)
    {
        for (int n; from < b.Length; from += n)
            if ((n = m_stream.Read(b, from, b.Length - from)) <= 0) return false;
        return true;
    }
}

internal sealed unsafe class LstnImpl
{
    internal readonly uint Id;
    readonly CtxImpl m_ctx;
    readonly string m_ifc;
    readonly ushort m_port;
    TcpListener m_lsn;
    internal volatile ListenerStatus Status = ListenerStatus.LS_Initial;

    internal LstnImpl(CtxImpl ctx, string ifc, ushort port)
    {
        m_ctx = ctx; m_ifc = ifc; m_port = port;
        Id = NativeModule.NewId(this);
        ctx.Add(Id, this);
    }

    internal void Open(bool valid)
    {
        if (!valid) { Close(ErrorCode.CONFIG_INVALID, "listener config invalid"); return; }
        try
        {
            m_lsn = new TcpListener(IPAddress.Parse(m_ifc), m_port);
            m_lsn.Start();
        }
        catch (Exception e) { Close(ErrorCode.LISTEN_FAILED, e.Message); return; }
        Status = ListenerStatus.LS_Listening;
        m_ctx.Log(1, "listening on " + m_ifc + ":" + m_port);
        m_ctx.Event(0, Id, (h, s, c, l) => h.OnListenerReady((void*)s, (Listener*)l));
        new Thread(AcceptLoop) { IsBackground = true }.Start();
    }

    internal void Close(ErrorCode err, string info)
    {
        lock (this) { if (Status == ListenerStatus.LS_Closed) return; Status = ListenerStatus.LS_Closed; }
        if (m_lsn != null) m_lsn.Stop();
        m_ctx.Log(err == ErrorCode.OK ? 1 : 3, "listener " + m_ifc + ":" + m_port + ": " + info);
        m_ctx.Event(0, Id, (h, s, c, l) => h.OnListenerClose((void*)s, (Listener*)l, err, info));
    }

    void AcceptLoop()
    {
        while (true)
        {
            TcpClient t;
            try { t = m_lsn.AcceptTcpClient(); }
            catch (Exception e) { Close(ErrorCode.ACCEPT_FAILED, e.Message); return; }
            IPEndPoint ep = (IPEndPoint)t.Client.RemoteEndPoint;
            if (m_ctx.Active() >= m_ctx.MaxConn)
            {
                t.Close();
                m_ctx.Event(0, Id, (h, s, c, l) => h.OnAcceptFailed((void*)s, (Listener*)l, ep.Address.ToString(), m_ifc, m_port, ErrorCode.REACH_CONNECTION_LIMIT, "connection limit reached"));
                continue;
            }
            ConnectionConfig* def = NativeModule.CreateConnCfg();
            ConnImpl conn = new ConnImpl(m_ctx, def, IntPtr.Zero, IntPtr.Zero);
            NativeModule.delete(def);
            conn.PeerIp = ep.Address.ToString(); conn.Port = (ushort)ep.Port;
            m_ctx.Event(conn.Id, Id, (h, s, c, l) => Accepted(conn, t, h, s, c, l));
        }
    }

    // On the run thread: the handler hands back the accepted connection's config and handlers.
    void Accepted(ConnImpl conn, TcpClient t, ICommContextEvents h, IntPtr s, IntPtr c, IntPtr l)
    {
        ConnectionConfig* cfg = NativeModule.CreateConnCfg();
        IntPtr ceh = IntPtr.Zero, meh = IntPtr.Zero;
        try
        {
            h.OnConnectionAccepted((void*)s, (Listener*)l, (Connection*)c, cfg, &ceh, &meh);
            conn.Apply(cfg); conn.Ceh = ceh; conn.Meh = meh;
            if (!NativeModule.ConnCfgIsValid(cfg))
            {
                conn.Close();
                t.Close();
                h.OnAcceptFailed((void*)s, (Listener*)l, conn.PeerIp, m_ifc, m_port, ErrorCode.CONFIG_INVALID, "connection config invalid");
                return;
            }
            conn.Attach(t, ConnectionStatus.CS_Initial);
        }
        finally { NativeModule.delete_ConnectionConfig(cfg); NativeModule.delete(cfg); }
    }
}
