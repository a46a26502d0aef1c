/*
 * Serves as the main gateway window and as the receiver of status and file-transfer events from
 * the control layer, which it registers itself with at construction. The events can arrive from
 * worker threads, so every handler goes through onUI, which queues the work onto the UI thread or
 * drops it once the form is disposed. OnLoad loads the configuration, logs the start and then
 * starts system initialisation. Closing the window calls the control layer's quit routine. The
 * file-task list keys its rows by file ID, so progress and completion events can find and update
 * them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MISAREN.DCOM.Business;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.MACL;
using MISAREN.DCOM.WanM;
using MISAREN.Log;

namespace MISAREN.DCOM
{
  /// <summary>D-COM网关主窗口</summary>
  public partial class frmDCOM : Form, UIInterface, IWorkerEvt
  {
    public bool ForceQuitSystem { get; set; }

    /// <summary>
    /// Caps the message list, so a long-running gateway does not keep every log line in memory.
    /// </summary>
    private const int MAXMESSAGECOUNT = 1000;
    // 通讯状态图标: a panel, green when linked and red when not, beside the state's text.
    private Panel pnlLinkState = new Panel();
    private Label lblLinkState = new Label();
    private TextBox txtPassword = new TextBox();
    private Button btnConnect = new Button();
    private Button btnDisconnect = new Button();
    private Label lblServiceTime = new Label();
    private ListView lvFileTask = new ListView();
    private ListBox lbMessage = new ListBox();

    public frmDCOM()
    {
      Text = "D-COM通信网关";
      Size = new Size(800, 600);

      MenuStrip menu = new MenuStrip();
      ToolStripMenuItem sys = new ToolStripMenuItem("系统");
      sys.DropDownItems.Add("配置管理...", null, delegate { showManageConfig(); });
      sys.DropDownItems.Add("退出", null, delegate { Close(); });
      menu.Items.Add(sys);

      FlowLayoutPanel bar = new FlowLayoutPanel();
      bar.Dock = DockStyle.Top;
      bar.Height = 34;
      pnlLinkState.Size = new Size(20, 20);
      lblLinkState.AutoSize = true;
      lblLinkState.Padding = new Padding(0, 6, 0, 0);
      Label lblPassword = new Label();
      lblPassword.Text = "密码:";
      lblPassword.AutoSize = true;
      lblPassword.Padding = new Padding(12, 6, 0, 0);
      txtPassword.UseSystemPasswordChar = true;
      txtPassword.Width = 120;
      btnConnect.Text = "连接";
      btnConnect.Click += new EventHandler(btnConnect_Click);
      btnDisconnect.Text = "断开";
      btnDisconnect.Click += new EventHandler(btnDisconnect_Click);
      lblServiceTime.AutoSize = true;
      lblServiceTime.Padding = new Padding(12, 6, 0, 0);
      bar.Controls.AddRange(new Control[] { pnlLinkState, lblLinkState, lblPassword, txtPassword, btnConnect, btnDisconnect, lblServiceTime });

      lvFileTask.Dock = DockStyle.Top;
      lvFileTask.Height = 200;
      lvFileTask.View = View.Details;
      lvFileTask.FullRowSelect = true;
      lvFileTask.Columns.Add("文件ID", 70);
      lvFileTask.Columns.Add("文件名", 260);
      lvFileTask.Columns.Add("大小", 100);
      lvFileTask.Columns.Add("类型", 80);
      lvFileTask.Columns.Add("进度", 80);
      lbMessage.Dock = DockStyle.Fill;
      lbMessage.HorizontalScrollbar = true;

      // Fill first: docked controls are laid out from the last added.
      Controls.Add(lbMessage);
      Controls.Add(lvFileTask);
      Controls.Add(bar);
      Controls.Add(menu);
      MainMenuStrip = menu;

      // These run directly, because no window handle exists yet, and set the disconnected state:
      // connect enabled, disconnect disabled.
      ChangeCommunicationStateIcon(false);
      ChangeCommunicationButtonStatus(true, false);
      // From here on the control layer sends its status and message callbacks to this form.
      ctlDCOM.GetInstance().UiInterface = this;
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // The configuration is loaded before anything is logged or initialised.
      ctlDCOM.GetInstance().LoadConfig();
      // Logging the start makes the day's log file (and its folder), which the init's first step
      // (deleting outdated logs) lists.
      objectFactory.GetInstance().CreateLoggerObject().PublishMsg(LogLevel.INFO, true, "正在初始化D-COM通信网关系统...");
      ctlDCOM.GetInstance().CtlInterface.InitialDCOMSystem();
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      // Runs before the base class raises FormClosed, so the control layer shuts down while the
      // form still exists.
      ctlDCOM.GetInstance().OnQuitSys();
      base.OnFormClosed(e);
    }

    /// <summary>配置管理</summary>
    private void showManageConfig()
    {
      // The dialog gets this form so that it can set ForceQuitSystem, which is checked once
      // ShowDialog returns.
      using (frmManageConfig dlg = new frmManageConfig(new Account(), ctlDCOM.GetInstance().CtlInterface, this))
      {
        dlg.ShowDialog(this);
      }
      if (ForceQuitSystem)
        Close();
    }

    private void btnConnect_Click(object sender, EventArgs e)
    {
      // The user name comes from configuration and only the password is typed; the result arrives
      // later through OnLinkOK and the state callbacks.
      ctlDCOM.GetInstance().CtlInterface.LoginToISCP(ConfigInfoXML.GetInstance().UserName, txtPassword.Text, "");
    }

    private void btnDisconnect_Click(object sender, EventArgs e)
    {
      ctlDCOM.GetInstance().CtlInterface.LogOffFromISCP(false);
    }

    /// <summary>Runs _method on the UI thread (queued when called from another thread).</summary>
    private void onUI(Delegate _method, params object[] _args)
    {
      // Skips events that arrive after the window is gone, since calling Invoke on a disposed
      // control would throw.
      if (IsDisposed)
        return;
      if (InvokeRequired)
        BeginInvoke(_method, _args);
      else
        _method.DynamicInvoke(_args);
    }

    #region UIInterface

    public void NewMessage(LogLevel _level, string _message)
    {
      onUI(new handleNewMessageDelegate(addMessage), _level, _message);
    }

    private void addMessage(LogLevel _level, string _message)
    {
      // Drops the oldest line before adding a new one: at 1000 items, item 0 is removed and the
      // new line brings the count back to 1000.
      if (lbMessage.Items.Count >= MAXMESSAGECOUNT)
        lbMessage.Items.RemoveAt(0);
      lbMessage.Items.Add(DateTime.Now.ToString("HH:mm:ss") + " [" + _level + "] " + _message);
      // Scrolls so that the newest line is visible.
      lbMessage.TopIndex = lbMessage.Items.Count - 1;
    }

    public void ChangeCommunicationStateIcon(bool _linkOK)
    {
      onUI(new MethodInvoker(delegate
      {
        pnlLinkState.BackColor = _linkOK ? Color.LimeGreen : Color.Red;
        lblLinkState.Text = _linkOK ? "已连接" : "未连接";
      }));
    }

    public void ChangeCommunicationButtonStatus(bool _connectEnabled, bool _disconnectEnabled)
    {
      onUI(new MethodInvoker(delegate
      {
        btnConnect.Enabled = _connectEnabled;
        btnDisconnect.Enabled = _disconnectEnabled;
      }));
    }

    public void OnServiceTimeUpdate()
    {
      onUI(new handleOnServiceTimeUpdateDelegate(delegate { lblServiceTime.Text = "服务时间: " + IscpLogin.GetInstance().ServiceTime.ToString("yyyy-MM-dd HH:mm:ss"); }));
    }

    public void OnLinkOK()
    {
      onUI(new handleOnLinkOKDelegate(delegate
      {
        // The handler already runs on the UI thread, so these nested onUI calls run directly
        // instead of queueing again.
        ChangeCommunicationStateIcon(true);
        ChangeCommunicationButtonStatus(false, true);
      }));
    }

    #endregion

    #region IWorkerEvt

    public void OnFetchFileTaskOk(DateTime _date, ClientFileTask[] _files)
    {
      onUI(new handleFetchFileTaskOkDelegate(showFileTasks), _date, _files);
    }

    private void showFileTasks(DateTime _date, ClientFileTask[] _files)
    {
      // Each fetch replaces the whole list rather than merging it with the earlier one.
      lvFileTask.Items.Clear();
      foreach (ClientFileTask task in _files)
      {
        ListViewItem item = new ListViewItem(new string[] { task.CFTInfo.FileId.ToString(), task.CFTInfo.FileName,
          task.CFTInfo.FileSize.ToString(), task.CFTInfo.FileType,
          task.IsFinished ? "完成" : FileTaskManager.GetInstance().GetFileTransPercent(task.CFTInfo.FileId) + "%" });
        // The row key is the file ID, which is what setProgress looks up.
        item.Name = task.CFTInfo.FileId.ToString();
        lvFileTask.Items.Add(item);
      }
    }

    public void OnFileData(int _fileId)
    {
      onUI(new handleOnFileDataDelegate(delegate(int id) { setProgress(id, FileTaskManager.GetInstance().GetFileTransPercent(id) + "%"); }), _fileId);
    }

    public void OnFileOk(int _fileId)
    {
      onUI(new handleFileOkDelegate(delegate(int id) { setProgress(id, "完成"); }), _fileId);
    }

    private void setProgress(int _fileId, string _progress)
    {
      // Events for a file ID that has no row, for example one that arrived before the list was
      // filled, are ignored.
      ListViewItem[] found = lvFileTask.Items.Find(_fileId.ToString(), false);
      if (found.Length > 0)
        found[0].SubItems[4].Text = _progress;
    }

    #endregion
  }
}
