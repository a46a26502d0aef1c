/*
 * Managed wrapper around a native listener config that this object owns. Each constructor
 * allocates the struct with CreateListenerCfg. The internal constructor then fills it from an
 * existing native config through ListenerCfgTransform without keeping the source. Properties read
 * or write the struct in place, with GC.KeepAlive after each access, and SslCfg hands out a view
 * into its embedded SSL section.
 */
using System;
using static NativeModule;

namespace misaren.WanM.DotNetWanM
{
    /// <summary>
    /// CreateListener() 函数参数类
    /// </summary>
    public sealed partial class ListenerConfig : IDisposable
    {
        unsafe internal ListenerConfig(misaren.WanM.ListenerConfig *listenerCfg)
        {
            // Allocation must come before ListenerCfgTransform, which writes into m_listenerCfg.
            m_listenerCfg = CreateListenerCfg();
            ListenerCfgTransform(m_listenerCfg, listenerCfg);
        }

        unsafe public ListenerConfig()
        {
            m_listenerCfg = CreateListenerCfg();
        }

        /// <summary>
        /// Both branches release the contents and the memory, then clear the pointer, so calling
        /// Dispose twice never frees anything twice.
        /// </summary>
        unsafe protected void Dispose(bool realDispose)
        {
            if (realDispose)
            {
                // 释放连接创建信息
                if (m_listenerCfg != null)
                {
                    delete_ListenerConfig(m_listenerCfg);
                    delete(m_listenerCfg);
                }

                m_listenerCfg = null;
            }
            else
            {
                // 释放连接创建信息
                if (m_listenerCfg != null)
                {
                    delete_ListenerConfig(m_listenerCfg);
                    delete(m_listenerCfg);
                }

                m_listenerCfg = null;
            }
        }

        unsafe public string NetworkInterface
        {
            get
            {
                try
                {
                    // Read-only here; the native text is copied into a new managed string.
                    return new string(c_str(&m_listenerCfg->mNetworkInterface));
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public UInt16 ListenPort
        {
            get
            {
                try
                {
                    // UInt16 limits the value to the range 0 to 65535; whether 0 is accepted is
                    // left to ListenerCfgIsValid.
                    return (*m_listenerCfg).mListenPort;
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
                    (*m_listenerCfg).mListenPort = value;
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
                    // A null value throws NullReferenceException at WrappedRef before any native
                    // call.
                    SslCfg_Assign(&(m_listenerCfg->mSslCfg),
                        value.WrappedRef());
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
                    // The returned SslConfig points into m_listenerCfg without a reference back,
                    // so it must not be used after this object is disposed or collected.
                    return new SslConfig(&(m_listenerCfg->mSslCfg));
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
                    return ListenerCfgIsValid(m_listenerCfg);
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe internal misaren.WanM.ListenerConfig* WrappedRef()
        {
            return m_listenerCfg;
        }

        #region IDisposable 成员

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// No initializer; both constructors assign it.
        /// </summary>
        unsafe private misaren.WanM.ListenerConfig *m_listenerCfg;
    }
}
