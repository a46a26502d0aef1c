/*
 * Defines the result codes, connection and listener states, compression and call modes, log levels
 * and event handler contracts used by the WanM wrappers. Connection and Listener convert native
 * error and status values into these enums by plain numeric casts, so each member's number carries
 * its meaning and must not be renumbered.
 */
using System;

namespace misaren.WanM.DotNetWanM
{
    /// <summary>
    /// OK is zero and every failure is a nonzero code; SendMsg and RecvMsg hand these back as their
    /// result instead of throwing.
    /// </summary>
    public enum ErrorCode
    {
        OK = 0,
		REACH_CONNECTION_LIMIT = 1,
		CONNECTING_FAILED = 2,
		HANDSHAKE_FAILED = 3,
		LISTEN_FAILED = 4,
		ACCEPT_FAILED = 5,
		CONNECTION_NOT_ACTIVE = 6,
		CONNECTION_BROKEN  = 7,
		SEND_FAILED = 8,
		RECV_FAILED = 9,
		SEND_TIMEOUT  = 10,
		RECV_TIMEOUT = 11,
		QUEUE_EMPTY = 12,
		QUEUE_FULL = 13,
		DATA_ERROR = 14,
		CONFIG_INVALID = 15,
		DATA_LEN_INVALID = 16,
		NEW_OBJ_FAILED = 17,
		OPERATION_INVALID = 18,
		MESSAGE_POS_INVALID = 19,
        RUNSEND_EXCEPTION = 20,
        RUNRECV_EXCEPTION = 21,
    }
    public enum CompressModel
    {
        COMPRESS_NO = 0,
        COMPRESS_ZLIB = 1,
    }
    public enum CallMode
    {
        CM_Async = 0,
        CM_Sync = 1
    }
    public enum ConnectionStatus
    {
        CS_Invalid = 0,
        CS_New = 1,
        CS_Initial = 2,
        CS_Connecting = 3,
        CS_Connected = 4,
        CS_DisConnected = 5,
        CS_Closed = 6
    }

    public enum ListenerStatus
    {
        LS_Invalid = 0,
        LS_New = 1,
        LS_Initial = 2,
        LS_Listening = 3,
        LS_Closed = 4,
    }

    /// <summary>
    /// Severity rises with the number, from LOG_DEBUG at 0 to LOG_ERROR at 3, so a threshold check
    /// can compare the values directly.
    /// </summary>
    public enum LogLevel
    {
        LOG_ERROR = 3,
        LOG_WARN = 2,
        LOG_INFO = 1,
        LOG_DEBUG = 0
    }

    public interface ILogHandler
    {
        void Log(LogLevel level, String message);
    }

    public interface ICommContextEventHandler
    {
        void OnConnectOK(Connection connection);
        void OnConnectionClose(Connection connection, ErrorCode errCode, String errInfo);
        void OnConnectFail(Connection connection, ErrorCode errCode, String errInfo);
        void OnListenerReady(Listener listener);
        void OnListenerClose(Listener listener, ErrorCode errCode, String errInfo);
        /// <summary>
        /// An implementation must assign connectionConfig before returning, as C# requires for
        /// every out parameter.
        /// </summary>
        void OnConnectionAccepted(Listener lstn, Connection connection, out ConnectionConfig connectionConfig);
        void OnAcceptFailed(Listener listener, String peerIp, String interfaceIp, UInt16 port, ErrorCode errCode, String errInfo);
    }

    public interface IConnectionEventHandler
    {
        void OnHeartBeatWanted(Connection connection);
        void OnSendQueueWritable(Connection connection, Int32 prio);
        void OnRecvQueueFull(Connection connection);
    }

    public interface IMessageEventHandler
    {
        void OnMessage(Connection connection);
        Int32 OnMessageParse(Connection connection, Byte[] buffer);
    }
}
