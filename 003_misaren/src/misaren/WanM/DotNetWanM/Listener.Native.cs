/*
 * Thin static forwarders let Listener's other code call NativeModule's listener functions by their
 * short names, passing the same pointers and returning the same results.
 */
using System;

namespace misaren.WanM.DotNetWanM
{
    public partial class Listener
    {
        // The native calls Listener.cs makes by simple name.
        static unsafe misaren.WanM.Listener* CreateListener() { return NativeModule.CreateListener(); }
        static unsafe void AssignListener(misaren.WanM.Listener* d, misaren.WanM.Listener* s) { NativeModule.AssignListener(d, s); }
        static unsafe void CloseListener(misaren.WanM.Listener* l) { NativeModule.CloseListener(l); }
        static unsafe void DestroyListener(misaren.WanM.Listener* l) { NativeModule.DestroyListener(l); }
        /// <summary>
        /// Takes an untyped pointer, so this one forwarder accepts a pointer to any native type.
        /// </summary>
        static unsafe void delete(void* p) { NativeModule.delete(p); }
        static unsafe UInt32 GetListenerId(misaren.WanM.Listener* l) { return NativeModule.GetListenerId(l); }
        static unsafe misaren.WanM.ListenerStatus GetListenerStatus(misaren.WanM.Listener* l) { return NativeModule.GetListenerStatus(l); }
        static unsafe bool ListenerIsEqual(misaren.WanM.Listener* a, misaren.WanM.Listener* b) { return NativeModule.ListenerIsEqual(a, b); }
    }
}
