/*
 * Gives the managed Connection a connection-info snapshot and a set of private static forwarders
 * to NativeModule. GetConnectionInfo allocates a native info object, fills it from m_conn, builds
 * a managed ConnectionInfo from it, and frees the native object in a finally block, so it is
 * released even if the wrapper constructor throws.
 */
using System;

namespace misaren.WanM.DotNetWanM
{
    public partial class Connection
    {
        /// <summary>连接信息（对端地址、端口、收发计数与时间）的快照。</summary>
        public unsafe ConnectionInfo GetConnectionInfo()
        {
            // The native info object exists only for this call; the returned snapshot does not
            // change when the connection changes later.
            misaren.WanM.ConnectionInfo* p = NativeModule.CreateConnInfo();
            try
            {
                NativeModule.GetConnInfo(m_conn, p);
                return new ConnectionInfo(p);
            }
            finally
            {
                NativeModule.delete_ConnectionInfo(p);
                NativeModule.delete(p);
                // Keeps this, and with it m_conn, reachable until the native fill and the wrapper
                // construction have finished.
                GC.KeepAlive(this);
            }
        }

        // The native calls Connection.cs makes by simple name.
        static unsafe misaren.WanM.Connection* CreateConnection() { return NativeModule.CreateConnection(); }
        /// <summary>
        /// d and s are passed through in the same order; which one is written is decided by
        /// NativeModule.AssignConnection.
        /// </summary>
        static unsafe void AssignConnection(misaren.WanM.Connection* d, misaren.WanM.Connection* s) { NativeModule.AssignConnection(d, s); }
        static unsafe void CloseConnection(misaren.WanM.Connection* c) { NativeModule.CloseConnection(c); }
        static unsafe void DestroyConnection(misaren.WanM.Connection* c) { NativeModule.DestroyConnection(c); }
        static unsafe void delete(void* p) { NativeModule.delete(p); }
        /// <summary>
        /// The overload that takes t passes a timeout value through; the one without it calls the
        /// native default.
        /// </summary>
        static unsafe misaren.WanM.ErrorCode SendMsg(misaren.WanM.Connection* c, misaren.WanM.Message* m, Int32 t) { return NativeModule.SendMsg(c, m, t); }
        static unsafe misaren.WanM.ErrorCode SendMsg(misaren.WanM.Connection* c, misaren.WanM.Message* m) { return NativeModule.SendMsg(c, m); }
        /// <summary>
        /// peek is passed through to the native receive, once with a timeout t and once without.
        /// </summary>
        static unsafe misaren.WanM.ErrorCode RecvMsg(misaren.WanM.Connection* c, misaren.WanM.Message* m, Int32 t, bool peek) { return NativeModule.RecvMsg(c, m, t, peek); }
        static unsafe misaren.WanM.ErrorCode RecvMsg(misaren.WanM.Connection* c, misaren.WanM.Message* m, bool peek) { return NativeModule.RecvMsg(c, m, peek); }
        static unsafe UInt32 GetConnectionId(misaren.WanM.Connection* c) { return NativeModule.GetConnectionId(c); }
        static unsafe misaren.WanM.ConnectionStatus GetConnectionStatus(misaren.WanM.Connection* c) { return NativeModule.GetConnectionStatus(c); }
        /// <summary>
        /// The rate setters forward a plain Int32; any unit or range checks are left to the native
        /// side.
        /// </summary>
        static unsafe void SetConnectionSendRate(misaren.WanM.Connection* c, Int32 r) { NativeModule.SetConnectionSendRate(c, r); }
        static unsafe void SetConnectionRecvRate(misaren.WanM.Connection* c, Int32 r) { NativeModule.SetConnectionRecvRate(c, r); }
        /// <summary>
        /// Compares two native connection handles through the native side rather than by pointer
        /// value.
        /// </summary>
        static unsafe bool ConnIsEqual(misaren.WanM.Connection* a, misaren.WanM.Connection* b) { return NativeModule.ConnIsEqual(a, b); }
        /// <summary>
        /// prior is forwarded unchanged, and the UInt32 result is returned exactly as the native
        /// call gives it.
        /// </summary>
        static unsafe UInt32 GetMsgBufAny(misaren.WanM.Connection* c, Int32 prior) { return NativeModule.GetMsgBufAny(c, prior); }
    }
}
