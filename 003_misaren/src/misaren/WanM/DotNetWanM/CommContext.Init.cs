/*
 * Wraps the native communication context. Init registers the event and log handler objects with
 * UnManagedCallbacks and passes them to the native init. CreateConnection and CreateListener ask
 * the native side for a handle, build the managed wrapper from it, and then destroy and free the
 * native handle in a finally block. Every method ends with GC.KeepAlive, so the managed objects
 * stay reachable until the native calls have returned.
 */
using System;
using static NativeModule;

namespace misaren.WanM.DotNetWanM
{
    public sealed partial class CommContext
    {
        /// <summary>
        /// 初始化通信上下文：登记配置中的事件与日志处理对象。配置无效时返回 false，Start 也不会启动。
        /// </summary>
        unsafe public Boolean Init(CommContextConfig config)
        {
            try
            {
                // Once an init has succeeded, later calls return false and change nothing.
                if (m_isInited) return false;
                // Releases handlers left registered by an earlier failed Init, so that a retry
                // does not leave the old registrations in place.
                UnregisterCbObj();
                m_eventHandler = UnManagedCallbacks.Register<UnManagedCommCtxEventHClass>(config.EventHandler);
                m_logHandler = UnManagedCallbacks.Register<UnManagedLogHClass>(config.LogHandler);
                // m_isInited holds the native result, so after a failure Init can be called again.
                m_isInited = CommContext_Init(m_commCtx, config.WrappedRef(), m_eventHandler, m_logHandler);
                return m_isInited;
            }
            finally
            {
                // Keeps this and config from being collected while native code may still use their
                // wrapped references.
                System.GC.KeepAlive(this);
                System.GC.KeepAlive(config);
            }
        }

        /// <summary>
        /// 连接到 ip:port；结果由 OnConnectOK 或 OnConnectFail 通知。
        /// </summary>
        unsafe public Connection CreateConnection(ConnectionConfig config, String ip, UInt16 port)
        {
            // Both handler objects are registered before the native connect call, so they are in
            // place when the connect result is reported.
            misaren.WanM.Connection* p = CommContext_Connect(m_commCtx, config.WrappedRef(), ip, port,
                UnManagedCallbacks.Register<UnManagedConnEventHClass>(config.EventHandler),
                UnManagedCallbacks.Register<UnManagedMsgEventHClass>(config.MsgHandler));
            try
            {
                return new Connection(p);
            }
            finally
            {
                DestroyConnection(p);
                delete(p);
                System.GC.KeepAlive(this);
                System.GC.KeepAlive(config);
            }
        }

        /// <summary>
        /// 在配置的接口与端口上监听；结果由 OnListenerReady 或 OnListenerClose 通知。
        /// </summary>
        unsafe public Listener CreateListener(ListenerConfig config)
        {
            // Unlike CreateConnection, no handlers are registered here; the native listen takes
            // only the context and the wrapped config.
            misaren.WanM.Listener* p = CommContext_Listen(m_commCtx, config.WrappedRef());
            try
            {
                return new Listener(p);
            }
            finally
            {
                DestroyListener(p);
                delete(p);
                System.GC.KeepAlive(this);
                System.GC.KeepAlive(config);
            }
        }

        /// <summary>
        /// Each Unregister is given the handler fields as they are, which may still be null when no
        /// Init has run yet.
        /// </summary>
        unsafe private void UnregisterCbObj()
        {
            UnManagedCallbacks.Unregister(m_eventHandler);
            UnManagedCallbacks.Unregister(m_logHandler);
            m_eventHandler = null;
            m_logHandler = null;
        }
    }
}
