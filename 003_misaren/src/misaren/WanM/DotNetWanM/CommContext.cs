/*
 * Wraps one native communication context, which CreateCommCtx allocates while the object is
 * constructed and which is passed to NativeModule for start, run, stop, join and destroy. Each of
 * these methods hands the stored pointer to native code and then calls GC.KeepAlive, so the
 * wrapper stays reachable until the call returns. Destroy acts once per object through the
 * m_isDestroyed flag. Dispose deletes the native context and clears the pointer.
 */
using System;
using System.Runtime.InteropServices;
using static NativeModule;

namespace misaren.WanM.DotNetWanM
{
    /// <summary>
    /// 通信上下文
    /// </summary>
    /// <remarks>
    /// 非线程安全。
    /// </remarks>
    public sealed partial class CommContext : IDisposable
    {
        unsafe public CommContext()
        {
        }

        /// <summary>
        /// Both values of realDispose do the same work. Because m_commCtx is set to null after
        /// deletion, a repeated call skips the deletes but still calls UnregisterCbObj.
        /// </summary>
        unsafe protected void Dispose([MarshalAs(UnmanagedType.U1)] 
                                                bool realDispose)
        {
            if (realDispose)
            {
                //释放通信上下文
                if (m_commCtx != null)
                {
                    delete_CommContext(m_commCtx);
                    delete(m_commCtx);
                }

                m_commCtx = null;

                // 弹出此 UnManagedCommCtxEventHClass 对象在注册表中的回调对象
                UnregisterCbObj();
            }
            else
            {
                //释放通信上下文
                if (m_commCtx != null)
                {
                    delete_CommContext(m_commCtx);
                    delete(m_commCtx);
                }

                m_commCtx = null;

                // 弹出此 UnManagedCommCtxEventHClass 对象在注册表中的回调对象
                UnregisterCbObj();
            }
        }

        unsafe public void Destroy()
        {
            // The flag is checked before, and set after, CommContext_destroy and UnregisterCbObj,
            // so only the first call reaches native code.
            if (m_isDestroyed == false )
            {
                CommContext_destroy(m_commCtx);

                // 弹出此 UnManagedCommCtxEventHClass 对象在注册表中的回调对象
                UnregisterCbObj();

                // 这是为了使开发者在 UnManagedCommCtxEventHClass 对象发生
                // 回调后调用该方法时不进行任何操作，否则可能造成挂死
                m_isDestroyed = true;
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 通过 配置是否成功，如果不成功，Run线程不会被启动
        /// 相当于 TcpClient，Run 线程会启动
        /// </summary>
        unsafe public Boolean Start()
        {
            // The finally block runs KeepAlive after the native call has produced its result, so
            // the return value is neither delayed nor lost.
            try
            {
                return CommContext_Start(m_commCtx);
            }
            finally
            {
                System.GC.KeepAlive(this);
            }
        }

        unsafe public Boolean Run()
        {
            try
            {
                return CommContext_Run(m_commCtx);
            }
            finally
            {
                System.GC.KeepAlive(this);
            }
        }

        unsafe public void Stop()
        {
            CommContext_Stop(m_commCtx);
            System.GC.KeepAlive(this);
        }

        // 这个接口能解决资源是否可以释放的问题，但有些时候多线程调度
        // 却看不到效果
        unsafe public void Join()
        {
            CommContext_Join(m_commCtx);
            System.GC.KeepAlive(this);
        }

        unsafe internal misaren.WanM.CommContext* WrappedRef()
        {
            return m_commCtx;
        }


        #region IDisposable 成员

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Allocated in the field initializer, so the native context exists before any constructor
        /// body runs.
        /// </summary>
        unsafe private misaren.WanM.CommContext* m_commCtx = CreateCommCtx();

        unsafe private UnManagedCommCtxEventHClass* m_eventHandler = null;
        unsafe private UnManagedLogHClass* m_logHandler = null;

        private bool m_isInited = false;
        private bool m_isDestroyed = false;
    }
}
