/*
 * Bridges native event callbacks to managed handler interfaces. Register allocates a small
 * unmanaged block per managed handler, puts a handle to one shared UnManagedCallbacks instance in
 * its first field, and records the block's address in CallbackObjRegistry. Each callback reaches
 * that instance with the block address as self, which is resolved to the registered handler. The
 * call is then forwarded with the native pointers wrapped and the error codes cast. Release,
 * called through the block, unregisters and frees it.
 */
using System;
using System.Runtime.InteropServices;

namespace misaren.WanM.DotNetWanM
{
    // Native handler objects the wrapper hands to the native side. Each is registered in
    // CallbackObjRegistry with its managed handler; a callback from the run thread looks the
    // managed handler up by the native pointer, so an unregistered one is no longer called.
    internal struct UnManagedCommCtxEventHClass { public IntPtr mVtbl; }
    internal struct UnManagedLogHClass { public IntPtr mVtbl; }
    internal struct UnManagedConnEventHClass { public IntPtr mVtbl; }
    internal struct UnManagedMsgEventHClass { public IntPtr mVtbl; }

    internal sealed unsafe class UnManagedCallbacks : misaren.WanM.ICommContextEvents, misaren.WanM.ILogEvents,
        misaren.WanM.IConnectionEvents, misaren.WanM.IMessageEvents
    {
        /// <summary>
        /// One GCHandle serves all blocks. Nothing in this class frees it, so the shared instance
        /// stays reachable while any block points at it.
        /// </summary>
        private static readonly IntPtr s_vtbl = GCHandle.ToIntPtr(GCHandle.Alloc(new UnManagedCallbacks()));

        /// <summary>
        /// A null handler gives a null pointer and allocates nothing. Otherwise the block stays
        /// allocated until Unregister, reached through Release, frees it.
        /// </summary>
        internal static T* Register<T>(object cbObj) where T : unmanaged
        {
            if (cbObj == null) return null;
            T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
            *(IntPtr*)p = s_vtbl;
            CallbackObjRegistry.Instance.AddCallbackObj((IntPtr)p, cbObj);
            return p;
        }

        internal static void Unregister(void* p)
        {
            if (p == null) return;
            // The address is removed from the registry before the memory is freed, so it is no
            // longer mapped when a later allocation may reuse it.
            CallbackObjRegistry.Instance.RemoveCallbackObj((IntPtr)p);
            Marshal.FreeHGlobal((IntPtr)p);
        }

        private static T Get<T>(void* self) where T : class
        {
            // Returns null when the address is not registered or its object does not implement T;
            // the ?. calls below then do nothing.
            return CallbackObjRegistry.Instance.GetCallbackObj((IntPtr)self) as T;
        }

        public void OnConnectOK(void* self, misaren.WanM.Connection* c)
        {
            Get<ICommContextEventHandler>(self)?.OnConnectOK(new Connection(c));
        }

        public void OnConnectionClose(void* self, misaren.WanM.Connection* c, misaren.WanM.ErrorCode err, string info)
        {
            Get<ICommContextEventHandler>(self)?.OnConnectionClose(new Connection(c), (ErrorCode)err, info);
        }

        public void OnConnectFail(void* self, misaren.WanM.Connection* c, misaren.WanM.ErrorCode err, string info)
        {
            Get<ICommContextEventHandler>(self)?.OnConnectFail(new Connection(c), (ErrorCode)err, info);
        }

        public void OnListenerReady(void* self, misaren.WanM.Listener* l)
        {
            Get<ICommContextEventHandler>(self)?.OnListenerReady(new Listener(l));
        }

        public void OnListenerClose(void* self, misaren.WanM.Listener* l, misaren.WanM.ErrorCode err, string info)
        {
            Get<ICommContextEventHandler>(self)?.OnListenerClose(new Listener(l), (ErrorCode)err, info);
        }

        public void OnConnectionAccepted(void* self, misaren.WanM.Listener* l, misaren.WanM.Connection* c,
            misaren.WanM.ConnectionConfig* cfg, IntPtr* ceh, IntPtr* meh)
        {
            ICommContextEventHandler h = Get<ICommContextEventHandler>(self);
            if (h == null) return;
            ConnectionConfig cc;
            h.OnConnectionAccepted(new Listener(l), new Connection(c), out cc);
            // With no config, the output slots for the accepted connection are left untouched.
            // Otherwise the config is copied into the native one and a native block is registered
            // for each handler; a null handler gives a null slot.
            if (cc == null) return;
            NativeModule.mem_assign(cfg, cc.WrappedRef());
            *ceh = (IntPtr)Register<UnManagedConnEventHClass>(cc.EventHandler);
            *meh = (IntPtr)Register<UnManagedMsgEventHClass>(cc.MsgHandler);
            // Keeps cc reachable until its wrapped config has been copied.
            GC.KeepAlive(cc);
        }

        public void OnAcceptFailed(void* self, misaren.WanM.Listener* l, string peerIp, string ifIp, ushort port,
            misaren.WanM.ErrorCode err, string info)
        {
            Get<ICommContextEventHandler>(self)?.OnAcceptFailed(new Listener(l), peerIp, ifIp, port, (ErrorCode)err, info);
        }

        public void Log(void* self, int level, string msg)
        {
            Get<ILogHandler>(self)?.Log((LogLevel)level, msg);
        }

        public void OnSendQueueWritable(void* self, misaren.WanM.Connection* c, int prio)
        {
            Get<IConnectionEventHandler>(self)?.OnSendQueueWritable(new Connection(c), prio);
        }

        public void OnRecvQueueFull(void* self, misaren.WanM.Connection* c)
        {
            Get<IConnectionEventHandler>(self)?.OnRecvQueueFull(new Connection(c));
        }

        public void OnMessage(void* self, misaren.WanM.Connection* c)
        {
            Get<IMessageEventHandler>(self)?.OnMessage(new Connection(c));
        }

        public void Release(void* self)
        {
            // This is how the native side drops a handler; self is the block that Register
            // returned.
            Unregister(self);
        }
    }
}
