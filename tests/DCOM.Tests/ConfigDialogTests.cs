/*
 * Tests the configuration dialog end to end. Each test opens frmManageConfig over a real main
 * window and ctlDCOM's controller, drives its controls through the events a user would cause, and
 * then checks the grids, lists and settings file. The constructor snapshots the shared
 * ConfigInfoXML instance by reflection, fills it with known settings and points saving at a
 * temporary file; Dispose puts both back. Message boxes and sub-dialogs are answered by Modal,
 * which polls the open forms on a timer while the action blocks. Its count of boxes is what most
 * asserts check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using MISAREN.DCOM;
using MISAREN.DCOM.Business;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.XMLStreamUI;
using MISAREN.DCOM.MACL;
using Xunit;
using IPAddressControlAlias = MISAREN.UI.IPAddressControl.IPAddressControl;

namespace DCOM.Tests
{
    /// <summary>The configuration dialog as the main window opens it, over ctlDCOM's controller (run under xvfb).</summary>
    public class ConfigDialogTests : IDisposable
    {
        /// <summary>
        /// The process-wide settings that the dialog reads on opening and writes on OK; before
        /// receives a copy of its writable properties in the constructor.
        /// </summary>
        readonly ConfigInfoXML config = ConfigInfoXML.GetInstance();
        readonly ConfigInfoXML before = new ConfigInfoXML();
        /// <summary>
        /// A fresh folder for each test instance. Sub creates subfolders in it, and Dispose deletes
        /// it with everything beneath.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "dcomcfg" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Taken when the field is initialised, before the constructor redirects the path, so
        /// Dispose can restore the real one.
        /// </summary>
        readonly string oldPath = ConfigInfoXML.ConfigFilePath;
        /// <summary>
        /// The dialog's owner. Tests read its ForceQuitSystem flag and whether it closed.
        /// </summary>
        readonly frmDCOM parent = new frmDCOM();
        /// <summary>
        /// Set by Open, or by the modal handler when the main window opens the dialog itself; null
        /// if a test never opened one.
        /// </summary>
        frmManageConfig dlg;

        public ConfigDialogTests()
        {
            // The snapshot must come before any setting below is changed, or Dispose would restore
            // the test values.
            Copy(config, before);
            // Saves land in the temporary folder, so a check that the file exists or not only sees
            // this test's writes.
            ConfigInfoXML.ConfigFilePath = Path.Combine(dir, "DCOMConfig.xml");
            // A1 comes first in the settings: the dialog still puts 00 on row 1.
            config.InstGroups = new List<EtyInstGroupInfo> {
                new EtyInstGroupInfo { GroupName = "A1", GroupPath = Sub("a1"), DBF = "A1.dbf", Description = "d1", LSPrefix = EtyLSNumPrefix.ConvertStringToLSValue("1") },
                new EtyInstGroupInfo { GroupName = "00", GroupPath = Sub("g00"), DBF = "00.dbf", Description = "系统分组", LSPrefix = EtyLSNumPrefix.ConvertStringToLSValue("0") } };
            // Sub creates each folder, so the dialog's checks that a folder exists pass for these
            // starting values.
            config.BizFileBaseDir = Sub("data");
            config.AnnounceFileBaseDir = Sub("anno");
            config.AutoUploadFileDir = Sub("up");
            config.ServerIPAddress = new List<string> { "127.0.0.1" };
            config.CurrentIPAddress = "127.0.0.1";
            config.SendRate = 5;
            config.RecvRate = 7;
            config.XMLStreamUsers = new List<EtyXMLSTRMUIUser> { new EtyXMLSTRMUIUser { UserName = "app1", Password = "pw", Description = "ud" } };
            config.IsDCOMMainPC = true;
            config.DCOMMainPCAddress = "...";
            // Zero here; the save-and-reload test unticks the store-time box and expects 60 after
            // loading.
            config.StoreFileDateCount = 0;
            config.AutoBackup = false;
            // With this format the open test expects rbDateTimeYYYYMMDD2 ticked; the OK test picks
            // the other radio and expects yyyy-MM-dd back.
            config.DateTimeFormatShortDate = "yyyyMMdd";
        }

        public void Dispose()
        {
            // The dialog goes before its owner; the settings are restored before the folder they
            // pointed into is deleted.
            dlg?.Dispose();
            parent.Dispose();
            Copy(before, config);
            ConfigInfoXML.ConfigFilePath = oldPath;
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Copies each public property that has a setter; read-only ones are skipped.
        /// </summary>
        static void Copy(ConfigInfoXML from, ConfigInfoXML to)
        {
            foreach (PropertyInfo p in typeof(ConfigInfoXML).GetProperties())
                if (p.CanWrite) p.SetValue(to, p.GetValue(from));
        }

        /// <summary>
        /// Creates the folder if it is absent and returns its full path. Calling it again with the
        /// same name returns the same path, which is why asserts can compare against Sub("data").
        /// </summary>
        string Sub(string name) => Directory.CreateDirectory(Path.Combine(dir, name)).FullName;

        frmManageConfig Open()
        {
            // Reads config as it stands at this moment, so a test changes config before calling
            // Open. Show is non-modal, which lets the test thread carry on while the dialog is up.
            dlg = new frmManageConfig(new Account(), ctlDCOM.GetInstance().CtlInterface, parent);
            dlg.Show();
            return dlg;
        }

        /// <summary>
        /// Searches child controls at every depth and takes the first match; a wrong name throws
        /// IndexOutOfRangeException.
        /// </summary>
        T C<T>(string name) where T : Control => (T)dlg.Controls.Find(name, true)[0];
        /// <summary>
        /// The group grid. Row 0 is the header, so group rows start at 1.
        /// </summary>
        DCOMFlexGrid Groups => C<DCOMFlexGrid>("c1fgInstGroup");

        // Runs act; each modal window it opens is counted and handed to handle.
        static int Modal(Action act, Action<Form> handle)
        {
            // A WinForms timer ticks on the UI thread's message loop. A modal box runs its own
            // loop, so ticks keep arriving while act is blocked inside it.
            int n = 0;
            // Each form is handled once, even if it stays visible over several ticks.
            var seen = new HashSet<Form>();
            var t = new Timer { Interval = 50 };
            t.Tick += (s, e) =>
            {
                // ToList takes a snapshot, because handle may close forms and change OpenForms
                // while it is enumerated.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    if (f.Modal && f.Visible && seen.Add(f)) { n++; handle(f); }
            };
            // The timer is stopped in finally, so a throwing act leaves no timer answering later
            // boxes.
            t.Start();
            try { act(); } finally { t.Stop(); t.Dispose(); }
            return n;
        }

        // Shows the button's page (a hidden button does not click), then clicks it.
        void Press(string name)
        {
            // For every TabPage among the ancestors, that page is selected before the click.
            Button b = C<Button>(name);
            for (Control c = b; c != null; c = c.Parent)
                if (c is TabPage page) C<TabControl>("tabConfig").SelectedTab = page;
            b.PerformClick();
        }

        /// <summary>
        /// Setting DialogResult on a modal form closes it with that answer.
        /// </summary>
        static Action<Form> Say(DialogResult r) => f => f.DialogResult = r;

        /// <summary>
        /// Looks only at the form's direct children, so a button inside a panel isn't found; the
        /// first button whose text matches exactly is clicked.
        /// </summary>
        static void Click(Form f, string text) => f.Controls.OfType<Button>().First(b => b.Text == text).PerformClick();

        /// <summary>
        /// Raises Validated through the protected OnValidated, as leaving the control would,
        /// without moving focus.
        /// </summary>
        static void Validated(Control c) => typeof(Control).GetMethod("OnValidated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });

        // Edits a grid cell through its editor and presses Enter. Returns the boxes shown.
        static int Edit(C1FlexGrid g, int row, int col, string text)
        {
            ((DataGridView)g).CurrentCell = ((DataGridView)g)[col, row - 1];
            // Fails here when the cell is read-only; otherwise Editor would be null below.
            Assert.True(g.BeginEdit(true));
            Control ed = g.Editor;
            ed.Text = text;
            // Enter goes to the editor's OnKeyDown, which commits the edit. Every validation box
            // it raises is answered OK and counted.
            return Modal(() => typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ed, new object[] { new KeyEventArgs(Keys.Enter) }), Say(DialogResult.OK));
        }

        [Fact]
        public void Open_PagesShowTheSettings_TreeAndTabsFollowEachOther()
        {
            Open();
            DCOMFlexGrid g = Groups;
            // Header plus two groups. 00 is on row 1 even though A1 comes first in the settings
            // list.
            Assert.Equal(3, g.Rows.Count);
            Assert.Equal("00", g[1, 0]);
            // A1's prefix cell shows the "1" it was given through ConvertStringToLSValue.
            Assert.Equal("1", g[2, frmManageConfig.LVITEM_COL_INSTFJYLSBS_IDX]);
            // The Frozen style marks cells the user cannot edit: 00's description and, on row 2,
            // A1's DBF name.
            Assert.Same(g.Styles["Frozen"], g.GetCellRange(1, frmManageConfig.LVITEM_COL_INSTGROUPDESC_IDX).Style);
            Assert.Same(g.Styles["Frozen"], g.GetCellRange(2, frmManageConfig.LVITEM_COL_INSTDBF_IDX).Style);
            Assert.Equal(Sub("data"), C<C1FlexGrid>("c1fgBizFile")[1, 0]);
            Assert.Equal(new[] { "127.0.0.1" }, C<ListBox>("lbIPAddress").Items.Cast<string>());
            Assert.Equal("5", C<TextBox>("txtSendSpeed").Text);
            Assert.Equal("app1", C<ListView>("lvXMLUser").Items[0].Text);
            Assert.True(C<RadioButton>("rbDCOMMainPC").Checked);

            TreeView tree = C<TreeView>("tvwConfig");
            TabControl tabs = C<TabControl>("tabConfig");
            // Selecting a tab selects the matching tree node.
            tabs.SelectedTab = C<TabPage>("pageXMLUI");
            Assert.Equal("XML流接口配置", tree.SelectedNode.Text);
            // Selecting a node switches the tab and also sets the help index in
            // CGlobalDefine.strChmIndex.
            tree.SelectedNode = tree.Nodes[0].Nodes[6];
            Assert.Same(C<TabPage>("pageOther"), tabs.SelectedTab);
            Assert.Equal("其他配置", CGlobalDefine.strChmIndex);
            tree.SelectedNode = tree.Nodes[0].Nodes[1];
            // The data-file page's date radio matches the yyyyMMdd format set in the constructor.
            Assert.True(C<RadioButton>("rbDateTimeYYYYMMDD2").Checked);
            Assert.Equal("数据文件", CGlobalDefine.strChmIndex);
        }

        // The dialog as the main window's menu opens it, modal over the main window: after Yes the dialog
        // closes (else it is disposed here, so the test ends) and the main window with it.
        [Fact]
        public void OkYes_SavesEveryValueToTheSettingsFileAndQuits_ReopenShowsThem()
        {
            bool mainClosed = false, dlgClosing = false;
            parent.FormClosed += delegate { mainClosed = true; };
            // showManageConfig shows the dialog modally, so everything below runs inside this
            // Modal call. The handler also receives the dialog itself, and answers Yes to any
            // other box.
            int boxes = Modal(() => typeof(frmDCOM).GetMethod("showManageConfig", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(parent, null), f =>
            {
                if (!(f is frmManageConfig)) { f.DialogResult = DialogResult.Yes; return; }
                dlg = (frmManageConfig)f;
                // Records whether the last closing went through uncancelled.
                dlg.FormClosing += (s, e) => dlgClosing = !e.Cancel;
                // after the timer's tick, which shows no other box while it runs
                dlg.BeginInvoke(new MethodInvoker(delegate
                {
                    C<RadioButton>("rbDCOMBackupPC").Checked = true;
                    C<IPAddressControlAlias>("ipaddDCOMMainPC").Text = "127.0.0.2";
                    C<CheckBox>("cbAutoBackup").Checked = true;
                    C<CheckBox>("cbStoreTime").Checked = false; // the spinner keeps its 60
                    C<RadioButton>("rbDateTimeYYYYMMDD").PerformClick();
                    TextBox send = C<TextBox>("txtSendSpeed");
                    send.Text = "64";
                    // The typed rate only counts once Validated runs.
                    Validated(send);
                    Press("btnOk");
                    if (!dlgClosing)
                        dlg.Dispose();
                }));
            });
            Assert.True(dlgClosing, "the dialog stayed open");
            // Two modal forms: the dialog itself and the quit confirmation answered Yes.
            Assert.Equal(2, boxes);
            // Yes sets the owner's force-quit flag and closes the main window.
            Assert.True(parent.ForceQuitSystem);
            Assert.True(mainClosed, "the main window stayed open");

            // started again: the settings file is read and its values shown
            config.SendRate = 0;
            string reason = "";
            // LoadEx returns true on success; reason is filled by ref.
            Assert.True(config.LoadEx(ref reason));
            Assert.Equal(64, config.SendRate);
            Assert.True(config.AutoBackup);
            Assert.Equal(60, config.StoreFileDateCount);
            Assert.Equal("yyyy-MM-dd", config.DateTimeFormatShortDate);
            Assert.Equal(new[] { "127.0.0.1" }, config.ServerIPAddress);
            // Sorted, so the order the file holds them in doesn't matter.
            Assert.Equal(new[] { "00", "A1" }, config.InstGroups.Select(x => x.GroupName).OrderBy(x => x));
            Assert.Equal(Sub("a1"), config.InstGroups.Single(x => x.GroupName == "A1").GroupPath);
            Assert.Equal("pw", config.XMLStreamUsers.Single().Password);
            // Reopening shows the values now loaded into config.
            Open();
            Assert.Equal("64", C<TextBox>("txtSendSpeed").Text);
            Assert.True(C<RadioButton>("rbDCOMBackupPC").Checked);
            Assert.Equal("127.0.0.2", C<IPAddressControlAlias>("ipaddDCOMMainPC").Text);
        }

        [Fact]
        public void Ok_DuplicateGroupFoldersRefused()
        {
            Open();
            // Both groups now share 00's folder.
            Groups[2, frmManageConfig.LVITEM_COL_INSTGROUPPATH_IDX] = Groups[1, frmManageConfig.LVITEM_COL_INSTGROUPPATH_IDX]; // as the browse button may leave it
            C<CheckBox>("cbAutoBackup").Checked = true;
            string title = null;
            // Exactly one box, whose title is kept; OK dismisses it.
            Assert.Equal(1, Modal(() => Press("btnOk"), f => { title = f.Text; f.DialogResult = DialogResult.OK; }));
            Assert.Equal("分组目录重复", title);
            // Refused: no quit flag, no settings file, and the dialog stays open.
            Assert.False(parent.ForceQuitSystem);
            Assert.False(File.Exists(ConfigInfoXML.ConfigFilePath));
            Assert.True(dlg.Visible);
        }

        [Fact]
        public void RemoveIP_RefusesTheLast_AddIPAppends()
        {
            Open();
            ListBox list = C<ListBox>("lbIPAddress");
            // With a single address, removing shows a box and keeps the address.
            Assert.Equal(1, Modal(() => Press("btRemoveIP"), Say(DialogResult.OK)));
            Assert.Single(list.Items);

            // The add dialog's address box is filled and its OK button clicked.
            Modal(() => Press("btAddIP"), f =>
            {
                f.Controls.OfType<IPAddressControlAlias>().Single().Text = "127.0.0.3";
                Click(f, "确  定");
            });
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.3" }, list.Items.Cast<string>());
            list.SelectedIndex = 0;
            // With two addresses and one selected, removal needs no box.
            Assert.Equal(0, Modal(() => Press("btRemoveIP"), Say(DialogResult.OK)));
            Assert.Equal(new[] { "127.0.0.3" }, list.Items.Cast<string>());
        }

        // An unchanged value that is checked after a change elsewhere keeps that change.
        [Fact]
        public void AddIPThenUnchangedRate_OkStillAsksToQuit()
        {
            Open();
            Modal(() => Press("btAddIP"), f =>
            {
                f.Controls.OfType<IPAddressControlAlias>().Single().Text = "127.0.0.3";
                Click(f, "确  定");
            });
            // The rate is validated without having changed.
            Validated(C<TextBox>("txtSendSpeed"));
            string title = null;
            // The quit question still comes, so the earlier address change wasn't lost; No
            // declines it.
            Assert.Equal(1, Modal(() => Press("btnOk"), f => { title = f.Text; f.DialogResult = DialogResult.No; }));
            Assert.Equal("退出程序确认！", title);
        }

        [Fact]
        public void Rate_NotAllDigits_ResetTo0()
        {
            Open();
            TextBox recv = C<TextBox>("txtRecvSpeed");
            recv.Text = "12a";
            // The non-digit text raises one box and is replaced by 0.
            Assert.Equal(1, Modal(() => Validated(recv), Say(DialogResult.OK)));
            Assert.Equal("0", recv.Text);
        }

        [Fact]
        public void CancelWithChanges_Asks_CancelKeepsTheDialog()
        {
            Open();
            C<CheckBox>("cbAutoBackup").Checked = true;
            // Answering Cancel to the question keeps the dialog open.
            Assert.Equal(1, Modal(() => Press("btnCancel"), Say(DialogResult.Cancel)));
            Assert.True(dlg.Visible);
            // Close raises the same question; OK lets it close.
            Assert.Equal(1, Modal(() => dlg.Close(), Say(DialogResult.OK)));
            Assert.False(dlg.Visible);
            // Closing without OK writes no settings file.
            Assert.False(File.Exists(ConfigInfoXML.ConfigFilePath));

            config.IsDCOMMainPC = false;
            config.DCOMMainPCAddress = "127.0.0.2";
            Open(); // nothing changed (a backup station, the main's address filled in): closes without a question
            // No question, and the dialog closes.
            Assert.Equal(0, Modal(() => Press("btnCancel"), Say(DialogResult.Cancel)));
            Assert.False(dlg.Visible);
        }

        [Fact]
        public void GroupGrid_NameAndFolderEditsFollowTheRules()
        {
            Open();
            DCOMFlexGrid g = Groups;
            var dgv = (DataGridView)g;
            dgv.CurrentCell = dgv[0, 0];
            Assert.False(g.BeginEdit(true)); // 00's name
            dgv.CurrentCell = dgv[frmManageConfig.LVITEM_COL_INSTDBF_IDX, 1];
            // Grid-view row 1 is grid row 2, so this is A1's DBF cell, which is read-only too.
            Assert.False(g.BeginEdit(true));

            // Each name is refused with one box, and the cell goes back to A1.
            foreach (string bad in new[] { "B", "B-", "00" })
            {
                Assert.Equal(1, Edit(g, 2, 0, bad));
                Assert.Equal("A1", g[2, 0]);
            }
            // An accepted name shows no box.
            Assert.Equal(0, Edit(g, 2, 0, "b2"));
            Assert.Equal("b2", g[2, 0]);

            // A missing folder is refused, and so is 00's folder, which is already in use.
            Assert.Equal(1, Edit(g, 2, 1, Path.Combine(dir, "missing")));
            Assert.Equal(1, Edit(g, 2, 1, Sub("g00")));
            Assert.Equal(Sub("a1"), g[2, 1]);
            Assert.Equal(0, Edit(g, 2, 1, Sub("b2")));
            Assert.Equal(Sub("b2"), g[2, 1]);

            // prefix choices: the row's own one and those no other group uses
            dgv.CurrentCell = dgv[frmManageConfig.LVITEM_COL_INSTFJYLSBS_IDX, 1];
            // Editing the prefix cell uses the cbFJYLSNum combo box.
            Assert.True(g.BeginEdit(true));
            ComboBox prefixes = C<ComboBox>("cbFJYLSNum");
            Assert.Equal("1", prefixes.SelectedItem);
            // "0" belongs to group 00, so it isn't offered to A1.
            Assert.DoesNotContain("0", prefixes.Items.Cast<string>());
            prefixes.SelectedItem = "2";
            // Moving to another cell commits the combo box choice into the grid.
            dgv.CurrentCell = dgv[0, 0]; // moving on commits
            Assert.Equal("2", g[2, frmManageConfig.LVITEM_COL_INSTFJYLSBS_IDX]);
        }

        [Fact]
        public void NewGroupAppends_DeleteGroupNeverRemoves00()
        {
            Open();
            string path = Sub("c3");
            // The new-group dialog is filled and confirmed.
            Modal(() => Press("btNewGroup"), f =>
            {
                f.Controls.Find("txtName", true)[0].Text = "C3";
                f.Controls.Find("txtPath", true)[0].Text = path;
                Click(f, "确  定");
            });
            DCOMFlexGrid g = Groups;
            Assert.Equal(4, g.Rows.Count);
            Assert.Equal("C3", g[3, 0]);
            // The DBF name comes from the group name plus ".dbf".
            Assert.Equal("C3.dbf", g[3, frmManageConfig.LVITEM_COL_INSTDBF_IDX]);

            var dgv = (DataGridView)g;
            // Grid-view row 0 is group 00. Deleting it raises one box and leaves all four rows.
            dgv.CurrentCell = dgv[1, 0];
            Assert.Equal(1, Modal(() => Press("btDeleteGroup"), Say(DialogResult.OK)));
            Assert.Equal(4, g.Rows.Count);
            dgv.CurrentCell = dgv[1, 1];
            // Row 1 is A1; Yes confirms, leaving 00 and C3.
            Assert.Equal(1, Modal(() => Press("btDeleteGroup"), Say(DialogResult.Yes)));
            Assert.Equal(new[] { "00", "C3" }, new[] { g[1, 0], g[2, 0] });
        }

        [Fact]
        public void XMLUsers_NewResetPasswordDelete()
        {
            Open();
            ListView users = C<ListView>("lvXMLUser");
            // The password is typed twice, into both boxes.
            Modal(() => Press("btCreateXMLUser"), f =>
            {
                f.Controls.Find("txtName", true)[0].Text = "app2";
                f.Controls.Find("txtPassword", true)[0].Text = f.Controls.Find("txtPassword2", true)[0].Text = "p2";
                Click(f, "确  定");
            });
            Assert.Equal(new[] { "app1", "app2" }, users.Items.Cast<ListViewItem>().Select(i => i.Text));

            users.Items[0].Selected = true;
            Modal(() => Press("btChangePassword"), f =>
            {
                f.Controls.Find("txtPassword", true)[0].Text = f.Controls.Find("txtPassword2", true)[0].Text = "new";
                Click(f, "确  定");
            });
            // After its password is reset, app1's item sits at index 1, with the new password in
            // its Tag.
            var moved = (EtyXMLSTRMUIUser)users.Items[1].Tag;
            Assert.Equal("app1", moved.UserName);
            Assert.Equal("new", moved.Password);

            // Index 0 now holds app2, so deleting it leaves app1.
            users.Items[0].Selected = true;
            Assert.Equal(1, Modal(() => Press("btDelXMLUser"), Say(DialogResult.Yes)));
            Assert.Equal(new[] { "app1" }, users.Items.Cast<ListViewItem>().Select(i => i.Text));
        }

        [Fact]
        public void DataFolder_MissingOneReverted()
        {
            Open();
            C1FlexGrid data = C<C1FlexGrid>("c1fgBizFile");
            // One box, and the cell reverts to the folder it held before.
            Assert.Equal(1, Edit(data, 1, 0, Path.Combine(dir, "missing")));
            Assert.Equal(Sub("data"), data[1, 0]);
        }

        // The shared folder dialog still holds an earlier pick when it is cancelled; a typed upload
        // folder that exists is a change that OK saves.
        [Fact]
        public void Folders_CancelledBrowseKeepsTheCell_TypedUploadFolderIsAChange()
        {
            Open();
            // The dialog's private folder dialog is read by reflection and preset, so a cancelled
            // browse has an earlier pick to hand back.
            var browse = (FolderBrowserDialog)typeof(frmManageConfig).GetField("folderBrowserDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dlg);
            browse.SelectedPath = Sub("picked");
            C<TabControl>("tabConfig").SelectedTab = C<TabPage>("pageAnnounce");
            C1FlexGrid anno = C<C1FlexGrid>("c1fgAnnounce");
            ((DataGridView)anno).CurrentCell = ((DataGridView)anno)[0, 0];
            Assert.True(anno.BeginEdit(true));
            Button button = anno.Controls.OfType<Button>().Single(); // not selectable, so clicked as the mouse does
            // The browse dialog is answered Cancel; the cell keeps the announce folder, not the
            // preset pick.
            Assert.Equal(1, Modal(() => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty }), Say(DialogResult.Cancel)));
            Assert.Equal(Sub("anno"), anno[1, 0]);

            TextBox upload = C<TextBox>("txtAutoUploadFileDir");
            C<TabControl>("tabConfig").SelectedTab = C<TabPage>("pageOther");
            // The upload box gets focus and an existing folder is typed in, then validated.
            upload.Focus();
            upload.Text = Sub("up2");
            Validated(upload);
            string title = null;
            // OK asks the quit question, showing the typed folder counted as a change; No declines
            // it.
            Assert.Equal(1, Modal(() => Press("btnOk"), f => { title = f.Text; f.DialogResult = DialogResult.No; }));
            Assert.Equal("退出程序确认！", title);
        }
    }
}
