/*
 * Extends the Message wrapper with integer reads at the native read position, reads of
 * length-prefixed byte arrays and UTF-8 strings, and the matching byte-array and string appends.
 * ReadString builds on ReadBytes and AppendString on AppendBytes, so strings carry the same Int32
 * length prefix as byte arrays.
 */
using System;
using System.Text;
using static NativeModule;

namespace misaren.WanM.DotNetWanM
{
    public partial class Message
    {
        // 读：从当前位置读出并前移位置；越过消息尾时返回 MESSAGE_POS_INVALID

        unsafe public ErrorCode ReadInt(out UInt64 data) { try { return (ErrorCode)Message_ReadInt(m_message, out data); } finally { System.GC.KeepAlive(this); } }
        unsafe public ErrorCode ReadInt(out Int64 data) { try { return (ErrorCode)Message_ReadInt(m_message, out data); } finally { System.GC.KeepAlive(this); } }
        unsafe public ErrorCode ReadInt(out UInt32 data) { try { return (ErrorCode)Message_ReadInt(m_message, out data); } finally { System.GC.KeepAlive(this); } }
        unsafe public ErrorCode ReadInt(out Int32 data) { try { return (ErrorCode)Message_ReadInt(m_message, out data); } finally { System.GC.KeepAlive(this); } }
        unsafe public ErrorCode ReadInt(out UInt16 data) { try { return (ErrorCode)Message_ReadInt(m_message, out data); } finally { System.GC.KeepAlive(this); } }
        unsafe public ErrorCode ReadInt(out Int16 data) { try { return (ErrorCode)Message_ReadInt(m_message, out data); } finally { System.GC.KeepAlive(this); } }

        /// <summary>添加字节数组：Int32 长度后接内容。</summary>
        unsafe public void AppendBytes(Byte[] data)
        {
            // A 3-byte array is written as the Int32 3 followed by the 3 bytes. A null array
            // throws NullReferenceException before anything is appended.
            Message_AppendInt(m_message, data.Length);
            Message_AppendBytes(m_message, data);
            System.GC.KeepAlive(this);
        }

        /// <summary>读出 AppendBytes 写入的字节数组；失败时位置不变。</summary>
        unsafe public ErrorCode ReadBytes(out Byte[] data)
        {
            try
            {
                // The position is saved so a failure after the length prefix was consumed can
                // rewind. For example, with a prefix of 10 and only 4 bytes left, the position
                // goes back to before the prefix.
                UInt32 pos = Message_GetPosition(m_message);
                Int32 len;
                misaren.WanM.ErrorCode rtn = Message_ReadInt(m_message, out len);
                data = null;
                if (rtn == misaren.WanM.ErrorCode.OK)
                {
                    rtn = Message_ReadBytes(m_message, len, out data);
                }
                if (rtn != misaren.WanM.ErrorCode.OK)
                {
                    Message_SetPosition(m_message, pos);
                }
                return (ErrorCode)rtn;
            }
            finally
            {
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>添加字符串（UTF-8，Int32 长度前缀）。</summary>
        public void AppendString(String data)
        {
            AppendBytes(Encoding.UTF8.GetBytes(data));
        }

        public ErrorCode ReadString(out String data)
        {
            Byte[] bytes;
            ErrorCode rtn = ReadBytes(out bytes);
            // A null array gives a null string and an empty array an empty string. The code from
            // ReadBytes is passed on unchanged.
            data = bytes == null ? null : Encoding.UTF8.GetString(bytes);
            return rtn;
        }
    }
}
