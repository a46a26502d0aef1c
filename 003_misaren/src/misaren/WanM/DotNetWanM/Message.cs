/*
 * Wraps a native message that this object owns, allocated in the field initializer. The internal
 * constructor copies a received native message into it with MessageTransform; the public
 * constructor starts from the fresh allocation. The AppendInt and WriteInt overloads forward
 * integers of a chosen width to native code, and GetPosition and SetPosition work with the native
 * position. Every call is followed by GC.KeepAlive, so the wrapper stays reachable during native
 * work.
 */
using System;
using static NativeModule;


namespace misaren.WanM.DotNetWanM
{
    /// <summary>
    /// Message 类表示广域网消息，此类用于解释
    /// 收到的广域网消息以及填充要发送的广域网消息
    /// </summary>
    public partial class Message : IDisposable
    {
        unsafe internal Message(misaren.WanM.Message *message)
        {
            // m_message already exists here because field initializers run before the constructor
            // body; message is only read from, never stored.
            MessageTransform(m_message, message);
        }

        unsafe public Message()
        {
        }

        /// <summary>
        /// Virtual so a subclass can add its own cleanup; both branches release the contents and
        /// the memory, then clear the pointer.
        /// </summary>
        unsafe virtual protected void Dispose(bool realDispose)
        {
            if (realDispose)
            {
                // 释放消息
                if (m_message != null)
                {
                    delete_Message(m_message);
                    delete(m_message);
                }

                m_message = null;
            }
            else
            {
                // 释放消息
                if (m_message != null)
                {
                    delete_Message(m_message);
                    delete(m_message);
                }

                m_message = null;
            }
        }

        unsafe public MessageProperty MsgProperty
        {
            set
            {
                try
                {
                    // The property struct is dereferenced and passed by value; KeepAlive(value)
                    // stops the MessageProperty wrapper from being collected while its memory is
                    // read.
                    Message_Assign_msgProperty(m_message,
                        *value.WrappedRef());
                }
                finally
                {
                    System.GC.KeepAlive(this);
                    System.GC.KeepAlive(value);
                }
            }
        }

        unsafe public Int32 GetDataLen()
        {
            try
            {
                // The native length is narrowed to Int32 by an unchecked cast.
                return (Int32)Message_GetBodyLenth(m_message);
            }
            finally
            {
                System.GC.KeepAlive(this);
            }
        }

        // 添加
        unsafe public void AppendInt(UInt64 data)
        {
            // Each overload forwards data unchanged; C# static typing decides which overload runs,
            // so AppendInt(5) binds to Int32 and AppendInt((UInt16)5) binds to UInt16.
            Message_AppendInt(m_message, data);
            System.GC.KeepAlive(this);
        }

        unsafe public void AppendInt(Int64 data)
        {
            Message_AppendInt(m_message, data);
            System.GC.KeepAlive(this);
        }

        unsafe public void AppendInt(UInt32 data)
        {
            Message_AppendInt(m_message, data);
            System.GC.KeepAlive(this);
        }

        unsafe public void AppendInt(Int32 data)
        {
            Message_AppendInt(m_message, data);
            System.GC.KeepAlive(this);
        }

        unsafe public void AppendInt(UInt16 data)
        {
            Message_AppendInt(m_message, data);
            System.GC.KeepAlive(this);
        }

        unsafe public void AppendInt(Int16 data)
        {
            Message_AppendInt(m_message, data);
            System.GC.KeepAlive(this);
        }

        // 写

        unsafe public void WriteInt(UInt64 data)
        {
            // Mirrors the AppendInt overloads, calling Message_WriteInt with the same argument
            // types.
            Message_WriteInt(m_message, data);
            System.GC.KeepAlive(this);
        }

        unsafe public void WriteInt(Int64 data)
        {
            Message_WriteInt(m_message, data);
            System.GC.KeepAlive(this);
        }

        unsafe public void WriteInt(UInt32 data)
        {
            Message_WriteInt(m_message, data);
            System.GC.KeepAlive(this);
        }

        unsafe public void WriteInt(Int32 data)
        {
            Message_WriteInt(m_message, data); 
            System.GC.KeepAlive(this);
        }

        unsafe public void WriteInt(UInt16 data)
        {
            Message_WriteInt(m_message, data); 
            System.GC.KeepAlive(this);
        }

        unsafe public void WriteInt(Int16 data)
        {
            Message_WriteInt(m_message, data);
            System.GC.KeepAlive(this);
        }

        // 获得与设置位置

        unsafe public Int32 GetPosition()
        {
            try
            {
                // The position is narrowed to Int32 in the same way as GetDataLen.
                return (Int32)Message_GetPosition(m_message);
            }
            finally
            {
                System.GC.KeepAlive(this);
            }            
        }

        /// <summary>
        /// 设置读写位置
        /// </summary>
        /// <remarks>
        /// 抛出的异常有：ArgumentNullException,
        /// </remarks>
        unsafe public ErrorCode SetPosition(Int32 pos)
        {
            // A negative pos is refused before the cast to UInt32, where -1 would otherwise become
            // 4294967295.
            if(pos < 0)
            {
                throw new System.ArgumentNullException("data");
            }

            try
            {
                // The native status value is cast to ErrorCode without checking that it is a
                // defined member.
                return (ErrorCode)Message_SetPosition(m_message, (UInt32)pos);
            }
            finally
            {
                System.GC.KeepAlive(this);
            }  
        }

        unsafe internal misaren.WanM.Message *WrappedRef()
        {
            return m_message;
        }


        #region IDisposable 成员

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

        unsafe private misaren.WanM.Message* m_message =CreateMessage();
    }
}
