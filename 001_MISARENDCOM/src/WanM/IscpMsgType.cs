using System;
using System.IO;
using misaren.WanM.DotNetWanM;

namespace MISAREN.DCOM.WanM
{
  /// <summary>
  /// 网关与中心服务器之间的消息: an Int32 kind, then its fields. Strings and byte blocks are the
  /// Message's own (Int32 length, then the bytes; strings UTF-8), times DateTime ticks (Int64), dates yyyyMMdd.
  /// This file is compiled into the gateway and into the central server stand-in.
  /// </summary>
  internal static class IscpMsgType
  {
    public const int LOGIN = 1;        // user, password, thumbprint
    public const int LOGIN_ACK = 2;    // result (0 OK), server time, reason
    public const int LOGOFF = 3;       // (none)
    public const int FILELIST_REQ = 4; // date
    public const int FILELIST = 5;     // date, count, then per file: id, name, size, time, type
    public const int FILE_REQ = 6;     // date, id, name
    public const int FILE_DATA = 7;    // id, bytes
    public const int FILE_END = 8;     // id, result (0 OK, else not found), file time
    public const int UPLOAD_FILE = 9;  // name, bytes
    public const int UPLOAD_LOG = 10;  // user, text

    public const string DateFormat = "yyyyMMdd";

    /// <summary>文件类型: the extension without its dot, upper case</summary>
    public static string FileTypeOf(string _fileName)
    {
      return Path.GetExtension(_fileName).TrimStart('.').ToUpperInvariant();
    }

    public static Message New(int _kind)
    {
      Message m = new Message();
      m.AppendInt(_kind);
      return m;
    }

    public static void Put(Message _m, string _s)
    {
      _m.AppendString(_s ?? "");
    }

    public static void Put(Message _m, byte[] _b)
    {
      _m.AppendBytes(_b);
    }

    public static int I32(Message _m)
    {
      Int32 v;
      Check(_m.ReadInt(out v));
      return v;
    }

    public static long I64(Message _m)
    {
      Int64 v;
      Check(_m.ReadInt(out v));
      return v;
    }

    public static byte[] Bytes(Message _m)
    {
      byte[] b;
      Check(_m.ReadBytes(out b));
      return b;
    }

    public static string Str(Message _m)
    {
      string s;
      Check(_m.ReadString(out s));
      return s;
    }

    private static void Check(ErrorCode _err)
    {
      if (_err != ErrorCode.OK)
        throw new InvalidDataException("消息格式错误:" + _err);
    }
  }
}
