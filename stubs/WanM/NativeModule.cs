// Stand-in for the native WanM library's exported functions (what the C++/CLI wrapper called
// directly), the CRT pieces it used (delete, _localtime64/tm, std::string's c_str) and
// OpenSSL's EVP_PKEY_free. Structs live in unmanaged memory (Marshal.AllocHGlobal).
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using misaren.WanM;
using misaren.util;
using NativeStd;

internal static unsafe partial class NativeModule
{
    // ---- memory, strings, time ----
    internal static T* New<T>() where T : unmanaged
    {
        T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
        *p = default(T);
        return p;
    }

    internal static void delete(void* p)
    {
        if (p != null) Marshal.FreeHGlobal((IntPtr)p);
    }

    static readonly char* s_empty = New<char>();

    // A NativeString holds a pointer to a NUL-terminated UTF-16 buffer in its first word.
    internal static void StrSet(NativeString* s, string v)
    {
        StringRelease(s);
        *(IntPtr*)s = Marshal.StringToHGlobalUni(v);
    }

    internal static char* c_str(NativeString* s)
    {
        char* p = *(char**)s;
        return p == null ? s_empty : p;
    }

    internal static void StringCopyAssign(NativeString* target, NativeString* source)
    {
        if (target != source) StrSet(target, new string(c_str(source)));
    }

    internal static void StringRelease(NativeString* target)
    {
        Marshal.FreeHGlobal(*(IntPtr*)target);
        *(IntPtr*)target = IntPtr.Zero;
    }

    internal struct tm { public int tm_sec, tm_min, tm_hour, tm_mday, tm_mon, tm_year, tm_wday, tm_yday, tm_isdst; }

    [ThreadStatic] static IntPtr s_tm;

    internal static tm* _localtime64(long* t)
    {
        // Only negative times give null here; the CRT's _localtime64 also returns null for times
        // after the end of the year 3000, while this stub converts them, and
        // DateTimeOffset.FromUnixTimeSeconds throws ArgumentOutOfRangeException once its range is
        // passed.
        if (*t < 0) return null;
        if (s_tm == IntPtr.Zero) s_tm = (IntPtr)New<tm>();
        DateTime d = DateTimeOffset.FromUnixTimeSeconds(*t).LocalDateTime;
        tm* r = (tm*)s_tm;
        r->tm_year = d.Year - 1900; r->tm_mon = d.Month - 1; r->tm_mday = d.Day;
        r->tm_hour = d.Hour; r->tm_min = d.Minute; r->tm_sec = d.Second;
        // tm_isdst is never written, so it stays 0 from New, whereas the CRT's _localtime64 sets
        // it to show whether daylight saving time is in effect.
        r->tm_wday = (int)d.DayOfWeek; r->tm_yday = d.DayOfYear - 1;
        return r;
    }

    internal static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

    /// <summary>
    /// The block is freed at once with no reference count, unlike OpenSSL's EVP_PKEY_free, which
    /// only releases the key when its reference count drops to zero.
    /// </summary>
    internal static void EVP_PKEY_free(void* key) { Marshal.FreeHGlobal((IntPtr)key); }

    // ---- SSL settings (stored and checked only) ----
    internal static void CertAssign(CertHandle* dst, CertHandle* src) { *dst = *src; }
    internal static void PKeyAssign(PKeyHandle* dst, PKeyHandle* src) { *dst = *src; }

    internal static void SslCfg_Assign(SslConfig* dst, SslConfig* src)
    {
        if (dst == src) return;
        SslConfig keep = *dst;
        *dst = *src;
        dst->mCaCert = keep.mCaCert; dst->mLocalCertRef = keep.mLocalCertRef;
        dst->mPrivateKeyFile = keep.mPrivateKeyFile; dst->mPrivateKeyPassword = keep.mPrivateKeyPassword;
        StringCopyAssign(&dst->mCaCert, &src->mCaCert);
        StringCopyAssign(&dst->mLocalCertRef, &src->mLocalCertRef);
        StringCopyAssign(&dst->mPrivateKeyFile, &src->mPrivateKeyFile);
        StringCopyAssign(&dst->mPrivateKeyPassword, &src->mPrivateKeyPassword);
    }

    static void SslCfg_Release(SslConfig* s)
    {
        StringRelease(&s->mCaCert); StringRelease(&s->mLocalCertRef);
        StringRelease(&s->mPrivateKeyFile); StringRelease(&s->mPrivateKeyPassword);
    }

    // Certification modes: 0 none, 1 server, 2 client, 3 both.
    internal static bool SslCfgIsValid(SslConfig* s)
    {
        return !s->mUseSsl || (s->mCertificationMode >= 0 && s->mCertificationMode <= 3 && s->mHandShakeTimeout > 0);
    }

    // ---- configs ----
    internal static CommContextConfig* CreateCommCtxCfg()
    {
        CommContextConfig* p = New<CommContextConfig>();
        p->mMaxConnNum = 1024;
        return p;
    }

    internal static bool CommCtxCfgIsValid(CommContextConfig* p) { return p->mMaxConnNum > 0; }

    internal static ConnectionConfig* CreateConnCfg()
    {
        ConnectionConfig* p = New<ConnectionConfig>();
        p->mFragmentSize = 4096; p->mTimeOut = 30; p->mTimeHeartbeat = 30;
        p->mSendQueueLen = p->mRecvQueueLen = 4 << 20;
        p->mSslCfg.mHandShakeTimeout = 30;
        return p;
    }

    internal static void mem_assign(ConnectionConfig* dst, ConnectionConfig* src)
    {
        SslConfig ssl = dst->mSslCfg;
        *dst = *src;
        dst->mSslCfg = ssl;
        SslCfg_Assign(&dst->mSslCfg, &src->mSslCfg);
    }

    internal static void delete_ConnectionConfig(ConnectionConfig* p) { SslCfg_Release(&p->mSslCfg); }

    // TransMode is a CallMode (0 async, 1 sync); queue lengths are bytes; rates 0 mean unlimited.
    internal static bool ConnCfgIsValid(ConnectionConfig* p)
    {
        return (p->mTransMode == 0 || p->mTransMode == 1) && p->mSendRateMode >= 0 && p->mRecvRateMode >= 0
            && p->mSendRate >= 0 && p->mRecvRate >= 0 && p->mFragmentSize > 0 && p->mTimeOut >= 0
            && (p->mNeedHeartbeat == 0 || (p->mNeedHeartbeat == 1 && p->mTimeHeartbeat > 0))
            && p->mSendQueueLen > 0 && p->mRecvQueueLen > 0 && SslCfgIsValid(&p->mSslCfg);
    }

    internal static ListenerConfig* CreateListenerCfg()
    {
        ListenerConfig* p = New<ListenerConfig>();
        StrSet(&p->mNetworkInterface, "127.0.0.1");
        p->mSslCfg.mHandShakeTimeout = 30;
        return p;
    }

    internal static void ListenerCfgTransform(ListenerConfig* dst, ListenerConfig* src)
    {
        StringCopyAssign(&dst->mNetworkInterface, &src->mNetworkInterface);
        dst->mListenPort = src->mListenPort;
        SslCfg_Assign(&dst->mSslCfg, &src->mSslCfg);
    }

    internal static void delete_ListenerConfig(ListenerConfig* p)
    {
        StringRelease(&p->mNetworkInterface);
        SslCfg_Release(&p->mSslCfg);
    }

    internal static bool ListenerCfgIsValid(ListenerConfig* p) { return p->mListenPort != 0 && SslCfgIsValid(&p->mSslCfg); }

    internal static ConnectionInfo* CreateConnInfo() { return New<ConnectionInfo>(); }

    internal static void ConnectionInfoTransform(ConnectionInfo* dst, ConnectionInfo* src)
    {
        NativeString s = dst->mPeerIp;
        *dst = *src;
        dst->mPeerIp = s;
        NativeString.CopyAssign(&dst->mPeerIp, &src->mPeerIp);
    }

    internal static void delete_ConnectionInfo(ConnectionInfo* p) { NativeString.Release(&p->mPeerIp); }

    // ---- messages: a body buffer with a read/write position ----
    internal const int PriorityLevels = 3;

    internal static MessageProperty* CreateMsgProperty() { return New<MessageProperty>(); }

    internal static bool MessagePropertyIsValid(MessageProperty* p)
    {
        return p->mPriority >= 0 && p->mPriority < PriorityLevels && (p->mCompressModel == 0 || p->mCompressModel == 1);
    }

    internal static Message* CreateMessage() { return New<Message>(); }

    internal static void delete_Message(Message* m)
    {
        delete(m->mBuf);
        m->mBuf = null; m->mLen = m->mCap = m->mPos = 0;
    }

    internal static void MessageTransform(Message* dst, Message* src)
    {
        Message_SetBody(dst, Message_GetBody(src), src->mProp);
        dst->mPos = src->mPos;
    }

    internal static void Message_Assign_msgProperty(Message* m, MessageProperty p) { m->mProp = p; }
    internal static uint Message_GetBodyLenth(Message* m) { return m->mLen; }
    internal static uint Message_GetPosition(Message* m) { return m->mPos; }

    internal static ErrorCode Message_SetPosition(Message* m, uint pos)
    {
        if (pos > m->mLen) return ErrorCode.MESSAGE_POS_INVALID;
        m->mPos = pos;
        return ErrorCode.OK;
    }

    static void Put(Message* m, uint at, void* src, int n)
    {
        uint end = at + (uint)n;
        if (end > m->mCap)
        {
            uint cap = Math.Max(end, m->mCap * 2 + 64);
            byte* b = (byte*)Marshal.AllocHGlobal((int)cap);
            if (m->mBuf != null) Buffer.MemoryCopy(m->mBuf, b, cap, m->mLen);
            delete(m->mBuf);
            m->mBuf = b; m->mCap = cap;
        }
        for (uint i = m->mLen; i < at; i++) m->mBuf[i] = 0;
        Buffer.MemoryCopy(src, m->mBuf + at, n, n);
        if (end > m->mLen) m->mLen = end;
    }

    internal static void Message_AppendInt<T>(Message* m, T v) where T : unmanaged { Put(m, m->mLen, &v, sizeof(T)); }

    internal static void Message_WriteInt<T>(Message* m, T v) where T : unmanaged
    {
        Put(m, m->mPos, &v, sizeof(T));
        m->mPos += (uint)sizeof(T);
    }

    internal static ErrorCode Message_ReadInt<T>(Message* m, out T v) where T : unmanaged
    {
        T t = default(T);
        v = t;
        if ((ulong)m->mPos + (ulong)sizeof(T) > m->mLen) return ErrorCode.MESSAGE_POS_INVALID;
        Buffer.MemoryCopy(m->mBuf + m->mPos, &t, sizeof(T), sizeof(T));
        m->mPos += (uint)sizeof(T);
        v = t;
        return ErrorCode.OK;
    }

    internal static void Message_AppendBytes(Message* m, byte[] data)
    {
        fixed (byte* p = data) Put(m, m->mLen, p, data.Length);
    }

    internal static ErrorCode Message_ReadBytes(Message* m, int n, out byte[] data)
    {
        data = null;
        if (n < 0 || (ulong)m->mPos + (ulong)n > m->mLen) return ErrorCode.MESSAGE_POS_INVALID;
        data = new byte[n];
        Marshal.Copy((IntPtr)(m->mBuf + m->mPos), data, 0, n);
        m->mPos += (uint)n;
        return ErrorCode.OK;
    }

    internal static byte[] Message_GetBody(Message* m)
    {
        byte[] b = new byte[m->mLen];
        if (m->mLen > 0) Marshal.Copy((IntPtr)m->mBuf, b, 0, b.Length);
        return b;
    }

    internal static void Message_SetBody(Message* m, byte[] body, MessageProperty prop)
    {
        m->mLen = 0; m->mPos = 0; m->mProp = prop;
        if (body.Length > 0) Message_AppendBytes(m, body);
    }

    // COMPRESS_ZLIB: the body travels deflated.
    internal static byte[] Deflate(byte[] b)
    {
        MemoryStream ms = new MemoryStream();
        using (DeflateStream z = new DeflateStream(ms, CompressionMode.Compress)) z.Write(b, 0, b.Length);
        return ms.ToArray();
    }

    internal static byte[] Inflate(byte[] b)
    {
        MemoryStream ms = new MemoryStream();
        using (DeflateStream z = new DeflateStream(new MemoryStream(b), CompressionMode.Decompress)) z.CopyTo(ms);
        return ms.ToArray();
    }
}
