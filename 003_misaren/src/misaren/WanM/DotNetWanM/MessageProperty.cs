/*
 * Owns a small native message-property struct allocated in the field initializer, exposes its
 * priority and compression mode in place with GC.KeepAlive after each access, and lets IsValid ask
 * native code to check the struct.
 */
using System;
using static NativeModule;

namespace misaren.WanM.DotNetWanM
{
    /// <summary>
    /// 消息属性类，定义与消息相关的属性信息
    /// </summary>
    public sealed partial class MessageProperty : IDisposable
    {
        unsafe public MessageProperty()
        {
        }

        /// <summary>
        /// Both branches free the struct with delete and clear the pointer; unlike Message, no
        /// separate release of the contents is called.
        /// </summary>
        unsafe protected void Dispose(bool realDispose)
        {
            if (realDispose)
            {
                // 释放消息属性
                delete(m_msgProperty);
                m_msgProperty = null;
            }
            else
            {
                delete(m_msgProperty);
                m_msgProperty = null;
            }
        }

        unsafe public Int32 Priority
        {
            get
            {
                try
                {
                    // Any Int32 is stored; range checks are left to MessagePropertyIsValid.
                    return (*m_msgProperty).mPriority;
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
                    (*m_msgProperty).mPriority = value;
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        unsafe public CompressModel CompressModel
        {
            get
            {
                try
                {
                    // The native int is cast to the CompressModel enum without checking that it is
                    // a defined member, so unknown numbers come back as undefined enum values.
                    return (CompressModel)(*m_msgProperty).mCompressModel;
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
                    (*m_msgProperty).mCompressModel = (int)value;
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
                    return MessagePropertyIsValid(m_msgProperty);
                }
                finally
                {
                    System.GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Message.MsgProperty dereferences this pointer, so the property object must not be
        /// disposed before that assignment.
        /// </summary>
        unsafe internal misaren.WanM.MessageProperty* WrappedRef()
        {
            return m_msgProperty;
        }

        #region IDisposable 成员

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Allocated before the constructor body runs.
        /// </summary>
        unsafe private misaren.WanM.MessageProperty *m_msgProperty = CreateMsgProperty();
    }
}
