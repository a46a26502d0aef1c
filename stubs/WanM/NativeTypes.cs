// Stand-in for the native WanM library's headers: the structs of namespaces misaren.WanM and
// misaren.util that the managed wrapper reaches through pointers, its enums, and its handler
// base classes (here: interfaces the native side calls through a vtable handle).
using System;
using NativeStd;

namespace misaren.WanM
{
    internal enum ErrorCode
    {
        OK = 0, REACH_CONNECTION_LIMIT = 1, CONNECTING_FAILED = 2, LISTEN_FAILED = 4, ACCEPT_FAILED = 5,
        CONNECTION_NOT_ACTIVE = 6, CONNECTION_BROKEN = 7, SEND_TIMEOUT = 10, RECV_TIMEOUT = 11,
        QUEUE_EMPTY = 12, QUEUE_FULL = 13, DATA_ERROR = 14, CONFIG_INVALID = 15, DATA_LEN_INVALID = 16,
        MESSAGE_POS_INVALID = 19,
    }

    internal enum ConnectionStatus { CS_Invalid, CS_New, CS_Initial, CS_Connecting, CS_Connected, CS_DisConnected, CS_Closed }

    internal enum ListenerStatus { LS_Invalid, LS_New, LS_Initial, LS_Listening, LS_Closed }

    internal struct CommContext { public IntPtr mImpl; }
    internal struct Connection { public uint mId; }
    internal struct Listener { public uint mId; }

    internal struct CommContextConfig { public int mMaxConnNum; }

    internal struct SslConfig
    {
        public bool mUseSsl;
        public int mCertificationMode;
        public NativeString mCaCert, mLocalCertRef, mPrivateKeyFile, mPrivateKeyPassword;
        public bool mVerifyPeer;
        public misaren.util.CertHandle mX509cert;
        public misaren.util.PKeyHandle mPrivateKey;
        public int mHandShakeTimeout;
    }

    internal struct ConnectionConfig
    {
        public int mTransMode, mSendRateMode, mSendRate, mRecvRateMode, mRecvRate, mFragmentSize, mTimeOut,
            mNeedHeartbeat, mTimeHeartbeat, mSendQueueLen, mRecvQueueLen;
        public SslConfig mSslCfg;
    }

    internal struct ListenerConfig
    {
        public NativeString mNetworkInterface;
        public ushort mListenPort;
        public SslConfig mSslCfg;
    }

    internal struct ConnectionInfo
    {
        public NativeString mPeerIp;
        public ushort mPort;
        public misaren.util.CertHandle mPeerCertification;
        public long mSendMessageCount, mRecvMessageCount, mSendBytes, mRecvBytes, mLastSendTime, mLastRecvTime;
    }

    internal struct MessageProperty { public int mPriority; public int mCompressModel; }

    internal unsafe struct Message
    {
        public byte* mBuf;
        public uint mLen, mCap, mPos;
        public MessageProperty mProp;
    }

    // Handler objects are memory whose first word is a GCHandle to one of these "vtables"; the
    // native side passes the handler's own pointer back as self.
    internal unsafe interface ICommContextEvents
    {
        void OnConnectOK(void* self, Connection* c);
        void OnConnectionClose(void* self, Connection* c, ErrorCode err, string info);
        void OnConnectFail(void* self, Connection* c, ErrorCode err, string info);
        void OnListenerReady(void* self, Listener* l);
        void OnListenerClose(void* self, Listener* l, ErrorCode err, string info);
        /// <summary>Fills cfg and the connection's own handlers (ceh, meh) for the accepted connection.</summary>
        void OnConnectionAccepted(void* self, Listener* l, Connection* c, ConnectionConfig* cfg, IntPtr* ceh, IntPtr* meh);
        void OnAcceptFailed(void* self, Listener* l, string peerIp, string ifIp, ushort port, ErrorCode err, string info);
    }

    internal unsafe interface ILogEvents { void Log(void* self, int level, string msg); }

    internal unsafe interface IConnectionEvents
    {
        void OnSendQueueWritable(void* self, Connection* c, int prio);
        void OnRecvQueueFull(void* self, Connection* c);
        /// <summary>The native side is done with a connection's handler (its delete).</summary>
        void Release(void* self);
    }

    internal unsafe interface IMessageEvents
    {
        void OnMessage(void* self, Connection* c);
        void Release(void* self);
    }
}

namespace misaren.util
{
    internal unsafe struct CertHandle { public void* mX509; }
    internal unsafe struct PKeyHandle { public void* mPKey; }
    internal unsafe struct EKeyHandle { public void* m_ek; }
}
