/*
 * Checks that a backup station copies the main station's stores and settings over .NET Remoting,
 * and that each sync failure is logged once. station() starts each Station in its own AppDomain,
 * so each one has its own ConfigInfoXML singleton and statics. Serve publishes a station's
 * remoting services on a loopback TCP channel. Backup points SyncDCOMMainPCDataThread's static
 * proxies at that port, and Poll runs one pass of the sync. Assertions read the backup's files and
 * its log for the day under a per-test temp root. Dispose stops the channels, unloads the domains
 * and deletes the root. The last few tests run in the test's own domain and restore any singleton
 * setting they change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Text;
using System.Xml.Serialization;
using MISAREN.DCOM;
using MISAREN.DCOM.Business;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.ISTBIZ;
using MISAREN.DCOM.ISTConfig;
using MISAREN.DCOM.ISTUserManagement;
using MISAREN.DCOM.ISTVoucher;
using MISAREN.DCOM.Remoting;
using MISAREN.DCOM.SyncDCOMMainPC;
using Xunit;

namespace DCOM.Tests
{
  /// <summary>
  /// Main and backup stations: each station runs in its own AppDomain (its own settings, stores and
  /// statics) with its folder under a temp dir; the main serves on a free loopback port.
  /// </summary>
  public class StationSyncTests : IDisposable
  {
    /// <summary>One station inside its AppDomain.</summary>
    public class Station : MarshalByRefObject
    {
      /// <summary>
      /// The listening channel that Serve registers. A station that only ran Backup leaves it null,
      /// so Stop returns at once.
      /// </summary>
      TcpChannel channel;

      /// <summary>
      /// Sets the config file path before taking the singleton, then places the data and log
      /// folders under dir. The main address is always loopback, so a backup polls a main in the
      /// same process.
      /// </summary>
      void settings(string dir, bool isMain)
      {
        ConfigInfoXML.ConfigFilePath = Path.Combine(dir, "DCOMConfig.xml");
        ConfigInfoXML cfg = ConfigInfoXML.GetInstance();
        cfg.BizFileBaseDir = Path.Combine(dir, "Data");
        cfg.LogFileDir = Path.Combine(dir, "Log");
        cfg.IsDCOMMainPC = isMain;
        cfg.DCOMMainPCAddress = "127.0.0.1";
      }

      /// <summary>Serves as ctlDCOM.StartupRemotingServers does, on the given port instead of D-COM.Config's.</summary>
      public void Serve(string dir, int port, bool isMain)
      {
        ConfigInfoXML.ConfigFilePath = Path.Combine(dir, "DCOMConfig.xml");
        // settings runs after LoadConfig, so the folders, role and main address set here win over
        // whatever the loaded file holds.
        ctlDCOM.GetInstance().LoadConfig();
        settings(dir, isMain);
        // The channel listens only on loopback, on a port taken from TestPorts.Free by the caller.
        Hashtable props = new Hashtable { { "port", port }, { "bindTo", "127.0.0.1" } };
        channel = new TcpChannel(props, null, null);
        // False turns off channel security (ensureSecurity).
        ChannelServices.RegisterChannel(channel, false);
        // RemotingServer gets the controller's interface before its service is published.
        RemotingServer.CtlInterface = ctlDCOM.GetInstance().CtlInterface;
        RemotingServer.StartupRemotingServer();
        // Only a main publishes the voucher, config, user and biz services. A station served with
        // isMain false offers just the IRemotingService, and that is what
        // BackupAddressIsRefusedAndLoggedOnce polls.
        if (isMain)
        {
          ISTManageVoucher.StartupRemotingServer();
          ISTCfg.StartupRemotingServer();
          ISTUserCfg.StartupRemotingServer();
          ISTManageBIZ.StartupRemotingServer();
        }
      }

      /// <summary>What the dialog does when a setting is saved.</summary>
      public void SaveSendRate(int rate)
      {
        // Save writes to the ConfigFilePath set in Serve, which is the main's DCOMConfig.xml, so
        // the backup's next poll can pull the new rate.
        ConfigInfoXML.GetInstance().SendRate = rate;
        ConfigInfoXML.GetInstance().Save();
      }

      /// <summary>The remote objects as SyncDCOMMainPCDataThread.StartupThread makes them, on the main's port.</summary>
      public void Backup(string dir, int mainPort, bool oldMain)
      {
        // The folder must exist before Save writes DCOMConfig.xml into it.
        settings(dir, false);
        Directory.CreateDirectory(dir);
        ConfigInfoXML.GetInstance().Save();
        // A client-only channel: the backup listens on nothing, so its channel field stays null.
        ChannelServices.RegisterChannel(new TcpClientChannel(), false);
        string url = "tcp://127.0.0.1:" + mainPort + "/";
        // With oldMain the service proxy is a local OldMain, so the version check runs with no
        // server; the other three proxies still point at mainPort. Activator.GetObject only builds
        // a proxy and does not connect until the first call.
        SyncDCOMMainPCDataThread.r_service = oldMain ? new OldMain() : (IRemotingService)Activator.GetObject(typeof(IRemotingService), url + "IRemotingService");
        SyncDCOMMainPCDataThread.r_istCfg = (IISTCfg)Activator.GetObject(typeof(IISTCfg), url + "IISTCfg");
        SyncDCOMMainPCDataThread.r_voucher = (IVoucher)Activator.GetObject(typeof(IVoucher), url + "IVoucher");
        SyncDCOMMainPCDataThread.r_biz = (IBIZ)Activator.GetObject(typeof(IBIZ), url + "IBIZ");
      }

      /// <summary>One pass of the sync thread's loop.</summary>
      public void Poll()
      {
        // syncProc_Elapsed is private and static and takes no arguments, hence reflection and
        // Invoke(null, null).
        typeof(SyncDCOMMainPCDataThread).GetMethod("syncProc_Elapsed", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
      }

      public void Stop()
      {
        // Stations set up only by Backup have no channel to stop.
        if (channel == null) return;
        // Listening stops before the channel is unregistered, which frees the port.
        channel.StopListening(null);
        ChannelServices.UnregisterChannel(channel);
      }
    }

    /// <summary>A main station of a version before 20180315.</summary>
    public class OldMain : RemotingServer, IRemotingService
    {
      /// <summary>
      /// TestService succeeds with the local time, so the backup gets past the connection test and
      /// reaches the version check. The version returned is below the threshold that
      /// OldMainVersionIsLoggedOnce expects to see logged.
      /// </summary>
      RSERV_ERR_TYPE IRemotingService.TestService(out DateTime _now) { _now = DateTime.Now; return RSERV_ERR_TYPE.RSERV_ERR_OK; }
      string IRemotingService.GetISCPLoginMainExeVer() { return "20170101"; }
    }

    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own fresh root and
    /// stations in different tests share no files.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "stationsync-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Dispose uses these records to stop every station and unload every domain.
    /// </summary>
    readonly List<AppDomain> domains = new List<AppDomain>();
    readonly List<Station> stations = new List<Station>();

    string mainDir { get { return Path.Combine(root, "main"); } }
    string backupDir { get { return Path.Combine(root, "backup"); } }
    /// <summary>
    /// Data/IST matches the BizFileBaseDir of dir/Data that settings gives each station.
    /// </summary>
    string mainIST(string name) { return Path.Combine(mainDir, "Data", "IST", name); }
    string backupIST(string name) { return Path.Combine(backupDir, "Data", "IST", name); }

    Station station()
    {
      AppDomainSetup setup = new AppDomainSetup();
      // The new domain loads assemblies from the test assembly's folder. CodeBase is a URI, hence
      // Uri.LocalPath.
      setup.ApplicationBase = Path.GetDirectoryName(new Uri(typeof(Station).Assembly.CodeBase).LocalPath);
      // The list count makes each domain name unique: station0, station1 and so on.
      AppDomain d = AppDomain.CreateDomain("station" + domains.Count, null, setup);
      domains.Add(d);
      // Station derives from MarshalByRefObject, so this returns a proxy, and every call runs
      // inside the station's domain with that domain's statics.
      Station s = (Station)d.CreateInstanceAndUnwrap(typeof(Station).Assembly.FullName, typeof(Station).FullName);
      stations.Add(s);
      return s;
    }

    int logCount(string text)
    {
      // Builds today's log name by putting yyyyMMdd in place of the wildcard in IscpLogWildName.
      // Matching lines are counted, not occurrences, and a missing file counts 0.
      string log = Path.Combine(backupDir, "Log", ConfigInfoXML.IscpLogWildName.Replace("*", DateTime.Now.ToString("yyyyMMdd")));
      return File.Exists(log) ? File.ReadAllLines(log).Count(l => l.Contains(text)) : 0;
    }

    static void writeDataSet(string file, string table, string column, object value)
    {
      DataSet ds = new DataSet();
      // The column takes the value's runtime type, so an int written here reads back as an int and
      // Assert.Equal(1, ...) compares like with like.
      ds.Tables.Add(table).Columns.Add(column, value.GetType());
      ds.Tables[0].Rows.Add(value);
      Directory.CreateDirectory(Path.GetDirectoryName(file));
      // WriteSchema stores the table and column types, which ReadSchema in readDataSet needs to
      // rebuild them.
      ds.WriteXml(file, XmlWriteMode.WriteSchema);
    }

    static object readDataSet(string file, string table, string column)
    {
      DataSet ds = new DataSet();
      ds.ReadXml(file, XmlReadMode.ReadSchema);
      return ds.Tables[table].Rows[0][column];
    }

    static ConfigInfoXML readSettings(string dir)
    {
      // Deserializes the file directly, because the singleton in the test's domain is not the
      // backup's.
      using (FileStream fs = File.OpenRead(Path.Combine(dir, "DCOMConfig.xml")))
        return (ConfigInfoXML)new XmlSerializer(typeof(ConfigInfoXML)).Deserialize(fs);
    }

    public void Dispose()
    {
      // Stations are stopped through their proxies before the domains are unloaded, while those
      // proxies still reach them.
      foreach (Station s in stations) s.Stop();
      foreach (AppDomain d in domains) AppDomain.Unload(d);
      // A delete that fails with IOException is ignored, so cleanup cannot fail the test.
      try { Directory.Delete(root, true); } catch (IOException) { }
    }

    /// <summary>The main's stores and settings, then a main and a backup station.</summary>
    (Station main, Station backup) twoStations()
    {
      // BIZ must exist before B1.xml is written with File.WriteAllText; writeDataSet creates its
      // own folders.
      Directory.CreateDirectory(mainIST("BIZ"));
      File.WriteAllText(mainIST("AccountCfg.xml"), "<Cfg><Step><Type>Other</Type><A>true</A></Step></Cfg>");
      writeDataSet(mainIST(Path.Combine("User", "UserDataSet.xml")), "User", "UserName", "u1");
      writeDataSet(mainIST("RTGSCfg.xml"), "RTGS", "Bank", "b1");
      writeDataSet(mainIST("Voucher.xml"), "Voucher", "State", 1);
      File.WriteAllText(mainIST(Path.Combine("BIZ", "B1.xml")), "<biz>1</biz>");
      // The values 7, the second server address, user x1 and rate 5 are the ones
      // BackupPullsEveryKindFromTheMain later looks for in the backup's settings.
      ConfigInfoXML cfg = new ConfigInfoXML();
      cfg.ZJSXLSNum = 7;
      cfg.ServerIPAddress = new List<string> { "127.0.0.1", "127.0.0.2" };
      cfg.XMLStreamUsers.Add(new MISAREN.DCOM.Entity.XMLStreamUI.EtyXMLSTRMUIUser { UserName = "x1", Password = "p" });
      cfg.SendRate = 5;
      // Written before Serve, so the main's LoadConfig reads it.
      using (FileStream fs = File.Create(Path.Combine(mainDir, "DCOMConfig.xml")))
        new XmlSerializer(typeof(ConfigInfoXML)).Serialize(fs, cfg);

      // Free releases the port after reading it, so Serve can bind it next.
      int port = TestPorts.Free();
      Station main = station();
      main.Serve(mainDir, port, true);
      Station backup = station();
      backup.Backup(backupDir, port, false);
      return (main, backup);
    }

    [Fact]
    public void BackupPullsEveryKindFromTheMain()
    {
      var (main, backup) = twoStations();
      // A single poll is expected to pull all six kinds of data: account config, users, RTGS,
      // vouchers, biz files and settings.
      backup.Poll();

      Assert.Equal(1, logCount("连接D-COM网关主用机器数据成功"));
      Assert.Equal(File.ReadAllText(mainIST("AccountCfg.xml")), File.ReadAllText(backupIST("AccountCfg.xml")));
      Assert.Equal("u1", readDataSet(backupIST(Path.Combine("User", "UserDataSet.xml")), "User", "UserName"));
      Assert.Equal("b1", readDataSet(backupIST("RTGSCfg.xml"), "RTGS", "Bank"));
      Assert.Equal(1, readDataSet(backupIST("Voucher.xml"), "Voucher", "State"));
      Assert.Equal("<biz>1</biz>", File.ReadAllText(backupIST(Path.Combine("BIZ", "B1.xml"))));
      ConfigInfoXML cfg = readSettings(backupDir);
      Assert.Equal(7, cfg.ZJSXLSNum);
      Assert.Contains("127.0.0.2", cfg.ServerIPAddress);
      Assert.Equal("x1", cfg.XMLStreamUsers.Single().UserName);
      Assert.Equal(5, cfg.SendRate);
      // The pulled settings carry the main's values, yet the backup stays a backup.
      Assert.False(cfg.IsDCOMMainPC);
    }

    [Fact]
    public void OnlyWhatChangedOnTheMainIsPulledAgain()
    {
      var (main, backup) = twoStations();
      backup.Poll();
      // A second poll with nothing changed still leaves one account-config sync line, so an
      // unchanged store is not pulled again.
      backup.Poll();
      Assert.Equal(1, logCount("开始同步D-COM网关主用机器(IP地址:127.0.0.1)资金账户配置数据"));

      File.WriteAllText(mainIST(Path.Combine("BIZ", "B1.xml")), "<biz>2</biz>");
      File.WriteAllText(mainIST(Path.Combine("BIZ", "B2.xml")), "<biz>new</biz>");
      // Saved through the main's own domain, as the settings dialog would do it.
      main.SaveSendRate(9);
      backup.Poll();

      Assert.Equal("<biz>2</biz>", File.ReadAllText(backupIST(Path.Combine("BIZ", "B1.xml"))));
      Assert.Equal("<biz>new</biz>", File.ReadAllText(backupIST(Path.Combine("BIZ", "B2.xml"))));
      Assert.Equal(9, readSettings(backupDir).SendRate);
      // Pulling the changed biz files and settings does not pull the unchanged account config
      // again.
      Assert.Equal(1, logCount("开始同步D-COM网关主用机器(IP地址:127.0.0.1)资金账户配置数据"));
      Assert.Equal(1, logCount("连接D-COM网关主用机器数据成功"));
    }

    [Fact]
    public void WhatTheBackupFailedToStoreIsPulledAtTheNextPoll()
    {
      var (main, backup) = twoStations();
      // the backup cannot write these two stores (a folder stands in their place)
      Directory.CreateDirectory(backupIST("AccountCfg.xml"));
      Directory.CreateDirectory(backupIST(Path.Combine("BIZ", "B1.xml")));
      backup.Poll();
      // The account-config failure is logged after the first poll.
      Assert.Equal(1, logCount("资金账户配置数据失败！原因:"));
      // With the folder gone, the next poll retries the store it failed to write.
      Directory.Delete(backupIST("AccountCfg.xml"));
      backup.Poll();
      Assert.Equal(File.ReadAllText(mainIST("AccountCfg.xml")), File.ReadAllText(backupIST("AccountCfg.xml")));
      // B1 failed at both polls, because its folder was still there, yet its failure is logged
      // only once.
      Assert.Equal(1, logCount("B1业务(XML指令)上行指令缓存数据失败！原因:"));
      Directory.Delete(backupIST(Path.Combine("BIZ", "B1.xml")));
      backup.Poll();
      Assert.Equal("<biz>1</biz>", File.ReadAllText(backupIST(Path.Combine("BIZ", "B1.xml"))));
    }

    [Fact]
    public void MainNotRunningIsLoggedOnce()
    {
      Station backup = station();
      // Nothing listens on this port.
      backup.Backup(backupDir, TestPorts.Free(), false);
      backup.Poll();
      backup.Poll();
      // Mono's channel throws RemotingException("Connection refused") where .NET throws SocketException.
      Assert.Equal(1, logCount("(IP地址:127.0.0.1),原因:Connection refused"));
    }

    [Fact]
    public void BackupAddressIsRefusedAndLoggedOnce()
    {
      int port = TestPorts.Free();
      // A station served as a non-main answers IRemotingService, and the backup is expected to
      // refuse it as another backup.
      station().Serve(Path.Combine(root, "other-backup"), port, false);
      Station backup = station();
      backup.Backup(backupDir, port, false);
      backup.Poll();
      backup.Poll();
      Assert.Equal(1, logCount("原因:不可以登录到D-COM网关备用机器"));
    }

    [Fact]
    public void OldMainVersionIsLoggedOnce()
    {
      Station backup = station();
      // OldMain answers locally; the free port only matters to the three other proxies.
      backup.Backup(backupDir, TestPorts.Free(), true);
      backup.Poll();
      backup.Poll();
      Assert.Equal(1, logCount("版本(版本号:20170101)为20180315之前的旧版本"));
    }

    [Fact]
    public void MainVersionIsTheBuildDate()
    {
      // Runs in the test's own domain, which is marked as main before the version is asked for.
      ConfigInfoXML.GetInstance().IsDCOMMainPC = true;
      string ver = new RemotingServer().GetISCPLoginMainExeVer();
      // The version is parsed as a number and compared with the threshold; ver is the message
      // shown on failure.
      Assert.True(long.Parse(ver) >= 20180315, ver);
    }

    [Fact]
    public void SetLocalTimeReportsWhyItDidNot()
    {
      ConfigInfoXML cfg = ConfigInfoXML.GetInstance();
      string logDir = cfg.LogFileDir;
      // Sends the log into the backup folder so logCount can find it. The finally block restores
      // the setting, because the singleton outlives this test.
      cfg.LogFileDir = Path.Combine(backupDir, "Log");
      try
      {
        // The test expects the failed time change to be logged with a reason rather than thrown.
        ConvFunc.SetLocalTime("2018-03-15");
        Assert.Equal(1, logCount("设置系统时间(2018-03-15)失败，原因:"));
      }
      finally { cfg.LogFileDir = logDir; }
    }

    [Fact]
    public void UserConfigZipAuthListAndEKeyGoToTheUserStore()
    {
      ConfigInfoXML cfg = ConfigInfoXML.GetInstance();
      string dataDir = cfg.BizFileBaseDir;
      // The user store goes under this test's root; finally restores the folder the singleton had
      // before.
      cfg.BizFileBaseDir = Path.Combine(root, "Data");
      Directory.CreateDirectory(cfg.BizFileBaseDir);
      try
      {
        foreach (string user in new[] { "u1", "u2" })
        {
          string src = Path.Combine(root, "zip-" + user);
          writeDataSet(Path.Combine(src, "UserDataSet.xml"), "User", "UserName", user);
          string zip = Path.Combine(root, user + ".zip");
          ZipFile.CreateFromDirectory(src, zip);
          // ConfigFilePath is set by reflection to each zip in turn before UpdateConfigFile reads
          // it.
          typeof(FileTaskManager).GetProperty("ConfigFilePath").SetValue(FileTaskManager.GetInstance(), zip, null);
          ISTUserCfg.UpdateConfigFile();
        }
        // After the second update only u2 is in the table, so the second zip replaced the first.
        Assert.Equal("u2", ISTUserCfg.GetUserDataSet().Tables["User"].Rows[0]["UserName"]);

        string auth = Path.Combine(root, "AUTHLIST.XML");
        writeDataSet(auth, "Auth", "UserName", "u2");
        typeof(FileTaskManager).GetProperty("AuthListFilePath").SetValue(FileTaskManager.GetInstance(), auth, null);
        ISTUserCfg.UpdateAuthList();
        Assert.Equal("u2", ISTUserCfg.GetUserDataSet().Tables["Auth"].Rows[0]["UserName"]);

        ISTUserCfg.UpdateISTEkeyCfg(true);
        DateTime old = new DateTime(2020, 1, 1);
        // The file is backdated so the test can tell whether the next call rewrites it.
        File.SetLastWriteTime(ISTUserCfg.UserDataFile, old);
        ISTUserCfg.UpdateISTEkeyCfg(true);
        // Asking again for the value already stored leaves the file's write time unchanged.
        Assert.Equal(old, File.GetLastWriteTime(ISTUserCfg.UserDataFile));
        ISTUserCfg.UpdateISTEkeyCfg(false);
        Assert.Equal(false, ISTUserCfg.GetUserDataSet().Tables["EKeyCfg"].Rows[0]["UseEKey"]);
        Assert.Equal("u2", ISTUserCfg.GetUserDataSet().Tables["User"].Rows[0]["UserName"]);
      }
      finally { cfg.BizFileBaseDir = dataDir; }
    }
  }
}
