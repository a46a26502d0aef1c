/*
 * Tests the gateway's start-up and housekeeping through ctlDCOM and the other singletons. The
 * shared ConfigInfoXML instance is pointed at a fresh temporary folder for every test. The
 * constructor redirects the settings file and each data folder there and installs a FakeWindow as
 * the controller's UI, whose Messages some tests read. One test runs the real main window on its
 * own STA thread, with the working folder switched to that folder, and checks what start-up did
 * and what closing saved. The other tests call single steps, several through reflection on private
 * members. Dispose only removes the folder; the settings instance keeps the values set here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MISAREN.DCOM;
using MISAREN.DCOM.Business;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.DBFile;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.InstTran;
using MISAREN.DCOM.ISTBIZ;
using MISAREN.DCOM.Monitor;
using MISAREN.Log;
using Xunit;

public class GatewayStartTests : IDisposable
{
  private readonly string dir = Path.Combine(Path.GetTempPath(), "dcom-start-" + Guid.NewGuid().ToString("N"));
  // One log folder for the process: ctlDCOM fixes its thread log paths when it is first made.
  private static readonly string logDir = Path.Combine(Path.GetTempPath(), "dcom-start-log-" + Guid.NewGuid().ToString("N"));
  /// <summary>
  /// The process-wide settings instance, which every singleton under test reads.
  /// </summary>
  private readonly ConfigInfoXML config = ConfigInfoXML.GetInstance();
  /// <summary>
  /// Collects the messages the controller shows, for the asserts on Messages.
  /// </summary>
  private readonly FakeWindow ui = new FakeWindow();

  public GatewayStartTests()
  {
    Directory.CreateDirectory(dir);
    ConfigInfoXML.ConfigFilePath = Path.Combine(dir, "DCOMConfig.xml");
    config.LogFileDir = logDir;
    config.BizFileBaseDir = Path.Combine(dir, "Data");
    config.AnnounceFileBaseDir = Path.Combine(dir, "Announce");
    config.AutoUploadFileDir = Path.Combine(dir, "Upload");
    config.ISTUploadFileBaseDir = Path.Combine(dir, "ISTUpload");
    config.DataBackupDir = Path.Combine(dir, "Backup");
    config.StoreFileDateCount = 30;
    config.AutoBackup = false;
    // A single group. Its folder is not created here; the init steps make it and its DBF.
    config.InstGroups = new List<EtyInstGroupInfo> { new EtyInstGroupInfo { GroupName = "A1", GroupPath = Path.Combine(dir, "A1"), DBF = "A1.dbf" } };
    // Set before any test step, so their messages reach ui.
    ctlDCOM.GetInstance().UiInterface = ui;
  }

  public void Dispose()
  {
    // An IOException while deleting is swallowed, so a folder still in use doesn't fail the test.
    try { Directory.Delete(dir, true); } catch (IOException) { }
  }

  // Where ctlDCOM, made by whichever test came first, writes ThreadState.log; its folder is made again
  // in case that test removed it.
  private static string threadStateLog()
  {
    // The private field holds a backslash path; the replace turns it into a path on this
    // platform's separator.
    string path = ((string)typeof(ctlDCOM).GetField("threadStateLogFileName", BindingFlags.NonPublic | BindingFlags.Instance)
      .GetValue(ctlDCOM.GetInstance())).Replace('\\', Path.DirectorySeparatorChar);
    Directory.CreateDirectory(Path.GetDirectoryName(path));
    return path;
  }

  // The whole start as Program.Main joins it on a fresh station (no Log folder yet): the window loads
  // the settings file, runs the init, shows the messages and file tasks, and closing it saves the settings.
  [Fact]
  public void MainWindow_StartsRunsInitAndQuitSavesSettings()
  {
    // A free port, written into the remoting settings below.
    int remotingPort = TestPorts.Free();
    string stateLog = threadStateLog();
    // One second earlier, so a write within the same second still counts as after the start.
    DateTime started = DateTime.Now.AddSeconds(-1);
    config.XMLStreamPort = TestPorts.Free();
    // The file is saved with 5 and then 30 is set in memory. The window must load the file, which
    // the assert of 5 proves.
    config.StoreFileDateCount = 5;
    config.LogFileDir = Path.Combine(dir, "Log");
    config.Save();
    config.StoreFileDateCount = 30;
    // The remoting settings from the test output are copied into dir with the port replaced; dir
    // becomes the working folder below.
    File.WriteAllText(Path.Combine(dir, "D-COM.Config"), File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "D-COM.Config"))
      .Replace("port=\"18086\"", "name=\"start-tests\" port=\"" + remotingPort + "\""));
    // Six days old. With 5 days kept from the file, start-up must delete it.
    string oldDay = Path.Combine(config.BizFileBaseDir, DateTime.Today.AddDays(-6).ToString("yyyyMMdd"));
    Directory.CreateDirectory(oldDay);

    string cwd = Environment.CurrentDirectory;
    Environment.CurrentDirectory = dir;
    frmDCOM form = null;
    ManualResetEvent shown = new ManualResetEvent(false);
    // The window runs its own message loop on an STA thread. The thread is a background one, so a
    // hung window doesn't keep the process alive.
    Thread t = new Thread(delegate ()
    {
      form = new frmDCOM();
      form.Shown += delegate { shown.Set(); };
      Application.Run(form);
    });
    t.IsBackground = true;
    t.SetApartmentState(ApartmentState.STA);
    t.Start();
    try
    {
      // Waits up to 60 s for Shown.
      Assert.True(shown.WaitOne(60000), "the window did not come up (init blocked?)");
      // The window has replaced ui as the controller's UI.
      Assert.Same(form, ctlDCOM.GetInstance().UiInterface);
      Assert.Equal(5, config.StoreFileDateCount);
      Assert.True(Directory.Exists(config.AutoUploadFileDir) && Directory.Exists(config.AnnounceFileBaseDir));
      Assert.False(Directory.Exists(oldDay));
      Assert.True(File.Exists(Path.Combine(dir, "A1", "A1.dbf")));
      // A successful connect shows the remoting listener is up.
      using (TcpClient c = new TcpClient())
        c.Connect(IPAddress.Loopback, remotingPort);
      // Polls up to 10 s for a write to the thread-state log.
      for (int i = 0; i < 100 && File.GetLastWriteTime(stateLog) < started; i++)
        Thread.Sleep(100);
      Assert.True(File.GetLastWriteTime(stateLog) >= started);

      // 8 is complete already (on disk after a new login): it shows so from the list on
      form.OnFetchFileTaskOk(DateTime.Today, new ClientFileTask[] { new ClientFileTask { CFTInfo = new CFTInfo { FileId = 7, FileName = "a.txt", FileType = "TXT" } },
        new ClientFileTask { CFTInfo = new CFTInfo { FileId = 8, FileName = "b.txt", FileType = "TXT" }, IsFinished = true } });
      // Marks task 7 complete; task 8 was already finished in the list.
      form.OnFileOk(7);
      string[] rows = null, messages = null;
      // Controls are read on the window's own thread.
      form.Invoke(new MethodInvoker(delegate
      {
        rows = form.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>()
          .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
        messages = form.Controls.OfType<ListBox>().Single().Items.Cast<object>().Select(o => o.ToString()).ToArray();
      }));
      // Each row is id|name|0|type|status.
      Assert.Equal(new[] { "7|a.txt|0|TXT|完成", "8|b.txt|0|TXT|完成" }, rows);
      Assert.Contains(messages, m => m.Contains("A1.dbf"));
      Assert.Contains("A1.dbf", File.ReadAllText(config.LogFilePath));

      // Set only in memory, so the value in the file can come only from the save on close.
      config.SendRate = 1234;
      form.Invoke(new MethodInvoker(form.Close));
      // The thread ends once closing the window stops its message loop.
      Assert.True(t.Join(30000));
      Assert.Contains("<SendRate>1234</SendRate>", File.ReadAllText(ConfigInfoXML.ConfigFilePath));
    }
    finally
    {
      // The working folder and SendRate go back even when an assert fails.
      Environment.CurrentDirectory = cwd;
      config.SendRate = 0;
    }
  }

  [Fact]
  public void OutdatedLogs_BeyondTheNewest30Deleted()
  {
    Directory.CreateDirectory(config.LogFileDir);
    // Matching files are cleared first, because the log folder is shared across tests.
    foreach (string f in Directory.GetFiles(config.LogFileDir, ConfigInfoXML.IscpLogWildName))
      File.Delete(f);
    for (int i = 1; i <= 32; i++)
      File.WriteAllText(Path.Combine(config.LogFileDir, "ISCPClientLog_2001" + i.ToString("0000") + ".xml"), "");
    File.WriteAllText(config.LogFilePath, "");
    // Thirty-two dated files plus the current log; keeping 30 must remove 20010003 and leave the
    // current log.
    typeof(ctlDCOM).GetMethod("deleteOutdateLog", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ctlDCOM.GetInstance(), new object[] { 30 });
    Assert.Equal(30, Directory.GetFiles(config.LogFileDir, ConfigInfoXML.IscpLogWildName).Length);
    Assert.False(File.Exists(Path.Combine(config.LogFileDir, "ISCPClientLog_20010003.xml")));
    Assert.True(File.Exists(config.LogFilePath));
  }

  [Fact]
  public void LoadConfig_MissingOrBrokenFileKeepsDefaultsWithReason()
  {
    config.StoreFileDateCount = 9;
    // The file doesn't exist yet; after this it is truncated XML. Each load must report one
    // failure.
    ctlDCOM.GetInstance().LoadConfig();
    File.WriteAllText(ConfigInfoXML.ConfigFilePath, "<ConfigInfoXML><StoreFileDateCount>x");
    ctlDCOM.GetInstance().LoadConfig();

    // Neither failed load changed the value in memory.
    Assert.Equal(9, config.StoreFileDateCount);
    Assert.Equal(2, ui.Messages.Count(m => m.StartsWith("2:D-COM通信网关系统读取配置文件失败，将采用系统默认配置值，原因:")));
  }

  // A hand-written file: an absent list keeps its default, a present one (even empty) stands as written.
  [Fact]
  public void LoadConfig_PartialFile_AbsentListKeepsDefault()
  {
    File.WriteAllText(ConfigInfoXML.ConfigFilePath, "<ConfigInfoXML><XMLStreamPort>18097</XMLStreamPort><ServerIPAddress /></ConfigInfoXML>");
    ctlDCOM.GetInstance().LoadConfig();

    Assert.Equal(18097, config.XMLStreamPort);
    // With no InstGroups element, the single default group 00 is used.
    Assert.Equal("00", Assert.Single(config.InstGroups).GroupName);
    Assert.Empty(config.ServerIPAddress);
  }

  [Fact]
  public void CreateFileDir_MakesFoldersAndFailsWhereOneCannotBeMade()
  {
    Assert.True(FileTaskManager.GetInstance().CreateFileDir());
    foreach (string d in new[] { config.BizFileBaseDir, config.AnnounceFileBaseDir, config.AutoUploadFileDir, config.LogFileDir })
      Assert.True(Directory.Exists(d), d);

    // A plain file sits where the upload folder should be, so creating the folder fails.
    config.AutoUploadFileDir = Path.Combine(dir, "afile");
    File.WriteAllText(config.AutoUploadFileDir, "");
    Assert.False(FileTaskManager.GetInstance().CreateFileDir());
  }

  [Fact]
  public void ClearHistoricFile_DeletesDateFoldersOlderThanKeptDays()
  {
    string old = Path.Combine(config.AnnounceFileBaseDir, DateTime.Today.AddDays(-4).ToString("yyyyMMdd"));
    string kept = Path.Combine(config.BizFileBaseDir, DateTime.Today.AddDays(-3).ToString("yyyyMMdd"));
    string other = Path.Combine(config.BizFileBaseDir, "19990101x");
    foreach (string d in new[] { old, kept, other })
      Directory.CreateDirectory(d);
    File.WriteAllText(Path.Combine(old, "f.txt"), "");

    // Zero days kept deletes nothing.
    config.StoreFileDateCount = 0;
    FileTaskManager.GetInstance().ClearHistoricFile();
    Assert.True(Directory.Exists(old));

    config.StoreFileDateCount = 3;
    // With 3 days kept, the 4-day-old folder goes. The 3-day-old folder and the name that isn't a
    // date stay, in both base folders.
    FileTaskManager.GetInstance().ClearHistoricFile();
    Assert.False(Directory.Exists(old));
    Assert.True(Directory.Exists(kept) && Directory.Exists(other));
  }

  [Fact]
  public void InstructionTables_CreatedBackedUpAndStampedWithToday()
  {
    string dbf = Path.Combine(dir, "A1", "A1.dbf");
    string backup = Path.Combine(config.DataBackupDir, "A1.dbf");
    ManageInstTran mit = ManageInstTran.GetInstance();
    // Creates the empty group table.
    mit.InitialDBFDatabase();
    byte[] head = File.ReadAllBytes(dbf);
    // In the dBASE layout, byte 0 is the version and bytes 8–9 the header length, and 0x0D ends
    // the header. The length equals header + 1, so the table holds no records.
    Assert.Equal(0x03, head[0]);
    Assert.Equal(BitConverter.ToInt16(head, 8) + 1, head.Length);
    Assert.Equal(0x0D, head[head.Length - 2]);

    // AutoBackup is false, so nothing is copied.
    mit.AutoBackupDBF();
    Assert.False(File.Exists(backup));

    // A second init keeps the existing file, so the stamped date survives.
    DBFFile.SetLastUpdate(dbf, new DateTime(2020, 1, 2));
    mit.InitialDBFDatabase();
    Assert.Equal(new DateTime(2020, 1, 2), DBFFile.GetLastUpdate(dbf));
    config.AutoBackup = true;
    // The backup is a byte-for-byte copy.
    mit.AutoBackupDBF();
    Assert.Equal(File.ReadAllBytes(dbf), File.ReadAllBytes(backup));

    // The stale date is restamped with today and reported.
    mit.CheckOtherDateHBOfXXDBF();
    Assert.Equal(DateTime.Today, DBFFile.GetLastUpdate(dbf));
    Assert.Contains(ui.Messages, m => m.StartsWith("1:A1.dbf的心跳日期为2020-01-02"));
  }

  [Fact]
  public void CheckFileTypeConfigInfo_DropsBlankAndRepeatedTypes()
  {
    // After trimming, the blank and repeated types are dropped and only the first of each is kept.
    config.FileTypes = new MISAREN.DCOM.Entity.TypeInfo { AnnounceTypes = new List<string> { "GG", " GG ", "" }, MDTypes = new List<string> { "MD", "MD" } };
    ManagConfig.GetInstance().CheckFileTypeConfigInfo(config);
    Assert.Equal(new[] { "GG" }, config.FileTypes.AnnounceTypes);
    Assert.Equal(new[] { "MD" }, config.FileTypes.MDTypes);
  }

  [Fact]
  public void Monitor_WritesThreadStateAndRaisesExeGC()
  {
    string log = threadStateLog();
    long before = File.Exists(log) ? new FileInfo(log).Length : 0;
    DateTime gc = DateTime.Now.AddMinutes(-1);
    // Backdated by a minute, so a change shows the monitor ran its collection step.
    GlobalBuffer.GetInstance().ChangeLastTimeGC(gc);
    MonitorServer.GetInstance().Start();
    try
    {
      // Polls up to 10 s; Quit runs in finally so the monitor never outlives the test.
      for (int i = 0; i < 100 && GlobalBuffer.GetInstance().LastTimeGC == gc; i++)
        Thread.Sleep(100);
    }
    finally
    {
      MonitorServer.GetInstance().Quit();
    }
    Assert.NotEqual(gc, GlobalBuffer.GetInstance().LastTimeGC);
    // The log grew, unless it was already at the roll size, where a write may start it over.
    Assert.True(new FileInfo(log).Length > before || before >= 1000 * 1000);
  }

  [Fact]
  public void ThreadStateLog_RollsAtOneMillionBytes()
  {
    MethodInfo refresh = typeof(ctlDCOM).GetMethod("RefreshThreadState", BindingFlags.NonPublic | BindingFlags.Instance);
    string log = threadStateLog();
    long last = 0, now = 0;
    // Refreshes until the size drops, with at most 20000 calls.
    for (int i = 0; i < 20000 && now >= last; i++)
    {
      last = now;
      refresh.Invoke(ctlDCOM.GetInstance(), null);
      now = new FileInfo(log).Length;
    }
    // Just before the roll the log was over 990000 bytes; just after, it is under 100000.
    Assert.True(last > 990 * 1000 && now < 100 * 1000, last + " -> " + now);
  }

  [Fact]
  public void DailyInit_RedoesTheDayDependentSteps()
  {
    // Forty days old, beyond the 30 days kept.
    string old = Path.Combine(config.BizFileBaseDir, DateTime.Today.AddDays(-40).ToString("yyyyMMdd"));
    Directory.CreateDirectory(old);
    FileTaskManager.GetInstance().CreateFileDir();
    // The private static handler is invoked with a null argument.
    typeof(ISTManageBIZ).GetMethod("onDailyInit", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { null });
    Assert.False(Directory.Exists(old));
    Assert.True(File.Exists(Path.Combine(dir, "A1", "A1.dbf")));
    Assert.True(Directory.Exists(config.ISTUploadFileBaseDir));
  }
}
