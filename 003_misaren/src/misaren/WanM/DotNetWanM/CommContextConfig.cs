/*
 * Holds two pieces of the managed wiring. CallbackObjRegistry is a process-wide singleton that
 * maps a native callback object's address to the managed object receiving its callbacks; it is
 * backed by a synchronized Hashtable, so single operations can run from several threads.
 * CommContextConfig owns a native context config created when the object is built. It exposes
 * MaxConnNum directly on that memory, keeps the event and log handlers as plain managed
 * references, and hands the raw pointer to other wrappers through WrappedRef.
 */
using System;
using System.Collections;
using misaren.WanM;
using misaren.ssl.DotNetSsl;
using static NativeModule;

namespace misaren.WanM.DotNetWanM
{
    /// <summary>
    /// CallbackObjRegistry 类代表回调对象注册表，这个类实际表示
    /// 各个实际被回调对象（在CommContextConfig，ConnectionConfig
    /// 中的成员对象，开发者可能自定义的对象）与系统的关系，管理
    /// 回调对象的生存期。
    /// </summary>
    /// <remarks>
    /// 所有回调对象都应该注册到这个表里，只有当对象发生raise事件时
    /// 才从表中移出
    /// </remarks>
    /// <remarks>线程安全</remarks>
    sealed internal class CallbackObjRegistry
    {

        /// <summary>
        /// 向回调对象注册表中增加条目
        /// </summary>
        /// <remarks>
        /// 线程安全
        /// </remarks>
        /// <param name="unManagedCbObjPtr">
        /// 非托管回调对象的指针
        /// </param>
        /// <param name="cbObj">托管回调对象</param>
        public void AddCallbackObj(IntPtr unManagedCbObjPtr,
                                            object cbObj)
        {
            // Hashtable.Add throws ArgumentException if the pointer is already a key, so a native
            // object must be removed before it can be registered again.
            m_hash.Add(unManagedCbObjPtr, cbObj);
        }

        /// <summary>
        /// 从回调对象注册表中移除条目
        /// </summary>
        /// <remarks>
        /// 线程安全
        /// </remarks>
        /// <param name="unManagedCbObjPtr">
        /// 非托管回调对象的指针
        /// </param>
        public object RemoveCallbackObj(IntPtr unManagedCbObjPtr)
        {
            // The indexer returns null for an unknown key, so removing an absent pointer changes
            // nothing and returns null.
            object cbObj = m_hash[unManagedCbObjPtr];
            if (cbObj != null)
            {
                m_hash.Remove(unManagedCbObjPtr);
            }
            return cbObj;
        }

        /// <summary>
        /// 从回调对象注册表查询回调对象
        /// </summary>
        /// <remarks>
        /// 线程安全
        /// </remarks>
        /// <param name="unManagedCbObjPtr">
        /// 非托管回调对象的指针
        /// </param>
        public object GetCallbackObj(IntPtr unManagedCbObjPtr)
        {
            return m_hash[unManagedCbObjPtr];
        }

        /// <summary>
        /// 获得回调对象注册表的唯一实例
        /// </summary>
        /// <remarks>
        /// 线程安全
        /// </remarks>
        public static CallbackObjRegistry Instance
        {
            get
            {
                return m_instance;
            }
        }

        private Hashtable m_hash =            
            System.Collections.Hashtable.Synchronized(new Hashtable());

        private CallbackObjRegistry()
        {
        }

        /// <summary>
        /// Built by the static initializer; because the constructor is private, Instance always
        /// returns this one object.
        /// </summary>
        private static CallbackObjRegistry m_instance = new CallbackObjRegistry();
    }

    /// <summary>
    /// 通信上下文创建信息类,用于定制通信上下文运行时相关信息
    /// </summary> 
    public sealed partial class CommContextConfig : IDisposable
    {
        unsafe public CommContextConfig()
        {
        }

        /// <summary>
        /// Both values of realDispose delete mCommCtxCfg and clear the pointer; the object must not
        /// be used afterwards.
        /// </summary>
        unsafe protected void Dispose(bool realDispose)
        {
            if (realDispose)
            {
                // 释放通信上下文创建信息
                delete(mCommCtxCfg);
                mCommCtxCfg = null;
            }
            else
            {
                delete(mCommCtxCfg);
                mCommCtxCfg = null;
            }
        }

        unsafe public Int32 MaxConnNum
        {
            get
            {
                try
                {
                    // Reads the field straight from native memory; the setter likewise writes
                    // without range checks, leaving validation to IsValid.
                    return (*mCommCtxCfg).mMaxConnNum;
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
                    (*mCommCtxCfg).mMaxConnNum = value;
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
                    // CommCtxCfgIsValid judges the whole native config, so call it after all
                    // fields are set.
                    return CommCtxCfgIsValid(mCommCtxCfg);
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Setting a handler only stores the managed reference; the native config in mCommCtxCfg is
        /// not touched.
        /// </summary>
        public ICommContextEventHandler EventHandler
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

        public ILogHandler LogHandler
        {
            get
            {
                return m_logHandlerM;
            }
            set
            {
                m_logHandlerM = value;
            }
        }

        /// <summary>
        /// Returns the owned pointer without giving up ownership; Dispose still deletes it.
        /// </summary>
        unsafe internal misaren.WanM.CommContextConfig* WrappedRef()
        {
            return mCommCtxCfg;
        }

        #region IDisposable 成员

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

        unsafe private misaren.WanM.CommContextConfig* mCommCtxCfg = CreateCommCtxCfg();

        private ICommContextEventHandler m_eventHandlerM = null;
        private ILogHandler m_logHandlerM = null;
    }

}
