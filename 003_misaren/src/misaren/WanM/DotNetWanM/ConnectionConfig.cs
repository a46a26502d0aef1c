/*
 * Managed view of a native connection config that this object owns. The field initializer
 * allocates a fresh native struct. The internal constructor then overwrites it with a copy of an
 * existing native config, while the public constructor leaves it as created. Every numeric
 * property reads or writes one field of that struct in place and calls GC.KeepAlive afterwards, so
 * the wrapper cannot be collected while its memory is being accessed. No setter checks its value;
 * IsValid asks native code to judge the whole struct. SslCfg returns a view into the embedded SSL
 * section, and the two handler properties live only on the managed side.
 */
using System;
using static NativeModule;

namespace misaren.WanM.DotNetWanM
{
    /// <summary>
    /// 连接创建信息类(托管版本)
    /// </summary>
    /// <remarks>
    /// 支持的字段：
    /// <list type="number">
    /// <item>
    /// <description>是否是短连接</description>
    /// </item>
    /// <item>
    /// <description>发送速度描述,整数,每秒多少字节</description>
    /// </item>
    /// <item>
    /// <description>接收速度描述,整数,每秒多少字节</description>
    /// </item>
    /// <item>
    /// <description>最大分片包长,整数,字节数</description>
    /// </item>
    /// <item>
    /// <description>超时时间,整数,秒数</description>
    /// </item>
    /// <item>
    /// <description>是否需要心跳,整数,有:1,无:0</description>
    /// </item>
    /// <item>
    /// <description>心跳错过时间,整数,秒数</description>
    /// </item>
    /// <item>
    /// <description>SSL 是否启用</description>
    /// </item>
    /// <item>
    /// <description>SSL 证书验证类型,可选下列常量:
    /// <list type="number">
    /// <item>
    /// <description>不采用证书认证</description>
    /// </item>
    /// <item>
    /// <description>认证服务器，需要有ROOT证书</description>
    /// </item>
    /// <item>
    /// <description>认证客户端，需要有ROOT证书</description>
    /// </item>
    /// <item>
    /// <description>服务器客户端互相认证，需要有ROOT证书</description>
    /// </item>
    /// </list>
    /// </description>
    /// </item>
    /// <item>
    /// <description>SSL 认证的 CA 证书</description>
    /// </item>
    /// <item>
    /// <description>SSL 认证服务端的 X.509 证书</description>
    /// </item>
    /// <item>
    /// <description>SSL 认证服务端证书的文件名</description>
    /// </item>
    /// <item>
    /// <description>SSL 认证使用的私钥</description>
    /// </item>
    /// <item>
    /// <description>SSL 认证使用私钥的文件名</description>
    /// </item>
    /// <item>
    /// <description>SSL 认证使用的私钥先的密码</description>
    /// </item>
    /// <item>
    /// <description>是否验证对端的证书</description>
    /// </item>
    /// </list>
    /// </remarks>
    /// <remarks>非线程安全</remarks>
    public sealed partial class ConnectionConfig : IDisposable
    {
        /// <summary>
        /// By the time this body runs, the field initializer has allocated m_connCfg, so mem_assign
        /// copies connCfg into memory this wrapper owns; connCfg itself is not stored, and
        /// disposing this object never frees it.
        /// </summary>
        unsafe internal ConnectionConfig(misaren.WanM.ConnectionConfig* connCfg)
        {
            // 复制创建信息的内容
            mem_assign(m_connCfg, connCfg);
        }

        /// <summary>
        /// Leaves the freshly allocated native struct exactly as CreateConnCfg produced it; any
        /// default values come from native code.
        /// </summary>
        unsafe public ConnectionConfig()
        {
        }

        /// <summary>
        /// Both values of realDispose run the same steps. The native contents are released with
        /// delete_ConnectionConfig, then the struct memory is freed with delete, and finally the
        /// pointer is cleared so a second call skips both.
        /// </summary>
        unsafe protected void Dispose(bool realDispose)
        {
            if (realDispose)
            {
                // 释放连接创建信息
                if (m_connCfg != null)
                {
                    delete_ConnectionConfig(m_connCfg);
                    delete(m_connCfg);
                }

                m_connCfg = null;
            }
            else
            {
                // 释放连接创建信息
                if (m_connCfg != null)
                {
                    delete_ConnectionConfig(m_connCfg);
                    delete(m_connCfg);
                }

                m_connCfg = null;
            }
        }

        /// <summary>
        /// Values go straight into the native field as given; no mode numbers are checked on this
        /// side.
        /// </summary>
        unsafe public Int32 TransMode
        {
            get
            {
                try
                {
                    // Dereferences m_connCfg directly; after Dispose the pointer is null, so no
                    // property may be used on a disposed object.
                    return (*m_connCfg).mTransMode;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    (*m_connCfg).mTransMode = value;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Stored separately from SendRate; this wrapper does not relate the two, so any pairing
        /// reaches native code unchanged.
        /// </summary>
        unsafe public Int32 SendRateMode
        {
            get
            {
                try
                {
                    return (*m_connCfg).mSendRateMode;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    (*m_connCfg).mSendRateMode = value;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public Int32 SendRate
        {
            get
            {
                try
                {
                    return (*m_connCfg).mSendRate;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    (*m_connCfg).mSendRate = value;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Receive-side counterpart of SendRateMode, paired with RecvRate in the same independent
        /// way.
        /// </summary>
        unsafe public Int32 RecvRateMode
        {
            get
            {
                try
                {
                    return (*m_connCfg).mRecvRateMode;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    (*m_connCfg).mRecvRateMode = value;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public Int32 RecvRate
        {
            get
            {
                try
                {
                    return (*m_connCfg).mRecvRate;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    (*m_connCfg).mRecvRate = value;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Zero or negative values are stored as written; ConnCfgIsValid or later native code
        /// decides whether they are acceptable.
        /// </summary>
        unsafe public Int32 FragmentSize
        {
            get
            {
                try
                {
                    return (*m_connCfg).mFragmentSize;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    (*m_connCfg).mFragmentSize = value;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Written to mTimeOut unchanged; a negative value is not rejected here.
        /// </summary>
        unsafe public Int32 TimeOut
        {
            get
            {
                try
                {
                    return (*m_connCfg).mTimeOut;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    (*m_connCfg).mTimeOut = value;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Typed as Int32 rather than Boolean, so values other than 0 and 1 can be written and are
        /// not filtered.
        /// </summary>
        unsafe public Int32 NeedHeartBeat
        {
            get
            {
                try
                {
                    return (*m_connCfg).mNeedHeartbeat;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    (*m_connCfg).mNeedHeartbeat = value;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Backed by mTimeHeartbeat and independent of NeedHeartBeat; setting one does not change
        /// the other.
        /// </summary>
        unsafe public Int32 TimeHeartBeat
        {
            get
            {
                try
                {
                    return (*m_connCfg).mTimeHeartbeat;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    (*m_connCfg).mTimeHeartbeat = value;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public SslConfig SslCfg
        {
            set
            {
                try
                {
                    // SslCfg_Assign takes the embedded mSslCfg as target and the given wrapper's
                    // pointer as source; a null value throws NullReferenceException at the
                    // WrappedRef call.
                    SslCfg_Assign(&(m_connCfg->mSslCfg), value.WrappedRef());
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            get
            {
                try
                {
                    // The returned SslConfig points into m_connCfg and holds no reference to this
                    // object, so it is usable only while this ConnectionConfig is alive and
                    // undisposed.
                    return new SslConfig(&(m_connCfg->mSslCfg));
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Written to mSendQueueLen without bounds checks; zero or negative values pass through.
        /// </summary>
        unsafe public Int32 SendQueueLen
        {
            get
            {
                try
                {
                    return (*m_connCfg).mSendQueueLen;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    (*m_connCfg).mSendQueueLen = value;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Same handling as SendQueueLen, applied to mRecvQueueLen.
        /// </summary>
        unsafe public Int32 RecvQueueLen
        {
            get
            {
                try
                {
                    return (*m_connCfg).mRecvQueueLen;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
            set
            {
                try
                {
                    (*m_connCfg).mRecvQueueLen = value;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public Boolean IsValid
        {
            get
            {
                try
                {
                    // Native check over the whole struct; this is the only validation this class
                    // offers for the values its setters store.
                    return ConnCfgIsValid(m_connCfg);
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Kept only as a managed reference; assigning it does not change the native struct.
        /// </summary>
        public IConnectionEventHandler EventHandler
        {
            get
            {
                return m_eventHandlerM;
            }
            set
            {
                m_eventHandlerM = value;
            }
        }

        /// <summary>
        /// Like EventHandler, stored in a managed field only.
        /// </summary>
        public IMessageEventHandler MsgHandler
        {
            get
            {
                return m_msgHandlerM;
            }
            set
            {
                m_msgHandlerM = value;
            }
        }

        /// <summary>
        /// Exposes the owned pointer; callers must not delete it, because Dispose does.
        /// </summary>
        unsafe internal misaren.WanM.ConnectionConfig* WrappedRef()
        {
            return m_connCfg;
        }

        #region IDisposable 成员

        /// <summary>
        /// Dispose(true) frees the native struct; SuppressFinalize then tells the runtime not to
        /// run a finalizer for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Allocated by CreateConnCfg before either constructor body runs.
        /// </summary>
        unsafe private misaren.WanM.ConnectionConfig* m_connCfg = CreateConnCfg();

        private IConnectionEventHandler m_eventHandlerM = null;
        private IMessageEventHandler m_msgHandlerM = null;
    }
}
