using System;
using misaren.WanM;

namespace misaren.WanM.DotNetWanM
{
    public partial class Connection : IDisposable
    {
        /// <param name="conn">Native connection instance pointer.</param>
        internal unsafe Connection(misaren.WanM.Connection* conn)
        {
            // The field initializer has already created a native connection, so the given pointer
            // is assigned into that object rather than replacing it.
            AssignConnection(m_conn, conn);
        }

        public Connection()
        {
        }

        /// <summary>
        /// Runs before either constructor body, so every instance owns a native connection from the
        /// start; Dispose and the finalizer destroy and delete it.
        /// </summary>
        unsafe misaren.WanM.Connection* m_conn = CreateConnection();

        /// <summary>Closes the connection gracefully.</summary>
        public unsafe void Close()
        {
            CloseConnection(m_conn);

            // Keeps this wrapper reachable until the native call returns, so the finalizer cannot
            // delete m_conn while it is still in use.
            GC.KeepAlive(this);
        }

        /// <summary>Sends a message.</summary>
        /// <param name="message">An instance of the Message class.</param>
        /// <param name="timeOut"> Max milliseconds of time out for the operation. Value 0 means the operation will not wait if the call would block and the value -1 means the operation will wait.</param>
        /// <returns>The error code.</returns>
        public unsafe ErrorCode SendMsg(Message message, Int32 timeOut)
        {
            // Both the connection and the message are only borrowed by the native call, so both
            // are kept alive below until it returns.
            misaren.WanM.ErrorCode rtn = SendMsg(m_conn, message.WrappedRef(), timeOut);

            GC.KeepAlive(this);
            GC.KeepAlive(message);

            // The managed ErrorCode mirrors the native values one to one; a native code with no
            // managed name still casts, as an unnamed value.
            return (ErrorCode)rtn;
        }

        /// <summary>Sends a message.</summary>
        /// <param name="message">An instance of the Message class.</param>
        /// <returns>The error code.</returns>
        public unsafe ErrorCode SendMsg(Message message)
        {
            misaren.WanM.ErrorCode rtn = SendMsg(m_conn, message.WrappedRef());

            GC.KeepAlive(this);
            GC.KeepAlive(message);

            return (ErrorCode)rtn;
        }

        /// <summary>Receives a message.</summary>
        /// <param name="message">An instance of the Message class.</param>
        /// <param name="timeOut"> Max milliseconds of time out for the operation. Value 0 means the operation will not wait if the call would block and the value -1 means the operation will wait.</param>
        /// <param name="onlyPeek">Only peek the message or not.</param>
        public unsafe ErrorCode RecvMsg(Message message, Int32 timeOut, bool onlyPeek)
        {
            misaren.WanM.ErrorCode rtn = RecvMsg(m_conn, message.WrappedRef(), timeOut, onlyPeek);

            GC.KeepAlive(this);
            GC.KeepAlive(message);

            return (ErrorCode)rtn;
        }

        /// <summary>Receives a message.</summary>
        /// <param name="message">An instance of the Message class.</param>
        /// <param name="onlyPeek">Only peek the message or not.</param>
        public unsafe ErrorCode RecvMsg(Message message, bool onlyPeek)
        {
            misaren.WanM.ErrorCode rtn = RecvMsg(m_conn, message.WrappedRef(), onlyPeek);

            GC.KeepAlive(this);
            GC.KeepAlive(message);

            return (ErrorCode)rtn;
        }

        /// <summary>Gets connection identity.</summary>
        /// <returns>The connection identity.</returns>
        public unsafe uint GetId()
        {
            UInt32 rtn = GetConnectionId(m_conn);

            GC.KeepAlive(this);

            return rtn;
        }

        // <summary>Gets connection status.</summary>
        public unsafe ConnectionStatus GetStatus()
        {
            misaren.WanM.ConnectionStatus rtn = GetConnectionStatus(m_conn);

            GC.KeepAlive(this);

            return (ConnectionStatus)rtn;
        }

        /// <summary>Sets send rate.</summary>
        /// <param name="rate">Send rate.</param>
        public unsafe void SetSendRate(Int32 rate)
        {
            SetConnectionSendRate(m_conn, rate);

            GC.KeepAlive(this);
        }

        /// <summary>Sets receive rate.</summary>
        /// <param name="rate">Receive rate.</param>
        public unsafe void SetRecvRate(Int32 rate)
        {
            SetConnectionRecvRate(m_conn, rate);

            GC.KeepAlive(this);
        }

        public unsafe override string ToString()
        {
            // Same value as GetId, so two wrappers over equal connections print the same text.
            UInt32 id = GetConnectionId(m_conn);
            GC.KeepAlive(this);

            return id.ToString();
        }

        public unsafe override bool Equals(object o)
        {
            // Exact type match only, so a subclass instance never equals a base Connection even
            // over the same native object.
            if(o == null || this.GetType() != o.GetType()) return false;

            // Equality is decided by the native side, not by pointer identity, so two wrappers may
            // compare equal over distinct pointers.
            bool rtn = ConnIsEqual(m_conn, (o as Connection).m_conn);

            GC.KeepAlive(this);
            GC.KeepAlive(o);

            return rtn;
        }

        /// <summary>Gets buffer space to put message.</summary>
        /// <param name="prior">Indicate which queue the space is in.</param>
        /// <returns>Available bytes.</returns>
        public unsafe UInt32 GetMsgBufAval(Int32 prior)
        {
            // The prior value selects a send queue; the result is free bytes in that queue only.
            UInt32 rtn = GetMsgBufAny(m_conn, prior);

            GC.KeepAlive(this);

            return rtn;
        }

        public static unsafe bool operator ==(Connection a, Connection b)
        {
            // A null on either side is equal only to another null.
            if((object)a == null || (object)b == null) return (object)a == (object)b;

            bool rtn = ConnIsEqual(a.m_conn, b.m_conn);

            GC.KeepAlive(a);
            GC.KeepAlive(b);

            return rtn;
        }

        public static bool operator !=(Connection a, Connection b)
        {
            // Inherits the null rule above, so null != null is false.
            return !(a == b);
        }

        #region WrappedRef

        /// <summary>
        /// Returns the pointer without keeping this alive; the caller must hold the wrapper until
        /// the native use ends.
        /// </summary>
        internal unsafe misaren.WanM.Connection* WrappedRef()
        {
            return m_conn;
        }

        #endregion

        #region IDispose

        private unsafe void ReleaseNative()
        {
            // Reads the field once and nulls it afterward, so a second Dispose or a later
            // finalizer finds null and does nothing.
            misaren.WanM.Connection* p = m_conn;
            if (p != null)
            {
                DestroyConnection(p);
                delete(p);
            }
            m_conn = null;
        }

        protected virtual unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                misaren.WanM.Connection* p = m_conn;
                if(p != null)
                {
                    DestroyConnection(p);
                    delete(p);
                }
                m_conn = null;
            }
            else
            {
                ReleaseNative();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the native object is gone, so the finalizer is suppressed
            // to avoid running Dispose(false).
            GC.SuppressFinalize(this);
        }

        ~Connection()
        {
            // Reached only when Dispose was never called; ReleaseNative frees the same native
            // object the disposing path would.
            Dispose(false);
        }
        #endregion

    }
}
