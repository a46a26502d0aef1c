/*
 * Wraps a native listener pointer in a disposable managed object. Each instance creates its native
 * listener in the field initializer, and the internal constructor then passes that pointer and a
 * given native one to AssignListener. Every public method forwards m_listener to a native call and
 * then calls GC.KeepAlive, so the finalizer cannot release the pointer while that call is still
 * running. Identity, equality and the text form all come from the native listener, and Dispose or
 * the finalizer destroys and deletes it, leaving the field null.
 */
using System;
using misaren.WanM;

namespace misaren.WanM.DotNetWanM
{
    public partial class Listener : IDisposable
    {
        /// <param name="listener">Native listener instance pointer.</param>
        internal unsafe Listener(misaren.WanM.Listener* listener)
        {
            // The field initializer has already run by this point, so m_listener holds a fresh
            // native listener when it is passed along with the given pointer.
            AssignListener(m_listener, listener);
        }

        public Listener()
        {
        }

        unsafe misaren.WanM.Listener* m_listener = CreateListener();

        /// <summary>Closes the listener.</summary>
        public unsafe void Close()
        {
            CloseListener(m_listener);

            GC.KeepAlive(this);
        }


        /// <summary>Gets Listener identity.</summary>
        /// <returns>The Listener identity.</returns>
        public unsafe uint GetId()
        {
            UInt32 rtn = GetListenerId(m_listener);

            GC.KeepAlive(this);

            return rtn;
        }

        /// <summary>Gets Listener status.</summary>
        public unsafe ListenerStatus GetStatus()
        {
            misaren.WanM.ListenerStatus rtn = GetListenerStatus(m_listener);

            GC.KeepAlive(this);

            return (ListenerStatus)rtn;
        }

        public unsafe override string ToString()
        {
            UInt32 id = GetListenerId(m_listener);
            GC.KeepAlive(this);

            // The identity is written in decimal, so a listener with id 42 prints as "42".
            return id.ToString();
        }

        public unsafe override bool Equals(object o)
        {
            // The exact type check means a subclass instance never equals a base Listener, and it
            // also guarantees that the later as-cast is not null.
            if (o == null || this.GetType() != o.GetType()) return false;

            bool rtn = ListenerIsEqual(m_listener, (o as Listener).m_listener);

            GC.KeepAlive(this);
            GC.KeepAlive(o);

            return rtn;
        }

        public static unsafe bool operator ==(Listener a, Listener b)
        {
            // A null on either side is equal only to another null.
            if ((object)a == null || (object)b == null) return (object)a == (object)b;

            bool rtn = ListenerIsEqual(a.m_listener, b.m_listener);

            GC.KeepAlive(a);
            GC.KeepAlive(b);

            return rtn;
        }

        public static bool operator !=(Listener a, Listener b)
        {
            return !(a == b);
        }

        #region WrappedRef

        internal unsafe misaren.WanM.Listener* WrappedRef()
        {
            return m_listener;
        }

        #endregion

        #region IDispose

        private unsafe void ReleaseNative()
        {
            misaren.WanM.Listener* p = m_listener;
            if (p != null)
            {
                DestroyListener(p);
                delete(p);
            }
            // Clearing the field makes any later release skip the destroy and delete steps.
            m_listener = null;
        }

        protected virtual unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                misaren.WanM.Listener* p = m_listener;
                if (p != null)
                {
                    DestroyListener(p);
                    delete(p);
                }
                m_listener = null;
            }
            else
            {
                ReleaseNative();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer is suppressed, so Dispose(false) runs only
            // for listeners that were never disposed.
            GC.SuppressFinalize(this);
        }

        ~Listener()
        {
            Dispose(false);
        }
        #endregion

    }
}
