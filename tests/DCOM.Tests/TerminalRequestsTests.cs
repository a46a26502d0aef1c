/*
 * Tests RemotingServer's terminal requests (serial numbers, user login, the day's biz file list
 * and log upload) and XMLStreamServer's line-based TCP login, all inside the test process's
 * domain. The constructor points the shared ConfigInfoXML singleton at a fresh temp folder, keeps
 * the log in a fixed folder, and resets the three serial counters to 0. It wires FakeWindow into
 * ctlDCOM once per process. Log checks read that shared log through todaysLog and count, so they
 * compare counts taken before and after an action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Text;
using System.Threading;
using MISAREN.DCOM.Business;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.XMLStreamUI;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.ISTUserManagement;
using MISAREN.DCOM.Remoting;
using MISAREN.DCOM.XMLStreamUI;
using MISAREN.Log;
using Xunit;

namespace DCOM.Tests
{
  /// <summary>Terminal requests through RemotingServer, serial numbers and the XML stream users.</summary>
  public class TerminalRequestsTests : IDisposable
  {
    /// <summary>
    /// Static because xUnit makes a new instance for each test; the window is wired only once per
    /// process.
    /// </summary>
    private static bool wired;
    private readonly string dir;
    /// <summary>
    /// Every test shares this one singleton, so the constructor resets the fields the tests depend
    /// on.
    /// </summary>
    private readonly ConfigInfoXML config = ConfigInfoXML.GetInstance();

    public TerminalRequestsTests()
    {
      dir = Path.Combine(Path.GetTempPath(), "term-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      // Set first, so any save during the test writes into this test's folder.
      ConfigInfoXML.ConfigFilePath = Path.Combine(dir, "DCOMConfig.xml");
      // a folder that stays: ctlDCOM, made once per process, keeps its thread log files in it
      config.LogFileDir = Path.Combine(Path.GetTempPath(), "dcom-term-log");
      Directory.CreateDirectory(config.LogFileDir);
      config.BizFileBaseDir = Path.Combine(dir, "Data");
      config.AnnounceFileBaseDir = Path.Combine(dir, "Announce");
      // With all three counters at 0, each test's first number is 0000000001.
      config.ZJSXLSNum = config.XMLSXLSNum = config.XMLStreamLSNum = 0;
      // Off unless a test turns it on, as XmlStreamUserLogsInAndItsDataIsLogged does.
      config.IsLogXMLData = false;
      if (!wired)
      {
        // as frmDCOM does before InitialDCOMSystem
        ctlDCOM.GetInstance().UiInterface = new FakeWindow();
        ctlDCOM.GetInstance().SetInteractiveInterface();
        wired = true;
      }
    }

    public void Dispose()
    {
      // Quit is called even when the test never started the server.
      XMLStreamServer.GetInstance().Quit();
      try { Directory.Delete(dir, true); } catch (IOException) { }
    }

    private string todaysLog()
    {
      // No log yet gives an empty string, so count returns 0.
      if (!File.Exists(config.LogFilePath)) return "";
      // Shared read, so the logger can go on appending while the test reads.
      using (StreamReader r = new StreamReader(new FileStream(config.LogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
        return r.ReadToEnd();
    }

    private int count(string _part)
    {
      string log = todaysLog();
      int n = 0;
      // Searching again from i + 1 counts overlapping occurrences, and counts occurrences rather
      // than lines: "aa" in "aaa" gives 2.
      for (int i = log.IndexOf(_part); i >= 0; i = log.IndexOf(_part, i + 1))
        n++;
      return n;
    }

    [Fact]
    public void TerminalGetsSerialNumbersOverRemoting()
    {
      int port = TestPorts.Free();
      IDictionary props = new Hashtable();
      props["name"] = "term-tests";
      props["port"] = port;
      props["bindTo"] = "127.0.0.1";
      TcpChannel channel = new TcpChannel(props, null, null);
      ChannelServices.RegisterChannel(channel, false);
      try
      {
        // SingleCall makes a new RemotingServer for every call, so numbers that continue from call
        // to call show the counter is kept outside the object.
        RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemotingServer), "TermTestsService", WellKnownObjectMode.SingleCall);
        IRemotingService service = (IRemotingService)Activator.GetObject(typeof(IRemotingService),
          "tcp://127.0.0.1:" + port + "/TermTestsService");

        // Numbers are ten digits with zero padding.
        Assert.Equal("0000000001", service.GetLSNum(DCOM_DB_TYPE.DCOM_DB_ZJSX));
        // The XMLSX counter runs on its own: its segment starts at 1 while ZJSX goes on to 2.
        Assert.Equal(new List<string> { "0000000001", "0000000002", "0000000003" },
          service.GetLSNumSeg(DCOM_DB_TYPE.DCOM_DB_XMLSX, 3));
        Assert.Equal("0000000002", service.GetLSNum(DCOM_DB_TYPE.DCOM_DB_ZJSX));
      }
      finally
      {
        // Unregistering frees the port and the channel name "term-tests" for the next test that
        // registers them.
        ChannelServices.UnregisterChannel(channel);
      }
    }

    [Fact]
    public void SerialNumbersContinueAfterTheSettingsAreReloaded()
    {
      RemotingServer service = new RemotingServer();
      // This takes numbers 1 to 5.
      service.GetLSNumSeg(DCOM_DB_TYPE.DCOM_DB_XMLSTREAM, 5);
      config.XMLStreamLSNum = 0; // as a restarted gateway before LoadConfig

      string reason = "";
      // LoadEx must bring the XML stream counter back to 5, so the next number is 0000000006.
      // ZJSX, untouched, still starts at 1.
      Assert.True(config.LoadEx(ref reason), reason);
      Assert.Equal("0000000006", service.GetLSNum(DCOM_DB_TYPE.DCOM_DB_XMLSTREAM));
      Assert.Equal("0000000001", service.GetLSNum(DCOM_DB_TYPE.DCOM_DB_ZJSX));
    }

    [Fact]
    public void SerialNumbersAreUniqueAcrossThreads()
    {
      RemotingServer service = new RemotingServer();
      List<string> all = new List<string>();
      Thread[] threads = new Thread[4];
      for (int i = 0; i < threads.Length; i++)
      {
        // Four threads times 25 calls gives 100 numbers.
        threads[i] = new Thread(() =>
        {
          for (int n = 0; n < 25; n++)
          {
            string num = service.GetLSNum(DCOM_DB_TYPE.DCOM_DB_ZJSX);
            lock (all) all.Add(num);
          }
        });
        threads[i].Start();
      }
      foreach (Thread t in threads)
        Assert.True(t.Join(30000));
      // No number is handed out twice, and the counter ends exactly at 100.
      Assert.Equal(100, new HashSet<string>(all).Count);
      Assert.Equal(100, config.ZJSXLSNum);
    }

    [Fact]
    public void TerminalUserLogsInAgainstTheUserConfiguration()
    {
      UserDataSet users = new UserDataSet();
      // The table uses ISTUserCfg's own table and column names, as its login check expects.
      DataTable table = users.Tables.Add(ISTUserCfg.UserTableName);
      table.Columns.Add(ISTUserCfg.UserNameColumn);
      table.Columns.Add(ISTUserCfg.PasswordColumn);
      table.Rows.Add("teller1", "pw1");
      ISTUserCfg.Save(users);
      RemotingServer service = new RemotingServer();

      // A wrong password and an unknown user both fail, and a failed login does not count as
      // logged in.
      Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_FAIL, service.UserLogin("teller1", "wrong"));
      Assert.False(service.UserIsLogin("teller1"));
      Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_FAIL, service.UserLogin("nobody", "pw1"));

      Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_OK, service.UserLogin("teller1", "pw1"));
      Assert.True(service.UserIsLogin("teller1"));
      Assert.False(service.UserIsLogin("nobody"));
    }

    [Fact]
    public void TerminalListsTheDaysBizFiles()
    {
      DateTime day = new DateTime(2024, 3, 5);
      // The day's folder name uses the config's short date format, the name GetBizFileList is
      // expected to look up.
      string dayDir = Path.Combine(config.BizFileBaseDir, day.ToString(config.DateTimeFormatShortDate));
      Directory.CreateDirectory(dayDir);
      File.WriteAllText(Path.Combine(dayDir, "a.txt"), "abc");

      Dictionary<string, ISCPFileInfo> files;
      Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_OK, new RemotingServer().GetBizFileList(day, out files));
      Assert.Single(files);
    }

    [Fact]
    public void UploadLogWithoutLinkIsReportedNotThrown()
    {
      // With the link marked broken, the upload should log an InvalidOperationException instead of
      // throwing. The count is taken first because the log folder is shared with earlier tests.
      GlobalBuffer.GetInstance().ChangeCommStatus(COMMSTATUS.COMMSTATUS_BROKENLINK);
      int warned = count("InvalidOperationException");
      new RemotingServer().UploadLogToISCP("terminal log {x}");
      Assert.True(count("InvalidOperationException") > warned);
    }

    /// <summary>
    /// A line-based TCP client. The 10 s receive timeout makes a missing reply fail the test
    /// instead of hanging it, and UTF-8 without a BOM keeps stray bytes out of the first line.
    /// </summary>
    private class XmlClient : IDisposable
    {
      public readonly TcpClient Client;
      public readonly StreamReader Reader;
      public readonly StreamWriter Writer;

      public XmlClient(int _port)
      {
        Client = new TcpClient();
        Client.Connect(IPAddress.Loopback, _port);
        Client.ReceiveTimeout = 10000;
        Reader = new StreamReader(Client.GetStream(), Encoding.UTF8);
        Writer = new StreamWriter(Client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
      }

      public string Send(string _line)
      {
        Writer.WriteLine(_line);
        // ReadLine returns null once the server has closed the connection.
        return Reader.ReadLine();
      }

      public void Dispose() { Client.Close(); }
    }

    private int startXmlStream()
    {
      // A free port and one user whose password contains a space: "LOGIN xml1 p w" succeeds, while
      // "LOGIN xml1 p" is refused.
      config.XMLStreamPort = TestPorts.Free();
      config.Set_XMLSTRMUserInfo(new List<EtyXMLSTRMUIUser> { new EtyXMLSTRMUIUser { UserName = "xml1", Password = "p w" } });
      XMLStreamServer.GetInstance().Start();
      return config.XMLStreamPort;
    }

    private bool waitFor(Func<bool> _cond)
    {
      // Checks up to 100 times, 100 ms apart (about 10 s), and returns the final check.
      for (int i = 0; i < 100 && !_cond(); i++)
        Thread.Sleep(100);
      return _cond();
    }

    [Fact]
    public void XmlStreamUserLogsInAndItsDataIsLogged()
    {
      int port = startXmlStream();
      config.IsLogXMLData = true;
      using (XmlClient c = new XmlClient(port))
      {
        Assert.Equal("OK", c.Send("LOGIN xml1 p w"));
        string data = "<msg>" + Guid.NewGuid() + "</msg>";
        c.Writer.WriteLine(data);
        // The Guid makes the line unique, so no earlier test's log entry can match it.
        Assert.True(waitFor(() => todaysLog().Contains(data)));
      }
    }

    [Fact]
    public void XmlStreamDataIsNotLoggedWhenLoggingIsOff()
    {
      int port = startXmlStream();
      string quiet = "<msg>" + Guid.NewGuid() + "</msg>";
      // Waiting for one more disconnect line than before shows the server has handled the session
      // before the log is checked for the data.
      int gone = count("xml1已断开");
      using (XmlClient c = new XmlClient(port))
      {
        Assert.Equal("OK", c.Send("LOGIN xml1 p w"));
        c.Writer.WriteLine(quiet);
      }
      Assert.True(waitFor(() => count("xml1已断开") > gone));
      Assert.DoesNotContain(quiet, todaysLog());
    }

    [Fact]
    public void XmlStreamWrongPasswordIsRefused()
    {
      int port = startXmlStream();
      using (XmlClient c = new XmlClient(port))
      {
        Assert.StartsWith("ERR", c.Send("LOGIN xml1 p"));
        // After refusing the login the server closes the connection.
        Assert.Null(c.Reader.ReadLine());
      }
    }

    [Fact]
    public void KickOutAllUserClosesUsersAndQuitClosesThePort()
    {
      int port = startXmlStream();
      using (XmlClient c = new XmlClient(port))
      {
        Assert.Equal("OK", c.Send("LOGIN xml1 p w"));
        XMLStreamServer.GetInstance().KickOutAllUser();
        Assert.Null(c.Reader.ReadLine());
      }
      using (XmlClient c = new XmlClient(port))
        Assert.Equal("OK", c.Send("LOGIN xml1 p w"));

      XMLStreamServer.GetInstance().Quit();
      // After Quit nothing listens, so the connect throws.
      Assert.Throws<SocketException>(() => new XmlClient(port));
    }
  }
}
