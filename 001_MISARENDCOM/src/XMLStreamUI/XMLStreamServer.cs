/*
 * Runs a line-based TCP login service: Start opens a listener on the configured port and hands it
 * to a background accept thread, which starts one background thread per client. Each client thread
 * reads one login line, checks it against the configured users, answers "OK" or an error, and then
 * reads lines until the peer closes. The clients list is shared by these threads and by Quit and
 * KickOutAllUser, so every access to it takes its lock. Quit stops the listener first, which ends
 * the accept loop, and then shuts down the sockets so that blocked reads return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity.XMLStreamUI;
using MISAREN.Log;

namespace MISAREN.DCOM.XMLStreamUI
{
  /// <summary>
  /// XML流接口服务: listens on XMLStreamPort; a client sends the line "LOGIN name password" and gets
  /// "OK" (then stays connected, each line it sends logged when IsLogXMLData) or "ERR ..." and is closed.
  /// </summary>
  public class XMLStreamServer
  {
    /// <summary>
    /// Created eagerly, so every caller of GetInstance shares one listener and one client list.
    /// </summary>
    private static XMLStreamServer instance = new XMLStreamServer();

    public static XMLStreamServer GetInstance()
    {
      return instance;
    }

    private TcpListener listener;
    private readonly List<TcpClient> clients = new List<TcpClient>();
    private ILog logger = objectFactory.GetInstance().CreateLoggerObject();

    public void Start()
    {
      TcpListener l = new TcpListener(IPAddress.Any, ConfigInfoXML.GetInstance().XMLStreamPort);
      l.Start();
      listener = l;
      // The thread captures the local l rather than the field, so Quit setting listener to null
      // does not affect a loop that is already running.
      Thread t = new Thread(() => acceptClients(l));
      t.IsBackground = true;
      t.Start();
    }

    public void Quit()
    {
      if (null != listener)
        listener.Stop();
      listener = null;
      KickOutAllUser();
    }

    public void KickOutAllUser()
    {
      lock (clients)
      {
        foreach (TcpClient c in clients)
        {
          // Shutting the socket down unblocks the ReadLine in that client's serveClient thread,
          // which then removes the client and closes it itself.
          try { c.Client.Shutdown(SocketShutdown.Both); }
          catch (SocketException) { }
        }
        // Cleared at once, so the later Remove in each serveClient finds nothing and does no harm.
        clients.Clear();
      }
    }

    private void acceptClients(TcpListener _listener)
    {
      try
      {
        while (true)
        {
          TcpClient c = _listener.AcceptTcpClient();
          lock (clients)
            clients.Add(c);
          // Each client gets its own background thread, so a slow or idle client never holds up
          // the accept loop or the process exit.
          Thread t = new Thread(() => serveClient(c));
          t.IsBackground = true;
          t.Start();
        }
      }
      catch (SocketException) { } // Quit stopped the listener
      catch (ObjectDisposedException) { }
      catch (InvalidOperationException) { } // Quit stopped it before the first accept
    }

    private void serveClient(TcpClient _client)
    {
      ConfigInfoXML config = ConfigInfoXML.GetInstance();
      try
      {
        StreamReader reader = new StreamReader(_client.GetStream(), new UTF8Encoding(false));
        StreamWriter writer = new StreamWriter(_client.GetStream(), new UTF8Encoding(false));
        // Without AutoFlush the "OK" or "ERR" reply would sit in the writer's buffer while the
        // thread blocks on the next read.
        writer.AutoFlush = true;
        // Splitting into at most 3 parts keeps spaces in the password: "LOGIN bob my pass" gives
        // ["LOGIN", "bob", "my pass"]. A peer that closes before sending anything gives "" and one
        // part, which is treated as a failed login.
        string[] login = (reader.ReadLine() ?? "").Split(new char[] { ' ' }, 3);
        EtyXMLSTRMUIUser user = null;
        if (login.Length == 3 && "LOGIN" == login[0])
          user = config.Get_XMLSTRMUIUserInfo().Find(u => u.UserName == login[1] && u.Password == login[2]);
        if (null == user)
        {
          // With one part or none there is no user name to report, so an empty name is logged.
          logger.PublishMsg(LogLevel.WARN, true, "XML流接口用户登录失败:{0}", login.Length > 1 ? login[1] : "");
          writer.WriteLine("ERR 用户名或密码错误");
        }
        else
        {
          logger.PublishMsg(LogLevel.INFO, true, "XML流接口用户{0}已登录", user.UserName);
          writer.WriteLine("OK");
          string line;
          // ReadLine returns null when the peer closes, and throws IOException after
          // KickOutAllUser shuts the socket; both end the loop.
          while (null != (line = reader.ReadLine()))
          {
            if (config.IsLogXMLData)
              logger.PublishMsg(LogLevel.INFO, "XML流接口用户{0}的数据:{1}", user.UserName, line);
          }
          logger.PublishMsg(LogLevel.INFO, true, "XML流接口用户{0}已断开", user.UserName);
        }
      }
      catch (IOException) { }
      catch (ObjectDisposedException) { }
      // Reached after a normal end and after the two caught exceptions, so the client is always
      // removed from the list and closed in those cases.
      lock (clients)
        clients.Remove(_client);
      _client.Close();
    }
  }
}
