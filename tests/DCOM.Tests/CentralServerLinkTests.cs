/*
 * Drives the gateway's login, downloads, uploads and log-off against an IscpServer.Server
 * listening on a free loopback port, and reads the outcome through a FakeWindow that collects UI
 * messages and flags. The constructor points the process-wide ConfigInfoXML at a fresh temp tree,
 * and wires ctlDCOM, IscpLogin and FileTaskManager to the same window and control interface. It
 * then seeds the server's user file and dated folders before starting the server. Dispose logs off
 * if linked, waits for the disconnect, stops the server and closes any active file task before
 * deleting the tree. Checks poll through Wait because the gateway works on its own threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MISAREN.DCOM;
using MISAREN.DCOM.Business;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.WanM;
using MISAREN.Log;
using Xunit;

/// <summary>The gateway's link to the central server, run against the IscpServer stand-in on a free loopback port.</summary>
public class CentralServerLinkTests : IDisposable
{
  /// <summary>
  /// One window serves every test because the singletons keep whatever reference they were given;
  /// the constructor resets its state instead of replacing it.
  /// </summary>
  static readonly FakeWindow ui = new FakeWindow();
  /// <summary>
  /// Static, so SetInteractiveInterface and WanMCommProxy.Init run once per process rather than
  /// once per test instance.
  /// </summary>
  static bool wired;
  readonly string root = Path.Combine(Path.GetTempPath(), "dcom-link-" + Guid.NewGuid().ToString("N"));
  readonly string serverRoot, today;
  readonly ConfigInfoXML config = ConfigInfoXML.GetInstance();
  readonly CTLInterface ctl;
  IscpServer.Server server;
  readonly int port = TestPorts.Free();
  /// <summary>
  /// Fixed time stamped on every seeded server file, so a download's local write time can be
  /// compared for equality.
  /// </summary>
  static readonly DateTime fileTime = new DateTime(2024, 3, 5, 6, 7, 8);

  public CentralServerLinkTests()
  {
    serverRoot = Path.Combine(root, "server");
    Directory.CreateDirectory(root);
    // The log folder lies outside root, so Dispose leaves it in place.
    config.LogFileDir = Path.Combine(Path.GetTempPath(), "dcom-link-log");
    Directory.CreateDirectory(config.LogFileDir);
    config.BizFileBaseDir = Path.Combine(root, "Data");
    config.AnnounceFileBaseDir = Path.Combine(root, "Announce");
    config.AutoUploadFileDir = Path.Combine(root, "Upload");
    config.UserName = "dcom";
    config.AutoDnldMDTypeFile = false;
    config.ServerPort = port;
    config.CurrentIPAddress = "127.0.0.1";
    config.ServerIPAddress = new List<string> { "127.0.0.1" };
    ctl = ctlDCOM.GetInstance().CtlInterface;
    ctlDCOM.GetInstance().UiInterface = ui;
    if (!wired)
    {
      ctlDCOM.GetInstance().SetInteractiveInterface();
      WanMCommProxy.GetInstance().Init();
      wired = true;
    }
    IscpLogin.GetInstance().UiInterface = ui;
    IscpLogin.GetInstance().CtlInterface = ctl;
    FileTaskManager.GetInstance().UIInterface = ui;
    FileTaskManager.GetInstance().CtlInterface = ctl;
    // With these types, the tests expect b.ann in the announce folder, and c.md held back unless
    // it is asked for or AutoDnldMDTypeFile is set.
    TypeInfo types = new TypeInfo();
    types.AnnounceTypes.Add("ANN");
    types.MDTypes.Add("MD");
    FileTaskManager.GetInstance().TypeInfo = types;
    // ListCount -1 means no day list has been shown yet; Login waits for it to become 0 or more.
    lock (ui.Messages) ui.Messages.Clear();
    ui.ListCount = -1; ui.LinkOK = false; ui.TimeUpdated = false;

    today = DateTime.Today.ToString("yyyyMMdd");
    // The server reads one user=password pair per line, which is what the tests log in with.
    File.WriteAllText(Path.Combine(root, "users.txt"), "dcom=secret\n");
    // Today's folder gets three files, so the shown list counts 3. old.dat lies three days back
    // and comes only through DownloadOutdatedFile, and USERCONFIG.ZIP sits at the server root
    // (empty date part).
    ServerFile(today, "a.dat", new string('a', 200000));
    ServerFile(today, "b.ann", "notice");
    ServerFile(today, "c.md", "manual");
    ServerFile(DateTime.Today.AddDays(-3).ToString("yyyyMMdd"), "old.dat", "old");
    ServerFile("", "USERCONFIG.ZIP", "cfg");
    server = StartServer();
  }

  public void Dispose()
  {
    // Log-off is only asked for when a link exists; the following Wait then holds until the proxy
    // reports no connection.
    if (COMMSTATUS.COMMSTATUS_LINKOK == GlobalBuffer.GetInstance().CommStatus)
      ctl.LogOffFromISCP(true);
    Wait(() => !WanMCommProxy.GetInstance().IsConnected);
    server.Dispose();
    FileTaskManager.GetInstance().DeactiveFileTask(); // a file left open by a log-off is closed before its folder goes
    try { Directory.Delete(root, true); } catch (IOException) { }
  }

  IscpServer.Server StartServer()
  {
    IscpServer.Server s = new IscpServer.Server((ushort)port, Path.Combine(root, "users.txt"), serverRoot);
    s.Out = TextWriter.Null;
    Assert.True(s.Start());
    return s;
  }

  void ServerFile(string _date, string _name, string _text)
  {
    string dir = Path.Combine(serverRoot, _date);
    Directory.CreateDirectory(dir);
    File.WriteAllText(Path.Combine(dir, _name), _text);
    File.SetLastWriteTime(Path.Combine(dir, _name), fileTime);
  }

  static bool Wait(Func<bool> _cond)
  {
    // Gives up after 15 seconds and returns false instead of throwing, so the caller's Assert
    // reports the failure.
    DateTime end = DateTime.Now.AddSeconds(15);
    while (!_cond())
    {
      if (DateTime.Now > end) return false;
      Thread.Sleep(50);
    }
    return true;
  }

  string Local(string _baseDir, DateTime _date, string _name)
  {
    // Mirrors the gateway's local layout: base folder, then the date in the configured short
    // format, then the file name.
    return Path.Combine(Path.Combine(_baseDir, _date.ToString(config.DateTimeFormatShortDate)), _name);
  }

  // Mono may still count a just-closed handle of the file (its time was set right before), so a read is retried.
  static string Read(string _path)
  {
    string text = null;
    Wait(() => { try { text = File.ReadAllText(_path); return true; } catch (IOException) { return false; } });
    return text;
  }

  void Login()
  {
    ctl.LoginToISCP("dcom", "secret", "");
    // The failure text carries every collected UI message, to show where the login stopped.
    Assert.True(Wait(() => ui.LinkOK && ui.ListCount >= 0), "no link: " + string.Join(" | ", ui.Messages));
  }

  [Fact]
  public void LoginMarksLinkOKWithServerTimeAndShowsDayList()
  {
    DateTime before = DateTime.Now;
    Login();
    Assert.Equal(COMMSTATUS.COMMSTATUS_LINKOK, GlobalBuffer.GetInstance().CommStatus);
    Assert.True(Wait(() => ui.TimeUpdated));
    // The service time comes from the server's clock, so it must fall between the start of the
    // test and now, with a second of slack on each side.
    Assert.InRange(IscpLogin.GetInstance().ServiceTime, before.AddSeconds(-1), DateTime.Now.AddSeconds(1));
    Assert.Equal(3, ui.ListCount);
    Assert.DoesNotContain("Stopped", RecvMsgThread.GetThreadState());
  }

  [Fact]
  public void WrongPasswordEndsInMessageWithButtonsBack()
  {
    ui.ConnectEnabled = false;
    ctl.LoginToISCP("dcom", "wrong", "");
    Assert.True(Wait(() => ui.Said("用户名或密码错误")));
    Assert.True(Wait(() => ui.ConnectEnabled));
    Assert.NotEqual(COMMSTATUS.COMMSTATUS_LINKOK, GlobalBuffer.GetInstance().CommStatus);
  }

  [Fact]
  public void NoServerAtAnyAddressEndsInMessage()
  {
    // A fresh free port where nothing listens, so every configured address fails.
    config.ServerPort = TestPorts.Free();
    ui.ConnectEnabled = false;
    ctl.LoginToISCP("dcom", "secret", "");
    Assert.True(Wait(() => ui.Said("无法连接到任何一个中心服务器地址")));
    Assert.True(ui.ConnectEnabled);
  }

  [Fact]
  public void FailedAddressMovesToNextOfList()
  {
    config.CurrentIPAddress = "127.0.0.2";
    config.ServerIPAddress = new List<string> { "127.0.0.2", "127.0.0.1" };
    Login();
    Assert.Equal("127.0.0.1", config.CurrentIPAddress);
  }

  [Fact]
  public void LogOffStopsThreadsAndResetsButtons()
  {
    Login();
    ctl.LogOffFromISCP(true);
    Assert.True(Wait(() => ui.ConnectEnabled && !ui.LinkOK));
    Assert.Equal(COMMSTATUS.COMMSTATUS_BROKENLINK, GlobalBuffer.GetInstance().CommStatus);
    Assert.Contains("Stopped", RecvMsgThread.GetThreadState());
    Assert.Contains("Stopped", SendFileDataThread.GetThreadState());
  }

  [Fact]
  public void ServerGoingAwayBreaksLinkAndStopsThreads()
  {
    Login();
    // The server is dropped while linked. A new one is started at the end, so Dispose has a
    // running server to stop.
    server.Dispose();
    Assert.True(Wait(() => !ui.LinkOK));
    Assert.Equal(COMMSTATUS.COMMSTATUS_BROKENLINK, GlobalBuffer.GetInstance().CommStatus);
    Assert.True(Wait(() => RecvMsgThread.GetThreadState().Contains("Stopped") && SendFileDataThread.GetThreadState().Contains("Stopped")));
    // -1 means no file task is active after the break.
    Assert.Equal(-1, FileTaskManager.GetInstance().ActiveFileId);
    server = StartServer();
  }

  [Fact]
  public void DayFilesGoToTheirDateFolderWithServerFileTime()
  {
    Login();
    string data = Local(config.BizFileBaseDir, DateTime.Today, "a.dat");
    string ann = Local(config.AnnounceFileBaseDir, DateTime.Today, "b.ann");
    // Ids 1 and 2 are today's a.dat and b.ann; 100 means fully received.
    Assert.True(Wait(() => ctl.GetFileTransPercent(1) == 100 && ctl.GetFileTransPercent(2) == 100));
    Assert.Equal(200000, new FileInfo(data).Length);
    Assert.Equal(fileTime, File.GetLastWriteTime(data));
    Assert.Equal("notice", Read(ann));
  }

  // The server's file keeps the time the disk gave it (finer than a copy's, which Mono sets to the microsecond).
  [Fact]
  public void FileAlreadyHereIsNotFetchedAgainAtNextLogin()
  {
    // d.dat is not given fileTime, so it keeps the disk's time. The second login must find the
    // local copy matching and skip the download.
    File.WriteAllText(Path.Combine(serverRoot, today, "d.dat"), "new");
    Login();
    Assert.True(Wait(() => ui.Said("文件d.dat下载完成")));
    ctl.LogOffFromISCP(true);
    Assert.True(Wait(() => ui.ConnectEnabled && !ui.LinkOK));
    lock (ui.Messages) ui.Messages.Clear();
    // ListCount is reset so the second Login waits for the fresh list, and the 500 ms pause leaves
    // room for any download that would wrongly start.
    ui.ListCount = -1;
    Login();
    Thread.Sleep(500);
    Assert.False(ui.Said("文件d.dat下载完成"));
  }

  [Fact]
  public void MDTypeFileWaitsUntilAskedFor()
  {
    Login();
    string md = Local(config.BizFileBaseDir, DateTime.Today, "c.md");
    // Waiting for id 2 lets the automatic downloads finish first, so c.md (id 3) staying at 0
    // shows it was held back.
    Assert.True(Wait(() => ctl.GetFileTransPercent(2) == 100));
    Thread.Sleep(300);
    Assert.False(File.Exists(md));
    Assert.Equal(0, ctl.GetFileTransPercent(3));
    // An id outside the day list is refused with NOTFOUND.
    Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_NOTFOUND, ctl.DownloadManualDnldTypeFile(99));
    Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_OK, ctl.DownloadManualDnldTypeFile(3));
    Assert.True(Wait(() => ctl.GetFileTransPercent(3) == 100));
    Assert.Equal("manual", Read(md));
  }

  [Fact]
  public void AutoDownloadTakesMDTypeFilesToo()
  {
    config.AutoDnldMDTypeFile = true;
    Login();
    Assert.True(Wait(() => ctl.GetFileTransPercent(3) == 100));
  }

  [Fact]
  public void OutdatedFileGoesToItsOwnDateFolder()
  {
    Login();
    DateTime old = DateTime.Today.AddDays(-3);
    Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_OK, ctl.DownloadOutdatedFile(old, "old.dat", 7));
    string path = Local(config.BizFileBaseDir, old, "old.dat");
    Assert.True(Wait(() => File.Exists(path) && File.GetLastWriteTime(path) == fileTime));
    Assert.Equal("old", Read(path));
  }

  [Fact]
  public void ConfigFileArrivalRaisesUpdateOfUserConfiguration()
  {
    // Without a link the call returns the message layer's internal-error code cast to
    // RSERV_ERR_TYPE.
    Assert.Equal((RSERV_ERR_TYPE)MSGPROC_ERR_TYPE.MSGPROC_INTERNAL_ERROR, ctl.DownloadConfigFile());
    Login();
    Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_OK, ctl.DownloadConfigFile());
    Assert.True(Wait(() => ui.Said("USERCONFIG.ZIP终端用户配置文件下载完成")));
    Assert.Equal("cfg", Read(FileTaskManager.GetInstance().ConfigFilePath));
  }

  [Fact]
  public void FileListSnapshotAndPercentAnswerFromDiskAndTasks()
  {
    Login();
    Assert.True(Wait(() => ctl.GetFileTransPercent(1) == 100));
    Dictionary<string, ISCPFileInfo> list;
    Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_OK, ctl.GetBizFileList(DateTime.Today, out list));
    Assert.Equal(200000, list["a.dat"].FileSize);
    Assert.Equal(1, list["a.dat"].FileId);
    // The business list holds only business files, so the announce file b.ann is absent; a date
    // with no folder gives NOTFOUND.
    Assert.False(list.ContainsKey("b.ann"));
    Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_NOTFOUND, ctl.GetBizFileList(DateTime.Today.AddDays(-9), out list));
    Dictionary<int, ISCPFileInfo> snap;
    Assert.Equal(RSERV_ERR_TYPE.RSERV_ERR_OK, ctl.SnapshotFileStatusInfo(out snap));
    Assert.True(snap[1].IsFinished);
    Assert.False(snap[3].IsFinished);
    // An id no task knows gives -1 rather than 0.
    Assert.Equal(-1, ctl.GetFileTransPercent(42));
  }

  [Fact]
  public void FilesPutInUploadFolderReachTheServer()
  {
    // The folder must exist before login. An upload counts as done once the file is on the server
    // and gone from the folder.
    Directory.CreateDirectory(config.AutoUploadFileDir);
    Login();
    string file = Path.Combine(config.AutoUploadFileDir, "report.txt");
    File.WriteAllText(file, "report");
    string stored = Path.Combine(server.UploadDir, "report.txt");
    Assert.True(Wait(() => File.Exists(stored) && !File.Exists(file)));
    Assert.Equal("report", File.ReadAllText(stored));
  }

  [Fact]
  public void LogTextIsUploadedAndItsFailureWithoutLinkIsLogged()
  {
    // With no link the upload fails, and the UI receives a message containing "uploadLogs".
    ctl.UploadLogToISCP("terminal {0} error", "T01");
    Assert.True(ui.Said("uploadLogs"));
    Login();
    ctl.UploadLogToISCP("terminal {0} error", "T02");
    string log = Path.Combine(server.UploadDir, "log.txt");
    Assert.True(Wait(() => File.Exists(log) && File.ReadAllText(log).Contains("terminal T02 error")));
  }
}
