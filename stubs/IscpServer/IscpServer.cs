// Stand-in for the central server (ISCP) that the D-COM gateway logs in to. It speaks WanM through
// misaren.dll on 127.0.0.1: checks logins against a users file (lines "user=password"), serves the
// files of <root>/<yyyyMMdd>/ (USERCONFIG.ZIP and other files asked for by name may also lie in
// <root>), and stores uploaded files and log text in <root>/upload/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using misaren.WanM.DotNetWanM;
using MISAREN.DCOM.WanM;

namespace IscpServer
{
  public class Server : ICommContextEventHandler, IDisposable
  {
    const int ChunkSize = 64 * 1024;
    readonly string m_usersFile, m_root;
    readonly ushort m_port;
    readonly CommContext m_ctx = new CommContext();
    readonly List<Connection> m_conns = new List<Connection>();
    readonly ManualResetEvent m_ready = new ManualResetEvent(false);
    Listener m_listener;
    public TextWriter Out = Console.Out;

    public Server(ushort port, string usersFile, string root)
    {
      m_port = port; m_usersFile = usersFile; m_root = root;
    }

    public string UploadDir { get { return Path.Combine(m_root, "upload"); } }

    /// <summary>Starts listening on 127.0.0.1; false when the port cannot be had.</summary>
    public bool Start()
    {
      CommContextConfig cfg = new CommContextConfig();
      cfg.EventHandler = this;
      m_ctx.Init(cfg);
      m_ctx.Start();
      ListenerConfig lc = new ListenerConfig();
      lc.ListenPort = m_port;
      m_listener = m_ctx.CreateListener(lc);
      m_ready.WaitOne(5000);
      return m_listener.GetStatus() == ListenerStatus.LS_Listening;
    }

    /// <summary>Closes the listener and every connection.</summary>
    public void Dispose()
    {
      m_ctx.Stop();
      m_ctx.Join();
      m_ctx.Dispose();
    }

    void Say(string format, params object[] args)
    {
      lock (this) Out.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + string.Format(format, args));
    }

    public void OnListenerReady(Listener listener) { Say("listening on 127.0.0.1:{0}", m_port); m_ready.Set(); }
    public void OnListenerClose(Listener listener, ErrorCode errCode, string errInfo) { Say("listener closed: {0}", errInfo); m_ready.Set(); }
    public void OnConnectOK(Connection connection) { }
    public void OnConnectFail(Connection connection, ErrorCode errCode, string errInfo) { }
    public void OnAcceptFailed(Listener listener, string peerIp, string interfaceIp, ushort port, ErrorCode errCode, string errInfo) { Say("accept failed: {0}", errInfo); }
    public void OnConnectionClose(Connection connection, ErrorCode errCode, string errInfo) { Say("connection {0} closed: {1}", connection.GetId(), errInfo); }

    public void OnConnectionAccepted(Listener lstn, Connection connection, out ConnectionConfig connectionConfig)
    {
      connectionConfig = new ConnectionConfig();
      Say("connection {0} accepted", connection.GetId());
      Thread t = new Thread(() => Serve(connection));
      t.IsBackground = true;
      t.Start();
    }

    // One thread per gateway: answers its messages until the connection ends.
    void Serve(Connection conn)
    {
      string user = null;
      while (true)
      {
        Message msg = new Message();
        ErrorCode err = conn.RecvMsg(msg, 1000, false);
        if (err == ErrorCode.RECV_TIMEOUT) continue;
        ConnectionStatus status = conn.GetStatus();
        if (err != ErrorCode.OK && (status == ConnectionStatus.CS_New || status == ConnectionStatus.CS_Initial))
        {
          Thread.Sleep(10); // accepted but not yet attached to its socket
          continue;
        }
        if (err != ErrorCode.OK) return;
        try
        {
          int kind = IscpMsgType.I32(msg);
          if (kind == IscpMsgType.LOGIN)
          {
            string name = IscpMsgType.Str(msg), password = IscpMsgType.Str(msg);
            bool ok = CheckUser(name, password);
            Message ack = IscpMsgType.New(IscpMsgType.LOGIN_ACK);
            ack.AppendInt(ok ? 0 : 1);
            ack.AppendInt(DateTime.Now.Ticks);
            IscpMsgType.Put(ack, ok ? "" : "用户名或密码错误");
            conn.SendMsg(ack, -1);
            Say("login {0}: {1}", name, ok ? "OK" : "refused");
            if (ok) user = name;
            continue;
          }
          if (user == null) { Say("message {0} before login, closing", kind); conn.Close(); return; }
          switch (kind)
          {
            case IscpMsgType.LOGOFF:
              Say("logoff {0}", user);
              conn.Close();
              return;
            case IscpMsgType.FILELIST_REQ:
              SendList(conn, IscpMsgType.Str(msg));
              break;
            case IscpMsgType.FILE_REQ:
              string date = IscpMsgType.Str(msg);
              int id = IscpMsgType.I32(msg);
              SendFile(conn, date, id, IscpMsgType.Str(msg));
              break;
            case IscpMsgType.UPLOAD_FILE:
              string fileName = Path.GetFileName(IscpMsgType.Str(msg));
              byte[] data = IscpMsgType.Bytes(msg);
              Directory.CreateDirectory(UploadDir);
              File.WriteAllBytes(Path.Combine(UploadDir, fileName), data);
              Say("stored upload {0} ({1} bytes) from {2}", fileName, data.Length, user);
              break;
            case IscpMsgType.UPLOAD_LOG:
              string from = IscpMsgType.Str(msg), text = IscpMsgType.Str(msg);
              Directory.CreateDirectory(UploadDir);
              File.AppendAllText(Path.Combine(UploadDir, "log.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + from + "\t" + text + Environment.NewLine);
              Say("log from {0}: {1}", from, text);
              break;
            default:
              Say("unknown message kind {0}", kind);
              break;
          }
        }
        catch (Exception e) { Say("bad message: {0}", e.Message); }
        finally { msg.Dispose(); }
      }
    }

    bool CheckUser(string name, string password)
    {
      foreach (string line in File.ReadAllLines(m_usersFile))
      {
        int eq = line.IndexOf('=');
        if (eq > 0 && line.Substring(0, eq).Trim() == name && line.Substring(eq + 1).Trim() == password) return true;
      }
      return false;
    }

    // A day's files, numbered 1.. in name order.
    string[] DayFiles(string date)
    {
      string dir = Path.Combine(m_root, date);
      if (!Directory.Exists(dir)) return new string[0];
      string[] files = Directory.GetFiles(dir);
      Array.Sort(files, StringComparer.Ordinal);
      return files;
    }

    void SendList(Connection conn, string date)
    {
      string[] files = DayFiles(date);
      Message m = IscpMsgType.New(IscpMsgType.FILELIST);
      IscpMsgType.Put(m, date);
      m.AppendInt(files.Length);
      for (int i = 0; i < files.Length; i++)
      {
        FileInfo fi = new FileInfo(files[i]);
        m.AppendInt(i + 1);
        IscpMsgType.Put(m, fi.Name);
        m.AppendInt(fi.Length);
        m.AppendInt(fi.LastWriteTime.Ticks);
        IscpMsgType.Put(m, IscpMsgType.FileTypeOf(fi.Name));
      }
      conn.SendMsg(m, -1);
      Say("file list {0}: {1} files", date, files.Length);
    }

    void SendFile(Connection conn, string date, int id, string name)
    {
      string path = Path.Combine(Path.Combine(m_root, date), Path.GetFileName(name));
      if (!File.Exists(path)) path = Path.Combine(m_root, Path.GetFileName(name));
      Message end = IscpMsgType.New(IscpMsgType.FILE_END);
      end.AppendInt(id);
      if (!File.Exists(path))
      {
        end.AppendInt(1);
        end.AppendInt(0L);
        conn.SendMsg(end, -1);
        Say("file {0}/{1} not found", date, name);
        return;
      }
      using (FileStream fs = File.OpenRead(path))
      {
        byte[] buf = new byte[ChunkSize];
        int n;
        while ((n = fs.Read(buf, 0, buf.Length)) > 0)
        {
          byte[] chunk = new byte[n];
          Array.Copy(buf, chunk, n);
          Message m = IscpMsgType.New(IscpMsgType.FILE_DATA);
          m.AppendInt(id);
          IscpMsgType.Put(m, chunk);
          if (conn.SendMsg(m, -1) != ErrorCode.OK) return;
        }
      }
      end.AppendInt(0);
      end.AppendInt(File.GetLastWriteTime(path).Ticks);
      conn.SendMsg(end, -1);
      Say("sent file {0} ({1})", path, id);
    }
  }

  public static class Program
  {
    public static int Main(string[] args)
    {
      if (args.Length != 3)
      {
        Console.Error.WriteLine("usage: IscpServer.exe <port> <users file: user=password lines> <files root: <root>/<yyyyMMdd>/...>");
        return 2;
      }
      using (Server server = new Server(ushort.Parse(args[0], CultureInfo.InvariantCulture), args[1], args[2]))
      {
        if (!server.Start()) return 1;
        Console.WriteLine("press Enter to stop");
        if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite); // no input: runs until killed
      }
      return 0;
    }
  }
}
