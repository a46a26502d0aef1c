/*
 * Edits the gateway's settings in a modal dialog: the group grid, data and announcement folders,
 * server addresses and rates, XML stream users, main/backup role and other options, on seven tab
 * pages kept in step with a tree. The constructor reads the stored values through the CTLInterface
 * controller and the shared ConfigInfoXML instance into fields and controls, then clears isDirty.
 * Change handlers compare control values with those fields and set isDirty when they differ. On
 * OK, an unchanged dialog just closes; a changed one is validated, then updateData copies the
 * controls into the fields, saveConfigData writes them, logs them and closes the main window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.MACL;

using C1.Win.C1FlexGrid;
using System.IO;

using System.Collections.Generic;
using System.Text;

using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.XMLStreamUI;
using MISAREN.Log;
using Microsoft.Win32;

namespace MISAREN.DCOM
    {
    public partial class frmManageConfig : System.Windows.Forms.Form
        {
        /// <summary>
        /// Column indices of the group grid; initInstTag, addInstGroupToInstTag and updateData all
        /// use them, so they must match the column layout loaded from the ColumnInfo resource.
        /// </summary>
        public const int LVITEM_COL_INSTGROUPNAME_IDX = 0;
        public const int LVITEM_COL_INSTGROUPPATH_IDX = 1;
        public const int LVITEM_COL_INSTFJYLSBS_IDX = 2;
        public const int LVITEM_COL_INSTCHECKFJYLSNUM_IDX = 3;
        public const int LVITEM_COL_INSTGROUPDESC_IDX = 4;
        public const int LVITEM_COL_INSTDBF_IDX = 5;
        private System.Windows.Forms.Panel panelTree;
        private System.Windows.Forms.Splitter splitterTree;
        private System.Windows.Forms.Panel panelPage;
        private System.Windows.Forms.TabControl tabConfig;
        private System.Windows.Forms.TabPage pageAnnounce;
        private System.Windows.Forms.TabPage pageInst;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.TreeView tvwConfig;
        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.RichTextBox richInfo;

        private System.Windows.Forms.TabPage pageServer;
        private C1.Win.C1FlexGrid.C1FlexGrid gridServer;
        private System.Windows.Forms.ImageList imageList;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// One row per group below the header row 0; each row's UserData holds the group entity it
        /// was filled from.
        /// </summary>
        private DCOMFlexGrid c1fgInstGroup;
        private System.Windows.Forms.Panel panelButton;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        private System.Windows.Forms.TabPage pageOther;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.NumericUpDown nudStoreDate;
        private System.Windows.Forms.CheckBox cbStoreTime;
        private System.Windows.Forms.Button btAutoUploadFileDir;
        private System.Windows.Forms.TextBox txtAutoUploadFileDir;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox cbAutoDnldManualMDTypeFile;
        /// <summary>
        /// A hidden drop-down that initInstTag sets as the editor of the prefix column;
        /// c1fgInstGroup_BeforeEdit refills its items before each edit.
        /// </summary>
        private System.Windows.Forms.ComboBox cbFJYLSNum;
        private System.Windows.Forms.CheckBox cbAutoBackup;
        private System.Windows.Forms.TabPage pageConfigNet;
        private System.Windows.Forms.Button btRemoveIP;
        private System.Windows.Forms.Button btAddIP;
        private System.Windows.Forms.ListBox lbIPAddress;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtSendSpeed;
        private System.Windows.Forms.TextBox txtRecvSpeed;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox cbUserEKey;
        private System.Windows.Forms.CheckBox cbIsLogXMLData;
        private System.Windows.Forms.TabPage pageXMLUI;
        private System.Windows.Forms.Button btDelXMLUser;
        private System.Windows.Forms.Button btCreateXMLUser;
        private System.Windows.Forms.ListView lvXMLUser;
        private System.Windows.Forms.ColumnHeader columnUsername;
        private System.Windows.Forms.ColumnHeader columnComment;
        private System.Windows.Forms.Button btChangePassword;
        /// <summary>
        /// Shown only while the data file or announcement file node is selected; its radio buttons
        /// write the short date format straight into ConfigInfoXML.
        /// </summary>
        private System.Windows.Forms.GroupBox gbDateTime_Format;
        private System.Windows.Forms.RadioButton rbDateTimeYYYYMMDD;
        private System.Windows.Forms.RadioButton rbDateTimeYYYYMD;
        private System.Windows.Forms.RadioButton rbDateTimeYYYYMMDD2;
        private System.Windows.Forms.TabPage pageMainPC;
        /// <summary>
        /// Visible only while the backup role is checked; saveConfigData reads it only in that
        /// case.
        /// </summary>
        private MISAREN.UI.IPAddressControl.IPAddressControl ipaddDCOMMainPC;
        private System.Windows.Forms.Label lbDCOMMainPC;
        private System.Windows.Forms.RadioButton rbDCOMMainPC;
        private System.Windows.Forms.RadioButton rbDCOMBackupPC;


        private Account account;

        #region Flags

        /// <summary>
        ///	标示配置已经更新
        /// </summary>
        private bool isDirty = false;

        /// <summary>
        /// 用户证书路径
        /// </summary>
        private string UserCertificatePath = null;

        /// <summary>
        /// 临时文件路径
        /// </summary>
        private string Temp_File_Dir = null;

        /// <summary>
        /// DOCE客户端配置
        /// </summary>
        private ConfigInfoXML config = ConfigInfoXML.GetInstance();
        #endregion

        /// <summary>
        /// 直接从磁盘加载数据,然后将配置显示在界面上
        /// </summary>
        private void initConfigTreeForm()
            {
            //配置树
            tvwConfig.Nodes.Clear();
            // The order of these children must match the tab order, because
            // tabConfig_SelectedIndexChanged selects them by index 0 to 6. Their texts must match
            // the case labels in tvwConfig_AfterSelect. The root uses image 2; each child uses
            // image 0 normally and 1 when selected.
            TreeNode rootNode = new TreeNode("系统配置", 2, 2);
            tvwConfig.Nodes.Add(rootNode);
            rootNode.Nodes.Add(new TreeNode("分组接口", 0, 1));
            rootNode.Nodes.Add(new TreeNode("数据文件", 0, 1));
            rootNode.Nodes.Add(new TreeNode("公告文件", 0, 1));
            rootNode.Nodes.Add(new TreeNode("网络配置", 0, 1));
            rootNode.Nodes.Add(new TreeNode("XML流接口配置", 0, 1));   
            rootNode.Nodes.Add(new TreeNode("主备切换配置", 0, 1));
            rootNode.Nodes.Add(new TreeNode("其他配置", 0, 1));
            tvwConfig.ExpandAll();
            // Selecting the first child raises tvwConfig_AfterSelect, which shows the group page
            // and its hint text.
            tvwConfig.SelectedNode = tvwConfig.Nodes[0].Nodes[0];
            }

        /// <summary>
        /// 直接从磁盘加载数据,然后将实时指令分组界面显示上
        /// </summary>
        private void initInstTag()
            { 
            // Cells in the prefix column are edited through the hidden cbFJYLSNum drop-down
            // instead of a text box.
            c1fgInstGroup.SetColEditor(cbFJYLSNum,LVITEM_COL_INSTFJYLSBS_IDX);
 
            //实时交易指令组
            instGroupInfo = ctlInterface.GetInstFileDires();

            //增加初始实时指令分组系统分组00到表格的第一行
            int rowIdx = 1;c1fgInstGroup.Tree.Style = TreeStyleFlags.Symbols | TreeStyleFlags.Lines;
            c1fgInstGroup.AllowMerging = AllowMergingEnum.Nodes;
            
            // The dictionary order decides where groups land, except for "00", which is always
            // inserted at row 1. Example: with A1, 00, B2 in that order, A1 goes to row 1, 00 is
            // inserted at row 1 and pushes A1 to row 2, and B2 is appended at row 3.
            foreach (KeyValuePair<string, EtyInstGroupInfo> kv in instGroupInfo)
            {
                EtyInstGroupInfo subInstGroup = kv.Value;

                Row newRow = null;
                if (subInstGroup.GroupName == "00")
                {
                    rowIdx = 1;
                }
                else
                {
                    rowIdx = c1fgInstGroup.Rows.Count;
                }

               
                // Insert shifts every row at or below rowIdx down by one, which is what puts "00"
                // first.
                newRow = c1fgInstGroup.Rows.Insert(rowIdx);

                newRow[LVITEM_COL_INSTGROUPPATH_IDX] = subInstGroup.GroupPath;
                newRow[LVITEM_COL_INSTGROUPDESC_IDX] = subInstGroup.Description;
                newRow[LVITEM_COL_INSTGROUPNAME_IDX] = subInstGroup.GroupName;
                newRow[LVITEM_COL_INSTDBF_IDX] = subInstGroup.DBF;
                // The prefix is shown as text; updateData turns it back with
                // ConvertStringToLSValue, so both conversions must agree.
                newRow[LVITEM_COL_INSTFJYLSBS_IDX] = EtyLSNumPrefix.ConvertLSValueToString(subInstGroup.LSPrefix);
                newRow[LVITEM_COL_INSTCHECKFJYLSNUM_IDX] = subInstGroup.IsCheckInst;
                // Keeps the entity that filled the row; updateData builds fresh entities from the
                // cell values rather than reading this.
                newRow.UserData = subInstGroup;
                //冻结开户列
                CellRange cr = new CellRange();
                // The system group's name and description cells get the "Frozen" style, and every
                // row's database cell does too; c1fgInstGroup_BeforeEdit separately cancels edits
                // to those cells.
                if (subInstGroup.GroupName == "00")
                {
                    cr = c1fgInstGroup.GetCellRange(rowIdx, LVITEM_COL_INSTGROUPNAME_IDX);
                    cr.Style = c1fgInstGroup.Styles["Frozen"];
                    cr = c1fgInstGroup.GetCellRange(rowIdx, LVITEM_COL_INSTGROUPDESC_IDX);
                    cr.Style = c1fgInstGroup.Styles["Frozen"];
                }
                
                cr = c1fgInstGroup.GetCellRange(rowIdx, LVITEM_COL_INSTDBF_IDX);
                cr.Style = c1fgInstGroup.Styles["Frozen"];
                
            }
            c1fgInstGroup.Focus();
            }

       
        private void initBizFileTag() {

            //初始化BCOM业务数据文件目录
            bizFileDir= ctlInterface.GetBizFileBaseDir();
            // The designer gives this grid two rows: header row 0 and row 1, which holds the
            // single folder; updateData reads the folder back from row 1.
            c1fgBizFile.Rows[1][0] = bizFileDir;

        }
        private void initAnnounceFileTag() {
            
            announceFileDir = ctlInterface.GetAnnounceFileBaseDir();
            // Same single-row layout as the data file grid: row 1 holds the announcement folder.
            c1fgAnnounce.Rows[1][0] = announceFileDir;

        }

        /// <summary>
        /// Setting the radio buttons can raise their CheckedChanged handlers, which set isDirty and
        /// the visibility again; the constructor clears isDirty after this runs. The stored address
        /// is copied in both branches, so switching to backup later shows it.
        /// </summary>
        private void initDCOMMainPCCfgTag() {
            if (config.IsDCOMMainPC == true)
            {
                rbDCOMMainPC.Checked = true;
                rbDCOMBackupPC.Checked = false;
                lbDCOMMainPC.Visible = false;
                ipaddDCOMMainPC.Visible = false;
                ipaddDCOMMainPC.Text = config.DCOMMainPCAddress;
            }
            else { 
                rbDCOMMainPC.Checked = false;
                rbDCOMBackupPC.Checked = true;
                lbDCOMMainPC.Visible = true;
                ipaddDCOMMainPC.Visible = true;
                ipaddDCOMMainPC.Text = config.DCOMMainPCAddress;
            }
            
        }

        private void initXMLTag() {
            // Each user becomes a two-column row with the entity in Tag. updateData rebuilds
            // xmlStrmUIUsers only from those Tags, so an item without an entity Tag is saved as
            // null.
            List<EtyXMLSTRMUIUser> xmlUserS = ctlInterface.GetXMLStrmUIUser();
            ListViewItem itemNew;
            foreach (EtyXMLSTRMUIUser etyXMLUser in xmlUserS)
            {
                itemNew = new ListViewItem(new string[] { etyXMLUser.UserName, etyXMLUser.Description });
                itemNew.Tag = etyXMLUser;
                this.lvXMLUser.Items.Add(itemNew);
                
            }


        }

        private void initOtherConfigTag() {
            // Each loaded value goes into its field before the matching control is set, so the
            // control's change handler compares equal values and does not mark the form changed.
            autoDnldMDTypeFile = ctlInterface.GetAutoDnldMDTypeFile();
            cbAutoDnldManualMDTypeFile.Checked = autoDnldMDTypeFile;

            storeFileDateCount = ctlInterface.GetStoreFileDateCount();
            // A stored count of zero or less means no limit: the box is checked and the spinner
            // disabled. A positive count goes into the spinner, whose Minimum is 1.
            if (0 < storeFileDateCount)
            {
                nudStoreDate.Enabled = true;
                nudStoreDate.Value = storeFileDateCount;
                cbStoreTime.Checked = false;
            }
            else
            {
                nudStoreDate.Enabled = false;
                cbStoreTime.Checked = true;
            }

            // Read only so saveConfigData can write it back unchanged; no control on this form
            // edits it.
            istUploadFileDir = ctlInterface.GetISTUploadFileDir();
            autoUploadFileDir = ctlInterface.GetAutoUploadFileDir();
            txtAutoUploadFileDir.Text = autoUploadFileDir;

            // The chained assignment sets the field first and the checkbox second, so
            // cbAutoBackup_CheckedChanged sees matching values; the next two lines work the same
            // way.
            cbAutoBackup.Checked = autoBackup=ctlInterface.GetAutoBackup();
            cbUserEKey.Checked = userEKey = ctlInterface.GetUseEKey();
            cbIsLogXMLData.Checked = isLogXMLData = ctlInterface.GetIsLogXMLData();
       }

        /// <summary>
        /// Setting SelectedIndex to 0 expects at least one loaded address; btRemoveIP_Click refuses
        /// to remove the last one.
        /// </summary>
        private void initNetTag()
            {
            //网络配置
            ipAddress = ctlInterface.GetServerAddress();
            lbIPAddress.Items.Clear();
            foreach (string s in ipAddress)
                {
                lbIPAddress.Items.Add(s);
                }
            lbIPAddress.SelectedIndex = 0;

            /*通信的接收的和发送的速率*/

            recvRate = ctlInterface.GetRecvRate();
            // The rates loaded here are the baselines SpeedSettingsValidated compares edits
            // against, and they are the values saved if the boxes are not edited.
            sendRate = ctlInterface.GetSendRate();

            // Shown as plain digits; both boxes take at most 8 characters, so updateData's
            // int.Parse stays within int range (99,999,999 is below 2,147,483,647).
            txtRecvSpeed.Text = recvRate.ToString();
            txtSendSpeed.Text = sendRate.ToString();
            }

        //选择一个文件夹
        private System.Windows.Forms.FolderBrowserDialog selectFolder = new FolderBrowserDialog();

        //D-COM主站服务器地址
        private List<string> ipAddress = new List<string>();
        /// <summary>
        /// Loaded rates in Kb/s; 0 means no limit, per the labels next to the boxes.
        /// </summary>
        private int recvRate = 0;
        private int sendRate = 0;

        /// <summary>
        /// Loaded values of the EKey and XML logging options; the checkbox handlers compare against
        /// them and updateData overwrites them from the checkboxes.
        /// </summary>
        private bool userEKey = false;
        private bool isLogXMLData = true;

        //配置管理器
        private MISAREN.DCOM.ControlerInterface.CTLInterface ctlInterface = null;
        /// <summary>
        /// The main window; handleExistProg sets its ForceQuitSystem and closes it after saving.
        /// </summary>
        private frmDCOM parentWin=null;

        //编辑中老的那个值
        private String oldEditValue = "";
        private System.Windows.Forms.TabPage pageBizFile;
        private System.Windows.Forms.Button btDeleteGroup;
        private System.Windows.Forms.Button btNewGroup;

        private C1.Win.C1FlexGrid.C1FlexGrid c1fgBizFile;
        private C1.Win.C1FlexGrid.C1FlexGrid c1fgAnnounce;
        /// <summary>
        /// Loaded from the controller and rebuilt by updateData keyed by the normalised group path,
        /// so two rows with the same path leave only the later one.
        /// </summary>
        private Dictionary<string,EtyInstGroupInfo> instGroupInfo;

        /// <summary>
        /// Null until updateData first runs; then rebuilt from the list view's Tags each time.
        /// </summary>
        private List<EtyXMLSTRMUIUser> xmlStrmUIUsers;
        private string bizFileDir;
        private string announceFileDir;
        private bool autoDnldMDTypeFile;
        private int storeFileDateCount;
        /// <summary>
        /// Round-tripped unchanged from load to save; only the log shows it.
        /// </summary>
        private string istUploadFileDir;

        /// <summary>
        /// Loaded auto-backup flag; the baseline for cbAutoBackup_CheckedChanged until updateData
        /// overwrites it.
        /// </summary>
        private bool autoBackup;

        /// <summary>
        /// Loaded auto-upload folder; txtAutoUploadFileDir_Validated compares new text against
        /// this, not against the text at focus time.
        /// </summary>
        private string autoUploadFileDir;
        
        //配置选择目录的时候,记录老的目录
        private string oldBizFileDir = "";
        /// <summary>
        /// Text of the announcement cell when editing began; c1fgAnnounce_AfterEdit restores it
        /// when the new folder does not exist.
        /// </summary>
        private string oldAnnoFileDir = "";
        /// <summary>
        /// Text of the upload folder box on entry; restored when the new folder does not exist.
        /// </summary>
        private string oldAutoUploadFileDir = "";

        /// <summary>
        /// The controller must be set before the init methods, since each reads from it. isDirty is
        /// cleared only after all pages are filled, and the group page is shown first.
        /// </summary>
        public frmManageConfig(Account globalAccount, MISAREN.DCOM.ControlerInterface.CTLInterface _ctlInterface, frmDCOM _parentWin)
            {
            InitializeComponent();

       
            this.account = globalAccount;
            this.ctlInterface = _ctlInterface;

            //初始化各节点
            this.initConfigTreeForm();
            this.initInstTag();
            this.initBizFileTag();
            this.initAnnounceFileTag();
            this.initNetTag();
            this.initOtherConfigTag();
            this.initXMLTag();
            this.initDCOMMainPCCfgTag();
            // Filling the pages raises the radio and address handlers, which mark the form changed.
            this.isDirty = false;
            
            //初始化默认显示的标签页
            this.tabConfig.SelectedTab = this.pageInst;
            // Sets the controller again with the same argument; the parent window is needed only
            // when saving.
            this.ctlInterface = _ctlInterface;
            this.parentWin = _parentWin;
            }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
            {
            // Only a disposing call releases the designer's components container; the base class
            // releases the form's own handles.
            if (disposing)
                {
                if (components != null)
                    {
                    components.Dispose();
                    }
                }
            base.Dispose(disposing);
            }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
            {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmManageConfig));
            this.panelTree = new System.Windows.Forms.Panel();
            this.tvwConfig = new System.Windows.Forms.TreeView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.splitterTree = new System.Windows.Forms.Splitter();
            this.panelPage = new System.Windows.Forms.Panel();
            this.panelTop = new System.Windows.Forms.Panel();
            this.tabConfig = new System.Windows.Forms.TabControl();
            this.pageInst = new System.Windows.Forms.TabPage();
            this.btDeleteGroup = new System.Windows.Forms.Button();
            this.btNewGroup = new System.Windows.Forms.Button();
            this.pageBizFile = new System.Windows.Forms.TabPage();
            this.c1fgBizFile = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.pageAnnounce = new System.Windows.Forms.TabPage();
            this.c1fgAnnounce = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.pageConfigNet = new System.Windows.Forms.TabPage();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.lbIPAddress = new System.Windows.Forms.ListBox();
            this.btRemoveIP = new System.Windows.Forms.Button();
            this.btAddIP = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.txtSendSpeed = new System.Windows.Forms.TextBox();
            this.txtRecvSpeed = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.pageXMLUI = new System.Windows.Forms.TabPage();
            this.lvXMLUser = new System.Windows.Forms.ListView();
            this.columnUsername = new System.Windows.Forms.ColumnHeader();
            this.columnComment = new System.Windows.Forms.ColumnHeader();
            this.btDelXMLUser = new System.Windows.Forms.Button();
            this.btCreateXMLUser = new System.Windows.Forms.Button();
            this.btChangePassword = new System.Windows.Forms.Button();
            this.pageMainPC = new System.Windows.Forms.TabPage();
            this.rbDCOMMainPC = new System.Windows.Forms.RadioButton();
            this.rbDCOMBackupPC = new System.Windows.Forms.RadioButton();
            this.lbDCOMMainPC = new System.Windows.Forms.Label();
            this.ipaddDCOMMainPC = new MISAREN.UI.IPAddressControl.IPAddressControl();
            this.pageOther = new System.Windows.Forms.TabPage();
            this.cbIsLogXMLData = new System.Windows.Forms.CheckBox();
            this.cbUserEKey = new System.Windows.Forms.CheckBox();
            this.cbAutoBackup = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbFJYLSNum = new System.Windows.Forms.ComboBox();
            this.nudStoreDate = new System.Windows.Forms.NumericUpDown();
            this.cbStoreTime = new System.Windows.Forms.CheckBox();
            this.btAutoUploadFileDir = new System.Windows.Forms.Button();
            this.txtAutoUploadFileDir = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbAutoDnldManualMDTypeFile = new System.Windows.Forms.CheckBox();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.gbDateTime_Format = new System.Windows.Forms.GroupBox();
            this.rbDateTimeYYYYMMDD = new System.Windows.Forms.RadioButton();
            this.rbDateTimeYYYYMD = new System.Windows.Forms.RadioButton();
            this.rbDateTimeYYYYMMDD2 = new System.Windows.Forms.RadioButton();
            this.richInfo = new System.Windows.Forms.RichTextBox();
            this.panelButton = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.pageServer = new System.Windows.Forms.TabPage();
            this.gridServer = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.c1fgInstGroup = new MISAREN.DCOM.DCOMFlexGrid();
            this.panelTree.SuspendLayout();
            this.panelPage.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.tabConfig.SuspendLayout();
            this.pageInst.SuspendLayout();
            this.pageBizFile.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1fgBizFile)).BeginInit();
            this.pageAnnounce.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.c1fgAnnounce)).BeginInit();
            this.pageConfigNet.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.pageXMLUI.SuspendLayout();
            this.pageMainPC.SuspendLayout();
            this.pageOther.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudStoreDate)).BeginInit();
            this.panelBottom.SuspendLayout();
            this.gbDateTime_Format.SuspendLayout();
            this.panelButton.SuspendLayout();
            this.pageServer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridServer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.c1fgInstGroup)).BeginInit();
            this.SuspendLayout();
            // 
            // panelTree
            // 
            this.panelTree.Controls.Add(this.tvwConfig);
            this.panelTree.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelTree.Location = new System.Drawing.Point(9, 9);
            this.panelTree.Name = "panelTree";
            this.panelTree.Size = new System.Drawing.Size(144, 350);
            this.panelTree.TabIndex = 0;
            // 
            // tvwConfig
            // 
            this.tvwConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvwConfig.ImageIndex = 0;
            this.tvwConfig.ImageList = this.imageList;
            this.tvwConfig.Location = new System.Drawing.Point(0, 0);
            this.tvwConfig.Name = "tvwConfig";
            this.tvwConfig.SelectedImageIndex = 0;
            this.tvwConfig.ShowRootLines = false;
            this.tvwConfig.Size = new System.Drawing.Size(144, 350);
            this.tvwConfig.TabIndex = 0;
            this.tvwConfig.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvwConfig_AfterSelect);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            this.imageList.Images.SetKeyName(2, "");
            this.imageList.Images.SetKeyName(3, "");
            this.imageList.Images.SetKeyName(4, "");
            // 
            // splitterTree
            // 
            this.splitterTree.Location = new System.Drawing.Point(153, 9);
            this.splitterTree.Name = "splitterTree";
            this.splitterTree.Size = new System.Drawing.Size(3, 350);
            this.splitterTree.TabIndex = 1;
            this.splitterTree.TabStop = false;
            // 
            // panelPage
            // 
            this.panelPage.Controls.Add(this.panelTop);
            this.panelPage.Controls.Add(this.panelBottom);
            this.panelPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPage.Location = new System.Drawing.Point(156, 9);
            this.panelPage.Name = "panelPage";
            this.panelPage.Size = new System.Drawing.Size(628, 350);
            this.panelPage.TabIndex = 2;
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.tabConfig);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(628, 262);
            this.panelTop.TabIndex = 2;
            // 
            // tabConfig
            // 
            this.tabConfig.Controls.Add(this.pageInst);
            this.tabConfig.Controls.Add(this.pageBizFile);
            this.tabConfig.Controls.Add(this.pageAnnounce);
            this.tabConfig.Controls.Add(this.pageConfigNet);
            this.tabConfig.Controls.Add(this.pageXMLUI);
            this.tabConfig.Controls.Add(this.pageMainPC);
            this.tabConfig.Controls.Add(this.pageOther);
            this.tabConfig.Location = new System.Drawing.Point(0, 0);
            this.tabConfig.Multiline = true;
            this.tabConfig.Name = "tabConfig";
            this.tabConfig.SelectedIndex = 0;
            this.tabConfig.Size = new System.Drawing.Size(625, 262);
            this.tabConfig.TabIndex = 0;
            this.tabConfig.SelectedIndexChanged += new System.EventHandler(this.tabConfig_SelectedIndexChanged);
            // 
            // pageInst
            // 
            this.pageInst.Controls.Add(this.btDeleteGroup);
            this.pageInst.Controls.Add(this.c1fgInstGroup);
            this.pageInst.Controls.Add(this.btNewGroup);
            this.pageInst.Location = new System.Drawing.Point(4, 22);
            this.pageInst.Name = "pageInst";
            this.pageInst.Size = new System.Drawing.Size(617, 236);
            this.pageInst.TabIndex = 2;
            this.pageInst.Text = "分组接口";
            this.pageInst.UseVisualStyleBackColor = true;
            // 
            // btDeleteGroup
            // 
            this.btDeleteGroup.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btDeleteGroup.BackgroundImage")));
            this.btDeleteGroup.Location = new System.Drawing.Point(539, 211);
            this.btDeleteGroup.Name = "btDeleteGroup";
            this.btDeleteGroup.Size = new System.Drawing.Size(75, 23);
            this.btDeleteGroup.TabIndex = 1;
            this.btDeleteGroup.Text = "删  除";
            this.btDeleteGroup.Click += new System.EventHandler(this.btDeleteGroup_Click);
            // 
            // btNewGroup
            // 
            this.btNewGroup.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btNewGroup.BackgroundImage")));
            this.btNewGroup.Location = new System.Drawing.Point(458, 212);
            this.btNewGroup.Name = "btNewGroup";
            this.btNewGroup.Size = new System.Drawing.Size(75, 23);
            this.btNewGroup.TabIndex = 0;
            this.btNewGroup.Text = "新  建";
            this.btNewGroup.Click += new System.EventHandler(this.btNewGroup_Click);
            // 
            // pageBizFile
            // 
            this.pageBizFile.Controls.Add(this.c1fgBizFile);
            this.pageBizFile.Location = new System.Drawing.Point(4, 22);
            this.pageBizFile.Name = "pageBizFile";
            this.pageBizFile.Size = new System.Drawing.Size(617, 236);
            this.pageBizFile.TabIndex = 5;
            this.pageBizFile.Text = "数据文件";
            this.pageBizFile.UseVisualStyleBackColor = true;
            // 
            // c1fgBizFile
            // 
            this.c1fgBizFile.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.c1fgBizFile.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.c1fgBizFile.ColumnInfo = "1,0,0,0,0,75,Columns:0{Width:506;Caption:\"数据文件目录\";}\t";
            this.c1fgBizFile.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c1fgBizFile.ExtendLastCol = true;
            this.c1fgBizFile.HighLight = C1.Win.C1FlexGrid.HighLightEnum.Never;
            this.c1fgBizFile.Location = new System.Drawing.Point(0, 0);
            this.c1fgBizFile.Name = "c1fgBizFile";
            this.c1fgBizFile.Rows.Count = 2;
            this.c1fgBizFile.Rows.DefaultSize = 17;
            this.c1fgBizFile.Size = new System.Drawing.Size(617, 236);
            this.c1fgBizFile.StyleInfo = resources.GetString("c1fgBizFile.StyleInfo");
            this.c1fgBizFile.TabIndex = 14;
            this.c1fgBizFile.Tree.LineColor = System.Drawing.Color.Transparent;
            this.c1fgBizFile.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgBizFile_BeforeEdit);
            this.c1fgBizFile.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgBizFile_AfterEdit);
            this.c1fgBizFile.CellButtonClick += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgBizFile_CellButtonClick);
            this.c1fgBizFile.Click += new System.EventHandler(this.c1fgBizFile_Click);
            // 
            // pageAnnounce
            // 
            this.pageAnnounce.Controls.Add(this.c1fgAnnounce);
            this.pageAnnounce.Location = new System.Drawing.Point(4, 22);
            this.pageAnnounce.Name = "pageAnnounce";
            this.pageAnnounce.Size = new System.Drawing.Size(617, 236);
            this.pageAnnounce.TabIndex = 1;
            this.pageAnnounce.Text = "公告文件";
            this.pageAnnounce.UseVisualStyleBackColor = true;
            // 
            // c1fgAnnounce
            // 
            this.c1fgAnnounce.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.c1fgAnnounce.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.c1fgAnnounce.ColumnInfo = "1,0,0,0,0,75,Columns:0{Width:505;Caption:\"公告文件目录\";}\t";
            this.c1fgAnnounce.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c1fgAnnounce.ExtendLastCol = true;
            this.c1fgAnnounce.HighLight = C1.Win.C1FlexGrid.HighLightEnum.Never;
            this.c1fgAnnounce.Location = new System.Drawing.Point(0, 0);
            this.c1fgAnnounce.Name = "c1fgAnnounce";
            this.c1fgAnnounce.Rows.Count = 2;
            this.c1fgAnnounce.Rows.DefaultSize = 17;
            this.c1fgAnnounce.Size = new System.Drawing.Size(617, 236);
            this.c1fgAnnounce.StyleInfo = resources.GetString("c1fgAnnounce.StyleInfo");
            this.c1fgAnnounce.TabIndex = 14;
            this.c1fgAnnounce.Tree.LineColor = System.Drawing.Color.Transparent;
            this.c1fgAnnounce.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgAnnounce_BeforeEdit);
            this.c1fgAnnounce.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgAnnounce_AfterEdit);
            this.c1fgAnnounce.CellButtonClick += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgAnnounce_CellButtonClick);
            // 
            // pageConfigNet
            // 
            this.pageConfigNet.Controls.Add(this.label4);
            this.pageConfigNet.Controls.Add(this.groupBox3);
            this.pageConfigNet.Controls.Add(this.label3);
            this.pageConfigNet.Controls.Add(this.txtSendSpeed);
            this.pageConfigNet.Controls.Add(this.txtRecvSpeed);
            this.pageConfigNet.Controls.Add(this.label5);
            this.pageConfigNet.Controls.Add(this.label6);
            this.pageConfigNet.Location = new System.Drawing.Point(4, 22);
            this.pageConfigNet.Name = "pageConfigNet";
            this.pageConfigNet.Size = new System.Drawing.Size(617, 236);
            this.pageConfigNet.TabIndex = 7;
            this.pageConfigNet.Text = "网络配置";
            this.pageConfigNet.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(345, 47);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 12);
            this.label4.TabIndex = 9;
            this.label4.Text = "接收速率：";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.lbIPAddress);
            this.groupBox3.Controls.Add(this.btRemoveIP);
            this.groupBox3.Controls.Add(this.btAddIP);
            this.groupBox3.Location = new System.Drawing.Point(15, 6);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(312, 220);
            this.groupBox3.TabIndex = 9;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "D-COM主站服务器IP配置";
            // 
            // lbIPAddress
            // 
            this.lbIPAddress.FormattingEnabled = true;
            this.lbIPAddress.ItemHeight = 12;
            this.lbIPAddress.Location = new System.Drawing.Point(16, 20);
            this.lbIPAddress.Name = "lbIPAddress";
            this.lbIPAddress.Size = new System.Drawing.Size(275, 148);
            this.lbIPAddress.TabIndex = 4;
            // 
            // btRemoveIP
            // 
            this.btRemoveIP.Location = new System.Drawing.Point(216, 181);
            this.btRemoveIP.Name = "btRemoveIP";
            this.btRemoveIP.Size = new System.Drawing.Size(75, 23);
            this.btRemoveIP.TabIndex = 7;
            this.btRemoveIP.Text = "删除IP";
            this.btRemoveIP.UseVisualStyleBackColor = true;
            this.btRemoveIP.Click += new System.EventHandler(this.btRemoveIP_Click);
            // 
            // btAddIP
            // 
            this.btAddIP.Location = new System.Drawing.Point(135, 181);
            this.btAddIP.Name = "btAddIP";
            this.btAddIP.Size = new System.Drawing.Size(75, 23);
            this.btAddIP.TabIndex = 6;
            this.btAddIP.Text = "增加IP";
            this.btAddIP.UseVisualStyleBackColor = true;
            this.btAddIP.Click += new System.EventHandler(this.btAddIP_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(345, 13);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 8;
            this.label3.Text = "发送速率：";
            // 
            // txtSendSpeed
            // 
            this.txtSendSpeed.Location = new System.Drawing.Point(416, 10);
            this.txtSendSpeed.MaxLength = 8;
            this.txtSendSpeed.Name = "txtSendSpeed";
            this.txtSendSpeed.Size = new System.Drawing.Size(44, 21);
            this.txtSendSpeed.TabIndex = 10;
            this.txtSendSpeed.TextChanged += new System.EventHandler(this.txtSendSpeed_TextChanged);
            this.txtSendSpeed.Validated += new System.EventHandler(this.SpeedSettingsValidated);
            // 
            // txtRecvSpeed
            // 
            this.txtRecvSpeed.Location = new System.Drawing.Point(416, 44);
            this.txtRecvSpeed.MaxLength = 8;
            this.txtRecvSpeed.Name = "txtRecvSpeed";
            this.txtRecvSpeed.Size = new System.Drawing.Size(44, 21);
            this.txtRecvSpeed.TabIndex = 11;
            this.txtRecvSpeed.Validated += new System.EventHandler(this.SpeedSettingsValidated);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(466, 13);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(131, 12);
            this.label5.TabIndex = 12;
            this.label5.Text = "Kb/s（0，表示不限速）";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(466, 47);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(131, 12);
            this.label6.TabIndex = 13;
            this.label6.Text = "Kb/s（0，表示不限速）";
            // 
            // pageXMLUI
            // 
            this.pageXMLUI.Controls.Add(this.lvXMLUser);
            this.pageXMLUI.Controls.Add(this.btDelXMLUser);
            this.pageXMLUI.Controls.Add(this.btCreateXMLUser);
            this.pageXMLUI.Controls.Add(this.btChangePassword);
            this.pageXMLUI.Location = new System.Drawing.Point(4, 22);
            this.pageXMLUI.Name = "pageXMLUI";
            this.pageXMLUI.Padding = new System.Windows.Forms.Padding(3);
            this.pageXMLUI.Size = new System.Drawing.Size(617, 236);
            this.pageXMLUI.TabIndex = 8;
            this.pageXMLUI.Text = "XML流接口配置";
            this.pageXMLUI.UseVisualStyleBackColor = true;
            // 
            // lvXMLUser
            // 
            this.lvXMLUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvXMLUser.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnUsername,
            this.columnComment});
            this.lvXMLUser.FullRowSelect = true;
            this.lvXMLUser.Location = new System.Drawing.Point(3, 6);
            this.lvXMLUser.MultiSelect = false;
            this.lvXMLUser.Name = "lvXMLUser";
            this.lvXMLUser.Size = new System.Drawing.Size(608, 196);
            this.lvXMLUser.TabIndex = 18;
            this.lvXMLUser.UseCompatibleStateImageBehavior = false;
            this.lvXMLUser.View = System.Windows.Forms.View.Details;
            // 
            // columnUsername
            // 
            this.columnUsername.Text = "用户系统标识(AppIdr)";
            this.columnUsername.Width = 176;
            // 
            // columnComment
            // 
            this.columnComment.Text = "描述";
            this.columnComment.Width = 219;
            // 
            // btDelXMLUser
            // 
            this.btDelXMLUser.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btDelXMLUser.BackgroundImage")));
            this.btDelXMLUser.Location = new System.Drawing.Point(536, 208);
            this.btDelXMLUser.Name = "btDelXMLUser";
            this.btDelXMLUser.Size = new System.Drawing.Size(75, 23);
            this.btDelXMLUser.TabIndex = 17;
            this.btDelXMLUser.Text = "删  除";
            this.btDelXMLUser.Click += new System.EventHandler(this.btDelXMLUser_Click);
            // 
            // btCreateXMLUser
            // 
            this.btCreateXMLUser.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btCreateXMLUser.BackgroundImage")));
            this.btCreateXMLUser.Location = new System.Drawing.Point(374, 208);
            this.btCreateXMLUser.Name = "btCreateXMLUser";
            this.btCreateXMLUser.Size = new System.Drawing.Size(75, 23);
            this.btCreateXMLUser.TabIndex = 16;
            this.btCreateXMLUser.Text = "新  建";
            this.btCreateXMLUser.Click += new System.EventHandler(this.CreateXMLUser_Click);
            // 
            // btChangePassword
            // 
            this.btChangePassword.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btChangePassword.BackgroundImage")));
            this.btChangePassword.Location = new System.Drawing.Point(455, 208);
            this.btChangePassword.Name = "btChangePassword";
            this.btChangePassword.Size = new System.Drawing.Size(75, 23);
            this.btChangePassword.TabIndex = 19;
            this.btChangePassword.Text = "重置密码";
            this.btChangePassword.Click += new System.EventHandler(this.btChangePassword_Click);
            // 
            // pageMainPC
            // 
            this.pageMainPC.Controls.Add(this.ipaddDCOMMainPC);
            this.pageMainPC.Controls.Add(this.lbDCOMMainPC);
            this.pageMainPC.Controls.Add(this.rbDCOMMainPC);
            this.pageMainPC.Controls.Add(this.rbDCOMBackupPC);
            this.pageMainPC.Location = new System.Drawing.Point(4, 22);
            this.pageMainPC.Name = "pageMainPC";
            this.pageMainPC.Size = new System.Drawing.Size(617, 236);
            this.pageMainPC.TabIndex = 9;
            this.pageMainPC.Text = "主备切换配置";
            this.pageMainPC.UseVisualStyleBackColor = true;
            // 
            // rbDCOMMainPC
            // 
            this.rbDCOMMainPC.AutoSize = true;
            this.rbDCOMMainPC.Checked = true;
            this.rbDCOMMainPC.Location = new System.Drawing.Point(31, 27);
            this.rbDCOMMainPC.Name = "rbDCOMMainPC";
            this.rbDCOMMainPC.Size = new System.Drawing.Size(173, 16);
            this.rbDCOMMainPC.TabIndex = 9;
            this.rbDCOMMainPC.TabStop = true;
            this.rbDCOMMainPC.Text = "将D-COM网关设置为主用机器";
            this.rbDCOMMainPC.UseVisualStyleBackColor = true;
            this.rbDCOMMainPC.CheckedChanged += new System.EventHandler(this.rbDCOMMainPC_CheckedChanged);
            // 
            // rbDCOMBackupPC
            // 
            this.rbDCOMBackupPC.AutoSize = true;
            this.rbDCOMBackupPC.Location = new System.Drawing.Point(31, 65);
            this.rbDCOMBackupPC.Name = "rbDCOMBackupPC";
            this.rbDCOMBackupPC.Size = new System.Drawing.Size(173, 16);
            this.rbDCOMBackupPC.TabIndex = 10;
            this.rbDCOMBackupPC.Text = "将D-COM网关设置为备用机器";
            this.rbDCOMBackupPC.UseVisualStyleBackColor = true;
            this.rbDCOMBackupPC.CheckedChanged += new System.EventHandler(this.rbDCOMBackupPC_CheckedChanged);
            // 
            // lbDCOMMainPC
            // 
            this.lbDCOMMainPC.AutoSize = true;
            this.lbDCOMMainPC.Location = new System.Drawing.Point(31, 103);
            this.lbDCOMMainPC.Name = "lbDCOMMainPC";
            this.lbDCOMMainPC.Size = new System.Drawing.Size(149, 12);
            this.lbDCOMMainPC.TabIndex = 11;
            this.lbDCOMMainPC.Text = "D-COM网关主用机器IP地址:";
            // 
            // ipaddDCOMMainPC
            // 
            this.ipaddDCOMMainPC.AllowInternalTab = false;
            this.ipaddDCOMMainPC.AutoHeight = true;
            this.ipaddDCOMMainPC.BackColor = System.Drawing.SystemColors.Window;
            this.ipaddDCOMMainPC.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ipaddDCOMMainPC.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.ipaddDCOMMainPC.Location = new System.Drawing.Point(186, 100);
            this.ipaddDCOMMainPC.MinimumSize = new System.Drawing.Size(96, 21);
            this.ipaddDCOMMainPC.Name = "ipaddDCOMMainPC";
            this.ipaddDCOMMainPC.ReadOnly = false;
            this.ipaddDCOMMainPC.Size = new System.Drawing.Size(139, 21);
            this.ipaddDCOMMainPC.TabIndex = 12;
            this.ipaddDCOMMainPC.Text = "...";
            this.ipaddDCOMMainPC.TextChanged += new System.EventHandler(this.ipaddDCOMMainPC_TextChanged);
            // 
            // pageOther
            // 
            this.pageOther.Controls.Add(this.cbIsLogXMLData);
            this.pageOther.Controls.Add(this.cbUserEKey);
            this.pageOther.Controls.Add(this.cbAutoBackup);
            this.pageOther.Controls.Add(this.groupBox1);
            this.pageOther.Controls.Add(this.btAutoUploadFileDir);
            this.pageOther.Controls.Add(this.txtAutoUploadFileDir);
            this.pageOther.Controls.Add(this.label1);
            this.pageOther.Controls.Add(this.cbAutoDnldManualMDTypeFile);
            this.pageOther.Location = new System.Drawing.Point(4, 22);
            this.pageOther.Name = "pageOther";
            this.pageOther.Padding = new System.Windows.Forms.Padding(3);
            this.pageOther.Size = new System.Drawing.Size(617, 236);
            this.pageOther.TabIndex = 6;
            this.pageOther.Text = "其他配置";
            this.pageOther.UseVisualStyleBackColor = true;
            this.pageOther.Click += new System.EventHandler(this.pageOther_Click);
            // 
            // cbIsLogXMLData
            // 
            this.cbIsLogXMLData.AutoSize = true;
            this.cbIsLogXMLData.Location = new System.Drawing.Point(302, 14);
            this.cbIsLogXMLData.Name = "cbIsLogXMLData";
            this.cbIsLogXMLData.Size = new System.Drawing.Size(102, 16);
            this.cbIsLogXMLData.TabIndex = 11;
            this.cbIsLogXMLData.Text = "记录XML流数据";
            this.cbIsLogXMLData.UseVisualStyleBackColor = true;
            this.cbIsLogXMLData.CheckedChanged += new System.EventHandler(this.cbIsLogXMLData_CheckedChanged);
            // 
            // cbUserEKey
            // 
            this.cbUserEKey.AutoSize = true;
            this.cbUserEKey.Location = new System.Drawing.Point(55, 14);
            this.cbUserEKey.Name = "cbUserEKey";
            this.cbUserEKey.Size = new System.Drawing.Size(72, 16);
            this.cbUserEKey.TabIndex = 10;
            this.cbUserEKey.Text = "使用EKey";
            this.cbUserEKey.UseVisualStyleBackColor = true;
            this.cbUserEKey.CheckedChanged += new System.EventHandler(this.cbUserEKey_CheckedChanged);
            // 
            // cbAutoBackup
            // 
            this.cbAutoBackup.AutoSize = true;
            this.cbAutoBackup.Location = new System.Drawing.Point(55, 150);
            this.cbAutoBackup.Name = "cbAutoBackup";
            this.cbAutoBackup.Size = new System.Drawing.Size(72, 16);
            this.cbAutoBackup.TabIndex = 9;
            this.cbAutoBackup.Text = "自动备份";
            this.cbAutoBackup.UseVisualStyleBackColor = true;
            this.cbAutoBackup.CheckedChanged += new System.EventHandler(this.cbAutoBackup_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbFJYLSNum);
            this.groupBox1.Controls.Add(this.nudStoreDate);
            this.groupBox1.Controls.Add(this.cbStoreTime);
            this.groupBox1.Location = new System.Drawing.Point(6, 51);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(605, 91);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "历史文件保留天数";
            // 
            // cbFJYLSNum
            // 
            this.cbFJYLSNum.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFJYLSNum.FormattingEnabled = true;
            this.cbFJYLSNum.Location = new System.Drawing.Point(121, 26);
            this.cbFJYLSNum.Name = "cbFJYLSNum";
            this.cbFJYLSNum.Size = new System.Drawing.Size(121, 20);
            this.cbFJYLSNum.TabIndex = 5;
            this.cbFJYLSNum.Visible = false;
            this.cbFJYLSNum.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.cbFJYLSNum_MouseDoubleClick);
            // 
            // nudStoreDate
            // 
            this.nudStoreDate.Location = new System.Drawing.Point(49, 27);
            this.nudStoreDate.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudStoreDate.Name = "nudStoreDate";
            this.nudStoreDate.Size = new System.Drawing.Size(50, 21);
            this.nudStoreDate.TabIndex = 2;
            this.nudStoreDate.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.nudStoreDate.Leave += new System.EventHandler(this.nudStoreDate_Leave);
            // 
            // cbStoreTime
            // 
            this.cbStoreTime.AutoSize = true;
            this.cbStoreTime.Location = new System.Drawing.Point(49, 58);
            this.cbStoreTime.Name = "cbStoreTime";
            this.cbStoreTime.Size = new System.Drawing.Size(60, 16);
            this.cbStoreTime.TabIndex = 3;
            this.cbStoreTime.Text = "不限制";
            this.cbStoreTime.UseVisualStyleBackColor = true;
            this.cbStoreTime.CheckedChanged += new System.EventHandler(this.cbStoreTime_CheckedChanged);
            // 
            // btAutoUploadFileDir
            // 
            this.btAutoUploadFileDir.Location = new System.Drawing.Point(532, 197);
            this.btAutoUploadFileDir.Name = "btAutoUploadFileDir";
            this.btAutoUploadFileDir.Size = new System.Drawing.Size(32, 23);
            this.btAutoUploadFileDir.TabIndex = 8;
            this.btAutoUploadFileDir.Text = "...";
            this.btAutoUploadFileDir.UseVisualStyleBackColor = true;
            this.btAutoUploadFileDir.Click += new System.EventHandler(this.btAutoUploadFileDir_Click);
            // 
            // txtAutoUploadFileDir
            // 
            this.txtAutoUploadFileDir.Location = new System.Drawing.Point(166, 198);
            this.txtAutoUploadFileDir.Name = "txtAutoUploadFileDir";
            this.txtAutoUploadFileDir.Size = new System.Drawing.Size(356, 21);
            this.txtAutoUploadFileDir.TabIndex = 7;
            this.txtAutoUploadFileDir.Enter += new System.EventHandler(this.txtAutoUploadFileDir_Enter);
            this.txtAutoUploadFileDir.Validated += new System.EventHandler(this.txtAutoUploadFileDir_Validated);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(53, 201);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(107, 12);
            this.label1.TabIndex = 5;
            this.label1.Text = "自动上传文件目录:";
            // 
            // cbAutoDnldManualMDTypeFile
            // 
            this.cbAutoDnldManualMDTypeFile.AutoSize = true;
            this.cbAutoDnldManualMDTypeFile.Location = new System.Drawing.Point(55, 174);
            this.cbAutoDnldManualMDTypeFile.Name = "cbAutoDnldManualMDTypeFile";
            this.cbAutoDnldManualMDTypeFile.Size = new System.Drawing.Size(252, 16);
            this.cbAutoDnldManualMDTypeFile.TabIndex = 0;
            this.cbAutoDnldManualMDTypeFile.Text = "自动下载所有文件(包括手动下载类型文件)";
            this.cbAutoDnldManualMDTypeFile.UseVisualStyleBackColor = true;
            this.cbAutoDnldManualMDTypeFile.CheckedChanged += new System.EventHandler(this.cbAutoDnldManualMDTypeFile_CheckedChanged);
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.gbDateTime_Format);
            this.panelBottom.Controls.Add(this.richInfo);
            this.panelBottom.Controls.Add(this.panelButton);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 262);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(628, 88);
            this.panelBottom.TabIndex = 1;
            // 
            // gbDateTime_Format
            // 
            this.gbDateTime_Format.Controls.Add(this.rbDateTimeYYYYMMDD2);
            this.gbDateTime_Format.Controls.Add(this.rbDateTimeYYYYMMDD);
            this.gbDateTime_Format.Controls.Add(this.rbDateTimeYYYYMD);
            this.gbDateTime_Format.Location = new System.Drawing.Point(0, 18);
            this.gbDateTime_Format.Name = "gbDateTime_Format";
            this.gbDateTime_Format.Size = new System.Drawing.Size(628, 30);
            this.gbDateTime_Format.TabIndex = 3;
            this.gbDateTime_Format.TabStop = false;
            this.gbDateTime_Format.Visible = false;
            // 
            // rbDateTimeYYYYMMDD
            // 
            this.rbDateTimeYYYYMMDD.AutoSize = true;
            this.rbDateTimeYYYYMMDD.Location = new System.Drawing.Point(274, 11);
            this.rbDateTimeYYYYMMDD.Name = "rbDateTimeYYYYMMDD";
            this.rbDateTimeYYYYMMDD.Size = new System.Drawing.Size(83, 16);
            this.rbDateTimeYYYYMMDD.TabIndex = 1;
            this.rbDateTimeYYYYMMDD.Text = "YYYY-MM-DD";
            this.rbDateTimeYYYYMMDD.UseVisualStyleBackColor = true;
            this.rbDateTimeYYYYMMDD.Click += new System.EventHandler(this.rbDateTimeYYYYMMDD_Click);
            // 
            // rbDateTimeYYYYMD
            // 
            this.rbDateTimeYYYYMD.AutoSize = true;
            this.rbDateTimeYYYYMD.Location = new System.Drawing.Point(113, 11);
            this.rbDateTimeYYYYMD.Name = "rbDateTimeYYYYMD";
            this.rbDateTimeYYYYMD.Size = new System.Drawing.Size(71, 16);
            this.rbDateTimeYYYYMD.TabIndex = 0;
            this.rbDateTimeYYYYMD.Text = "YYYY-M-D";
            this.rbDateTimeYYYYMD.UseVisualStyleBackColor = true;
            this.rbDateTimeYYYYMD.Click += new System.EventHandler(this.rbDateTimeYYYYMD_Click);
            // 
            // rbDateTimeYYYYMMDD2
            // 
            this.rbDateTimeYYYYMMDD2.AutoSize = true;
            this.rbDateTimeYYYYMMDD2.Location = new System.Drawing.Point(454, 11);
            this.rbDateTimeYYYYMMDD2.Name = "rbDateTimeYYYYMMDD2";
            this.rbDateTimeYYYYMMDD2.Size = new System.Drawing.Size(71, 16);
            this.rbDateTimeYYYYMMDD2.TabIndex = 2;
            this.rbDateTimeYYYYMMDD2.Text = "YYYYMMDD";
            this.rbDateTimeYYYYMMDD2.UseVisualStyleBackColor = true;
            this.rbDateTimeYYYYMMDD2.Click += new System.EventHandler(this.rbDateTimeYYYYMMDD2_Click);
            // 
            // richInfo
            // 
            this.richInfo.BackColor = System.Drawing.SystemColors.Info;
            this.richInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richInfo.Location = new System.Drawing.Point(0, 0);
            this.richInfo.Name = "richInfo";
            this.richInfo.ReadOnly = true;
            this.richInfo.Size = new System.Drawing.Size(628, 48);
            this.richInfo.TabIndex = 1;
            this.richInfo.Text = "提示信息";
            // 
            // panelButton
            // 
            this.panelButton.Controls.Add(this.btnCancel);
            this.panelButton.Controls.Add(this.btnOk);
            this.panelButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButton.Location = new System.Drawing.Point(0, 48);
            this.panelButton.Name = "panelButton";
            this.panelButton.Size = new System.Drawing.Size(628, 40);
            this.panelButton.TabIndex = 2;
            // 
            // btnCancel
            // 
            this.btnCancel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnCancel.BackgroundImage")));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(377, 16);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "取  消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnOk.BackgroundImage")));
            this.btnOk.Location = new System.Drawing.Point(177, 16);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "确  定";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // pageServer
            // 
            this.pageServer.Controls.Add(this.gridServer);
            this.pageServer.Location = new System.Drawing.Point(4, 21);
            this.pageServer.Name = "pageServer";
            this.pageServer.Size = new System.Drawing.Size(561, 192);
            this.pageServer.TabIndex = 3;
            this.pageServer.Text = "服务器配置";
            // 
            // gridServer
            // 
            this.gridServer.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.gridServer.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.gridServer.ColumnInfo = "10,1,0,0,0,75,Columns:";
            this.gridServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridServer.ExtendLastCol = true;
            this.gridServer.HighLight = C1.Win.C1FlexGrid.HighLightEnum.Never;
            this.gridServer.Location = new System.Drawing.Point(0, 0);
            this.gridServer.Name = "gridServer";
            this.gridServer.Rows.DefaultSize = 17;
            this.gridServer.Size = new System.Drawing.Size(561, 192);
            this.gridServer.StyleInfo = resources.GetString("gridServer.StyleInfo");
            this.gridServer.TabIndex = 0;
            this.gridServer.Tree.LineColor = System.Drawing.Color.Transparent;
            this.gridServer.AfterSelChange += new C1.Win.C1FlexGrid.RangeEventHandler(this.gridServer_AfterSelChange);
            this.gridServer.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.gridServer_BeforeEdit);
            this.gridServer.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.gridServer_AfterEdit);
            this.gridServer.ValidateEdit += new C1.Win.C1FlexGrid.ValidateEditEventHandler(this.gridServer_ValidateEdit);
            // 
            // c1fgInstGroup
            // 
            this.c1fgInstGroup.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.c1fgInstGroup.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.c1fgInstGroup.ColumnInfo = resources.GetString("c1fgInstGroup.ColumnInfo");
            this.c1fgInstGroup.Dock = System.Windows.Forms.DockStyle.Top;
            this.c1fgInstGroup.ExtendLastCol = true;
            this.c1fgInstGroup.FocusRect = C1.Win.C1FlexGrid.FocusRectEnum.Solid;
            this.c1fgInstGroup.Location = new System.Drawing.Point(0, 0);
            this.c1fgInstGroup.Name = "c1fgInstGroup";
            this.c1fgInstGroup.Rows.Count = 1;
            this.c1fgInstGroup.Rows.DefaultSize = 17;
            this.c1fgInstGroup.ShowCursor = true;
            this.c1fgInstGroup.Size = new System.Drawing.Size(617, 208);
            this.c1fgInstGroup.StyleInfo = resources.GetString("c1fgInstGroup.StyleInfo");
            this.c1fgInstGroup.TabIndex = 13;
            this.c1fgInstGroup.Tree.LineColor = System.Drawing.Color.Transparent;
            this.c1fgInstGroup.BeforeRowColChange += new C1.Win.C1FlexGrid.RangeEventHandler(this.c1fgInstGroup_BeforeRowColChange);
            this.c1fgInstGroup.BeforeSelChange += new C1.Win.C1FlexGrid.RangeEventHandler(this.c1fgInstGroup_BeforeSelChange);
            this.c1fgInstGroup.AfterSelChange += new C1.Win.C1FlexGrid.RangeEventHandler(this.gridLocal_AfterSelChange);
            this.c1fgInstGroup.RowColChange += new System.EventHandler(this.c1fgInstGroup_RowColChange);
            this.c1fgInstGroup.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgInstGroup_BeforeEdit);
            this.c1fgInstGroup.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.gridLocal_AfterEdit);
            this.c1fgInstGroup.CellButtonClick += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgInstGroup_CellButtonClick);
            this.c1fgInstGroup.ValidateEdit += new C1.Win.C1FlexGrid.ValidateEditEventHandler(this.gridLocal_ValidateEdit);
            this.c1fgInstGroup.ChangeEdit += new System.EventHandler(this.c1fgInstGroup_ChangeEdit);
            this.c1fgInstGroup.CellChanged += new C1.Win.C1FlexGrid.RowColEventHandler(this.c1fgInstGroup_CellChanged);
            this.c1fgInstGroup.DoubleClick += new System.EventHandler(this.c1fgInstGroup_DoubleClick);
            this.c1fgInstGroup.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.c1fgInstGroup_MouseDoubleClick);
            // 
            // frmManageConfig
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(793, 368);
            this.Controls.Add(this.panelPage);
            this.Controls.Add(this.splitterTree);
            this.Controls.Add(this.panelTree);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmManageConfig";
            this.Padding = new System.Windows.Forms.Padding(9);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "配置";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ConfigDialog_Closing);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmManageConfig_FormClosing);
            this.Load += new System.EventHandler(this.frmManageConfig_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmManageConfig_KeyDown);
            this.panelTree.ResumeLayout(false);
            this.panelPage.ResumeLayout(false);
            this.panelTop.ResumeLayout(false);
            this.tabConfig.ResumeLayout(false);
            this.pageInst.ResumeLayout(false);
            this.pageBizFile.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c1fgBizFile)).EndInit();
            this.pageAnnounce.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.c1fgAnnounce)).EndInit();
            this.pageConfigNet.ResumeLayout(false);
            this.pageConfigNet.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.pageXMLUI.ResumeLayout(false);
            this.pageMainPC.ResumeLayout(false);
            this.pageMainPC.PerformLayout();
            this.pageOther.ResumeLayout(false);
            this.pageOther.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudStoreDate)).EndInit();
            this.panelBottom.ResumeLayout(false);
            this.gbDateTime_Format.ResumeLayout(false);
            this.gbDateTime_Format.PerformLayout();
            this.panelButton.ResumeLayout(false);
            this.pageServer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridServer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.c1fgInstGroup)).EndInit();
            this.ResumeLayout(false);

            }
        #endregion

        #region 事件处理
        /// <summary>
        /// 设置树点击事件
        /// </summary>
        private void tvwConfig_AfterSelect(object sender, TreeViewEventArgs e)
            {
            // Matches on the node text set in initConfigTreeForm; the root "系统配置" matches no case
            // and changes nothing. strChmIndex sets the help topic F1 opens; the XML and
            // main/backup cases leave it as it was.
            switch (e.Node.Text)
                {

                // Setting SelectedTab raises tabConfig_SelectedIndexChanged, which selects the
                // node for that tab, so tree and tabs stay in step whichever one the user clicks.
                case "分组接口":
                    this.tabConfig.SelectedTab = this.pageInst;
                    this.richInfo.Text = "配置分组接口目录";
                    this.gbDateTime_Format.Visible = false;
                    CGlobalDefine.strChmIndex = "分组接口";
                    break;
                case "数据文件":
                    this.tabConfig.SelectedTab = this.pageBizFile;
                    this.richInfo.Text = "配置数据文件目录";
                    // Checks the radio button matching the stored date format before the group
                    // becomes visible; setting Checked raises no Click, so this does not mark the
                    // form changed.
                    this.rbDateTimeFocus();
                    this.gbDateTime_Format.Visible = true;
                    CGlobalDefine.strChmIndex = "数据文件";
                    break;
                case "公告文件":
                    this.tabConfig.SelectedTab = this.pageAnnounce;
                    this.richInfo.Text = "配置公告文件目录";
                    this.rbDateTimeFocus();
                    this.gbDateTime_Format.Visible = true;
                    CGlobalDefine.strChmIndex = "公告文件";
                    break;
                case "网络配置":
                    this.tabConfig.SelectedTab = this.pageConfigNet;
                    this.richInfo.Text = "D-COM主站服务器IP地址";
                    this.gbDateTime_Format.Visible = false;
                    CGlobalDefine.strChmIndex = "网络配置";
                    break;
                case "XML流接口配置":
                    this.tabConfig.SelectedTab = this.pageXMLUI;
                    this.richInfo.Text = "XML接口用户系统标识(AppIdr)配置";
                    this.gbDateTime_Format.Visible = false;
                    break;
				 case "主备切换配置":
                    this.tabConfig.SelectedTab = this.pageMainPC;
                    this.richInfo.Text = "D-COM网关主用机器与备用机器切换相关配置";
                    this.gbDateTime_Format.Visible = false;
                    break;
                case "其他配置":
                    this.tabConfig.SelectedTab = this.pageOther;
                    this.richInfo.Text = "其他配置";
                    this.gbDateTime_Format.Visible = false;
                    CGlobalDefine.strChmIndex = "其他配置";
                    break;
                }
            }

        private void gridBCOM_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {
           
            }

        private void gridBCOM_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {
        
            }

        private void gridBCOM_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
            {
            // Picks the hint text from r1, the top row of the new selection: rows 1 to 4 have
            // their own text, and any other row gets the default hint.
            switch (e.NewRange.r1)
                {
                case 1:
                    richInfo.Text = "目录配置";
                    break;
                case 2:
                    this.richInfo.Text = "设置存放深交所指令库的目录";
                    break;
                case 3:
                    this.richInfo.Text = "设置存放深交所状态库的目录";
                    break;
                case 4:
                    this.richInfo.Text = "设置存放B-COM业务其他文件的目录";
                    break;
                default:
                    this.richInfo.Text = "提示信息";
                    break;
                }
            }


        private void gridServer_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
           
            // Row 2 gets a drop-down with the two modes, since C1FlexGrid treats a pipe-separated
            // ComboList as a fixed list; any other row goes back to a plain text editor through
            // the null.
            if (e.Row == 2)
            {
                this.gridServer.Cols[e.Col].ComboList = "正常模式|测试模式";
            }
            else
            {
                this.gridServer.Cols[e.Col].ComboList = null;
            }
        }

        private void gridServer_AfterSelChange(object sender, RangeEventArgs e)
        {
         
            // Hint by top selected row (1 or 2, else the default), then the columns are resized to
            // fit their content.
            switch (e.NewRange.r1)
            {
                case 1:
                    this.richInfo.Text = "连接服务器的模式";
                    break;
                case 2:
                    this.richInfo.Text = "选择正式模式或测试模式";
                    break;
                default:
                    this.richInfo.Text = "提示信息";
                    break;
            }

            this.gridServer.AutoSizeCols();
             
        }

        private void gridFJY_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {
           
            }

        private void gridFJY_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {
          
            }

        private void gridLocal_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {
            // Chooses the editor by row, using the column constants as numbers: row 5−3 = 2 gets
            // "...", an ellipsis button with no typing. Rows 4+1 = 5 and 4+2 = 6 get "|...", typed
            // text plus a button; every other row gets the default editor.
            if (e.Row == LVITEM_COL_INSTDBF_IDX - 3)//设置编辑框
                {
                this.c1fgInstGroup.Cols[e.Col].ComboList = "...";
                }
            else if (e.Row == LVITEM_COL_INSTGROUPDESC_IDX+1)//弹出流水号对话框
                {
                this.c1fgInstGroup.Cols[e.Col].ComboList = "|...";
                }
            else if (e.Row == LVITEM_COL_INSTGROUPDESC_IDX + 2)//弹出是否检查流水号对话框
            {
                this.c1fgInstGroup.Cols[e.Col].ComboList = "|...";
            }
            else
                {
                this.c1fgInstGroup.Cols[e.Col].ComboList = null;
                }
            }

        private void gridLocal_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
            {
            }
        private void gridFJY_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
            {
            // Same hint scheme as the other grids: rows 1 to 5 have their own text, anything else
            // gets the default.
            switch (e.NewRange.r1)
                {
                case 1:
                    this.richInfo.Text = "文件配置";
                    break;
                case 2:
                    this.richInfo.Text = "设置非交易委托库目录，文件名为自动添加！";
                    break;
                case 3:
                    this.richInfo.Text = "设置非交易回报库文件，文件名为自动添加！";
                    break;
                case 4:
                    this.richInfo.Text = "目录配置";
                    break;
                case 5:
                    this.richInfo.Text = "设置存放非交易业务其他文件的目录";
                    break;
                default:
                    this.richInfo.Text = "提示信息";
                    break;
                }
            }

        private void gridServer_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {
            }

        private void gridServer_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
            {


            }

        private int getGridLine(string name, C1.Win.C1FlexGrid.C1FlexGrid grid)
            {
            // Searches column 0 of the rows currently on screen only (TopRow to BottomRow), so a
            // row scrolled out of view is not found. The cast expects string or null cells; a null
            // cell simply does not match.
            for (int i = grid.TopRow; i <= grid.BottomRow; i++)
                {
                if (name.Equals((String)grid[i, 0]))
                    return i;
                }
            // -1 means no visible row in column 0 has the name.
            return -1;
            }

        private void gridMainJSSJ_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
            {
            // Hint by top selected row: rows 1 to 7 have their own text, anything else gets the
            // default.
            switch (e.NewRange.r1)
                {
                case 1:
                    this.richInfo.Text = "目录配置";
                    break;
                case 2:
                    this.richInfo.Text = "设置存放深交所对帐库的目录";
                    break;
                case 3:
                    this.richInfo.Text = "设置存放深交所资金库的目录";
                    break;
                case 4:
                    this.richInfo.Text = "设置存放深交所股份库的目录";
                    break;
                case 5:
                    this.richInfo.Text = "设置存放深交所统计库的目录";
                    break;
                case 6:
                    this.richInfo.Text = "功能配置";
                    break;
                case 7:
                    this.richInfo.Text = "设置是否自动上传文件";
                    break;
                default:
                    this.richInfo.Text = "提示信息";
                    break;
                }
            }

        private void gridMainJSSJ_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {
       
            }

        private void gridMainJSSJ_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {
  
            }

        private void tabConfig_SelectedIndexChanged(object sender, System.EventArgs e)
            {
            // Each tab maps to the child node at the same index (0 to 6). Selecting the node
            // raises tvwConfig_AfterSelect, which sets the hint, the date-format group and the
            // help topic for that page.
            if (this.tabConfig.SelectedTab == this.pageInst)
                {
                this.tvwConfig.SelectedNode = this.tvwConfig.Nodes[0].Nodes[0];
                }

            if (this.tabConfig.SelectedTab == this.pageBizFile)
                {
                this.tvwConfig.SelectedNode = this.tvwConfig.Nodes[0].Nodes[1];
                }

            if (this.tabConfig.SelectedTab == this.pageAnnounce)
                {
                this.tvwConfig.SelectedNode = this.tvwConfig.Nodes[0].Nodes[2];
                }

            if (this.tabConfig.SelectedTab == this.pageConfigNet)
                {
                this.tvwConfig.SelectedNode = this.tvwConfig.Nodes[0].Nodes[3];
                }

            if (this.tabConfig.SelectedTab == this.pageXMLUI)
            {
                this.tvwConfig.SelectedNode = this.tvwConfig.Nodes[0].Nodes[4];
            }
            if (this.tabConfig.SelectedTab == this.pageMainPC)
            {
                this.tvwConfig.SelectedNode = this.tvwConfig.Nodes[0].Nodes[5];
            }
            if (this.tabConfig.SelectedTab == this.pageOther)
                {
                this.tvwConfig.SelectedNode = this.tvwConfig.Nodes[0].Nodes[6];
                }

            }

        private void gridBCOM_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
            {

            }

        private void gridBCOM_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {

            }


        private void gridFJY_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {

            }

        private void gridFJY_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
            {

            }

        private void gridMainJSSJ_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {

            }

        private void gridMainJSSJ_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
            {

            }

        /// <summary>
        /// 将用户xmlUser添加到配置的XLM用户列表中
        /// </summary>
        /// <param name="_xmlUser"></param>
        private void addXMLUserToXMLUserTag(EtyXMLSTRMUIUser _xmlUser)
        {
            // Builds the same two-column row as initXMLTag, with the entity in Tag so updateData
            // can rebuild the user list from it.
            ListViewItem itemNew ;
            itemNew = new ListViewItem(new string[] { _xmlUser.UserName, _xmlUser.Description });
            itemNew.Tag = _xmlUser;
            this.lvXMLUser.Items.Add(itemNew);
           

        }
        /// <summary>
        /// 将指定指令分组添加到指令分组列表中
        /// </summary>
        /// <param name="_instGroupValue"></param>
        private int addInstGroupToInstTag(EtyInstGroupInfo _instGroupValue)
        {

            // Rows.Count before Add is the index the new row gets. Example: a header plus three
            // groups gives Count 4, so the new group lands in row 4.
            int rowIdx = this.c1fgInstGroup.Rows.Count;
            this.c1fgInstGroup.Rows.Add();            
            this.c1fgInstGroup.Rows[rowIdx][LVITEM_COL_INSTGROUPNAME_IDX] = _instGroupValue.GroupName;
            this.c1fgInstGroup.Rows[rowIdx][LVITEM_COL_INSTGROUPPATH_IDX] = _instGroupValue.GroupPath;
            this.c1fgInstGroup.Rows[rowIdx][LVITEM_COL_INSTGROUPDESC_IDX] = _instGroupValue.Description;
            this.c1fgInstGroup.Rows[rowIdx][LVITEM_COL_INSTDBF_IDX] = _instGroupValue.DBF;
            this.c1fgInstGroup.Rows[rowIdx][LVITEM_COL_INSTFJYLSBS_IDX] = EtyLSNumPrefix.ConvertLSValueToString(_instGroupValue.LSPrefix);
            this.c1fgInstGroup.Rows[rowIdx][LVITEM_COL_INSTCHECKFJYLSNUM_IDX] = _instGroupValue.IsCheckInst;
            this.c1fgInstGroup.Rows[rowIdx].UserData = _instGroupValue;//绑定编辑的记录数据
            //冻结数据库列
            CellRange cr = this.c1fgInstGroup.GetCellRange(rowIdx, LVITEM_COL_INSTDBF_IDX);
            // Only the database cell is frozen here; new groups are never "00", so their name and
            // description stay editable. The return value is always 0.
            cr.Style = this.c1fgInstGroup.Styles["Frozen"];
            return 0;
        }

        /// <summary>
        /// 将页面上的数据显示设置到类属性上
        /// </summary>
        /// <returns></returns>
        private void updateData()
        {
            //XML流接口配置
            this.xmlStrmUIUsers=new List<EtyXMLSTRMUIUser>();
            foreach (ListViewItem item in this.lvXMLUser.Items)
            {
                // The list is rebuilt from scratch, so removed items drop out and the order
                // follows the list view.
                this.xmlStrmUIUsers.Add(item.Tag as EtyXMLSTRMUIUser);
            }
            //实时指令组织结构
            RowCollection instGroups = c1fgInstGroup.Rows;
            this.instGroupInfo = new Dictionary<string, EtyInstGroupInfo>();
            // Starts at 1 to skip the header row; every data row becomes a fresh entity, and the
            // dictionary replaces the one loaded at start.
            for (int i = 1; i < instGroups.Count; i++)
            {
                EtyInstGroupInfo tempinstGroupInfo = new EtyInstGroupInfo();
                tempinstGroupInfo.GroupName = instGroups[i][LVITEM_COL_INSTGROUPNAME_IDX] as string;
                // Trailing slashes are trimmed, a dummy file name "\xx.xx" is added, and
                // GetDirectoryName strips it again, leaving the folder in the platform's separator
                // form. Example: "D:/data/grp/" becomes "D:/data/grp\xx.xx", then "D:\data\grp"; a
                // root "D:\" comes back as "D:\". Every row must hold a path string.
                tempinstGroupInfo.GroupPath = System.IO.Path.GetDirectoryName(
                    (instGroups[i][LVITEM_COL_INSTGROUPPATH_IDX] as string).TrimEnd(new char[]{'\\','/'})
                    +"\\xx.xx");
                tempinstGroupInfo.Description = instGroups[i][LVITEM_COL_INSTGROUPDESC_IDX] as string;
                tempinstGroupInfo.DBF=instGroups[i][LVITEM_COL_INSTDBF_IDX] as string;

                // Turns the shown prefix text back into the enum value that initInstTag converted
                // to text.
                tempinstGroupInfo.LSPrefix = EtyLSNumPrefix.ConvertStringToLSValue(instGroups[i][LVITEM_COL_INSTFJYLSBS_IDX] as string);
                // The unboxing cast needs a bool in the check column, which initInstTag and
                // addInstGroupToInstTag always store there.
                tempinstGroupInfo.IsCheckInst = (bool)instGroups[i][LVITEM_COL_INSTCHECKFJYLSNUM_IDX];
                //修改配置结果-实时交易指令分组配置表
                instGroupInfo[tempinstGroupInfo.GroupPath] = tempinstGroupInfo;
            }

            //业务数据文件
            this.bizFileDir = (c1fgBizFile.Rows[1][0] as string).TrimEnd(new char[]{'\\', '/'})
                + "\\xx.xx";
            // Same dummy-file normalisation as the group paths, applied to row 1 of the data file
            // grid.
            this.bizFileDir = System.IO.Path.GetDirectoryName(this.bizFileDir);//路径转换一下，兼容韩国系统
            //其他业务数据文件
            this.announceFileDir = (c1fgAnnounce.Rows[1][0] as string).TrimEnd(new char[] { '\\', '/' })
                + "\\xx.xx";
            this.announceFileDir = System.IO.Path.GetDirectoryName(this.announceFileDir);//路径转换一下，兼容韩国系统

            //其他文件
            this.autoDnldMDTypeFile = this.cbAutoDnldManualMDTypeFile.Checked;

            // A checked "no limit" box is stored as 0, the same value initOtherConfigTag reads as
            // unlimited.
            if (cbStoreTime.Checked)
            {
                this.storeFileDateCount = 0;
            }
            else
            {
                this.storeFileDateCount = (int)this.nudStoreDate.Value;
            }

            // The upload folder goes through the same trim, dummy file and GetDirectoryName steps.
            this.autoUploadFileDir = this.txtAutoUploadFileDir.Text.TrimEnd(new char[]{'\\', '/' })+"\\xx.xx";
            this.autoUploadFileDir = System.IO.Path.GetDirectoryName(this.autoUploadFileDir);//路径转换一下，兼容韩国系统

            this.autoBackup = this.cbAutoBackup.Checked;
            this.userEKey = this.cbUserEKey.Checked;
            //服务器地址配置
            sendRate = int.Parse(this.txtSendSpeed.Text);
            recvRate = int.Parse(this.txtRecvSpeed.Text);
            // The field list is cleared and refilled in list box order, so saveConfigData writes
            // the addresses in the order shown.
            ipAddress.Clear();
            foreach (Object o in lbIPAddress.Items)
                {
                ipAddress.Add(o.ToString());
                }


            // Read last; the XML logging flag has no other dependency.
            this.isLogXMLData = this.cbIsLogXMLData.Checked ;
        }

        /// <summary>
        /// 处理退出程序
        /// </summary>
        private void handleExistProg()
        {
            // Does nothing unless something changed. "Yes" saves and shuts down the whole program,
            // because new settings apply only after a restart. "No" leaves the dialog open with
            // the edits still in place.
            if (this.isDirty)
            {
                string content = "您修改了配置，需要重新启动程序才能生效！现在就退出程序吗？";
                string label = "退出程序确认！";
                MessageBoxButtons msgButton = MessageBoxButtons.YesNo;

                DialogResult res = MessageBox.Show(this, content, label, msgButton, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (res == DialogResult.Yes)
                {
                    //设置了新的配置，保存设置的份
                    this.updateData();
                    // saveConfigData reads only the fields, so updateData must copy the controls
                    // into them first.
                    this.saveConfigData();

                    //退出系统
                    parentWin.ForceQuitSystem = true;
                    // ForceQuitSystem is set before Close so the main window can tell this forced
                    // exit from a normal close.
                    parentWin.Close();
                }
            }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        private void saveConfigData()
        {
            //修改配置结果-交易指令分组
            ctlInterface.SetInstGroupInfo(this.instGroupInfo);

            // Each setter hands one field to the controller; nothing reaches the file until
            // SaveConfig runs after all of them.
            this.ctlInterface.SetBizFileBaseDir(this.bizFileDir);
            this.ctlInterface.SetAnnounceFileBaseDir(this.announceFileDir);

            this.ctlInterface.SetAutoDnldMDTypeFile(this.autoDnldMDTypeFile);
            this.ctlInterface.SetStoreFileDateCount(this.storeFileDateCount);
            this.ctlInterface.SetISTUploadFileDir(this.istUploadFileDir); 
            this.ctlInterface.SetAutoUploadFileDir(this.autoUploadFileDir);
            this.ctlInterface.SetAutoBackup(this.autoBackup);
            this.ctlInterface.SetUseEKey(this.userEKey);
            // The EKey choice is also pushed to the user configuration in ISTUserCfg, apart from
            // the controller.
            MISAREN.DCOM.ISTUserManagement.ISTUserCfg.UpdateISTEkeyCfg(this.userEKey);
           

            //服务器地址配置
            this.ctlInterface.SetServerAddress(this.ipAddress);
           
            // Rates are in Kb/s, with 0 meaning no limit.
            this.ctlInterface.SetSendRate(this.sendRate);
            this.ctlInterface.SetRecvRate(this.recvRate);
            this.ctlInterface.SetIsLogXMLData(this.isLogXMLData);
            
            /*XMLStream用户配置*/
            this.ctlInterface.SetXMLStrmUIUserInfo(this.xmlStrmUIUsers);

            //主备用机配置
            if (this.rbDCOMMainPC.Checked == true)
            {
                // The main role sets both flags; the stored main-machine address is left as it
                // was.
                config.IsDCOMMainPC = true;
                config.IsBackupDCOMMainPCSXDBF = true;//作为备用机器的时候需要备份上日(仅仅作为标志)
            }
            else
            {
                // The backup role clears both flags and takes the main machine's address from the
                // address box.
                config.IsDCOMMainPC = false;
                config.IsBackupDCOMMainPCSXDBF = false;//作为备用机器的时候需要备份上日(仅仅作为标志)
                config.DCOMMainPCAddress = this.ipaddDCOMMainPC.Text;
            }


            //保存配置到文件
            this.ctlInterface.SaveConfig();

            //打印下配置信息便于跟踪
            try
            {
                // The log is written after the save and is wrapped so that a logging exception is
                // caught and does not reach btnOk_Click.
                ILog logger = FileTranTask.FileTaskManager.GetInstance().Logger;
                logger.PublishMsg(LogLevel.INFO, config.DisplayUserName + "用户修改并已经保存了配置信息");
                logger.PublishMsg(LogLevel.INFO, "新的配置信息输出如下:----------------------------");
                // Groups are read back from the configuration instance, not from
                // this.instGroupInfo, so the log shows what the configuration holds after saving;
                // the local variable hides the field of the same name.
                Dictionary<string, EtyInstGroupInfo> lsInstGroup = config.Get_InstGroupInfoConfigValue();
                EtyInstGroupInfo instGroupInfo = null;
                foreach (KeyValuePair<string, EtyInstGroupInfo> kv in lsInstGroup)
                {
                    instGroupInfo = kv.Value;
                    logger.PublishMsg(LogLevel.INFO, instGroupInfo.GroupName + "分组,路径:" + instGroupInfo.GroupPath
                                         + ",描述:" + instGroupInfo.Description + ",DBF数据库:" + instGroupInfo.DBF
                                         + ",流水号首位标识符:" + EtyLSNumPrefix.ConvertLSValueToString(instGroupInfo.LSPrefix)
                                         + ",是否检查流水号首位标识符:" + instGroupInfo.IsCheckInst
                                         );
                }

                //XML流接口用户
                foreach (EtyXMLSTRMUIUser xmlUI in this.xmlStrmUIUsers)
                {
                    logger.PublishMsg(LogLevel.INFO, "XML流接口用户:" + xmlUI.UserName + ",描述:" + xmlUI.Description);
                }

                //服务器地址
                logger.PublishMsg(LogLevel.INFO, "可用IP地址列表:");
                foreach (object ip in this.ipAddress)
                {
                    logger.PublishMsg(LogLevel.INFO, ip.ToString());
                }
                
                //业务数据文件
                logger.PublishMsg(LogLevel.INFO, "数据文件目录:" + this.bizFileDir);
                //其他业务数据文件
                logger.PublishMsg(LogLevel.INFO, "公告文件目录:" + this.announceFileDir);

                //其他文件
                logger.PublishMsg(LogLevel.INFO, "是否自动下载所有文件:" + this.autoDnldMDTypeFile);
                logger.PublishMsg(LogLevel.INFO, "历史文件保留天数:" + this.storeFileDateCount);
                logger.PublishMsg(LogLevel.INFO, "业务终端上传文件目录:" + this.istUploadFileDir);
                logger.PublishMsg(LogLevel.INFO, "自动上传文件目录:" + this.autoUploadFileDir);
                logger.PublishMsg(LogLevel.INFO, "是否自动备份:" + this.autoBackup);
                logger.PublishMsg(LogLevel.INFO, "是否使用UseEKey:" + this.userEKey);

                //服务器地址配置
                logger.PublishMsg(LogLevel.INFO, "发送速率:" + this.sendRate);
                logger.PublishMsg(LogLevel.INFO, "接收速率:" + this.recvRate);

                logger.PublishMsg(LogLevel.INFO, "记录XML流数据日志:" + this.isLogXMLData);
                logger.PublishMsg(LogLevel.INFO, "本DCOM网关是不是主用机器:" + config.IsDCOMMainPC);
                 // The main-machine address is logged only for the backup role, matching the one
                 // case that stores it.
                 if (config.IsDCOMMainPC==false)
                {
                    logger.PublishMsg(LogLevel.INFO, "DCOM主用机器IP地址:" + config.DCOMMainPCAddress);
                
                }

                logger.PublishMsg(LogLevel.INFO, "新的配置信息输出结束------------------------------");
           
            }
            catch (Exception ex)
            {            
            }

        }

        /// <summary>
        /// 确认配置修改信息
        /// </summary>
        private void btnOk_Click(object sender, System.EventArgs e)
        {
            // With no change the dialog just closes; frmManageConfig_FormClosing only prompts when
            // isDirty is set, so no prompt appears.
            if (!this.isDirty)//没有变化
            {
                this.Close();
                return;
            }

            // A false result has already shown its message; the dialog stays open so the user can
            // correct the grid.
            if (!this.validateData()) { return; }

            // From here on, saving is tied to the user agreeing to quit the program.
            this.handleExistProg();
        }

        /// <summary>
        /// 校验数据
        /// </summary>
        private bool validateData()
        {

            // Compares every pair of grid rows, header included. Pairs with equal names (which
            // includes each row with itself) are skipped; two differently named rows with equal
            // path text fail. Paths are compared as typed and are case-sensitive, so "D:\a" and
            // "d:\a\" count as different here. Example: 01 and 02 both on "D:\in" shows one
            // message and returns false.
            foreach (Row row in this.c1fgInstGroup.Rows)
            {
                foreach (Row otherRow in this.c1fgInstGroup.Rows)
                {
                    if (string.Compare(otherRow[LVITEM_COL_INSTGROUPNAME_IDX] as string,
                            row[LVITEM_COL_INSTGROUPNAME_IDX] as string) == 0)
                        continue;

                    if (string.Compare(otherRow[LVITEM_COL_INSTGROUPPATH_IDX] as string,
                        row[LVITEM_COL_INSTGROUPPATH_IDX] as string) == 0)
                    {
                        string content = otherRow[LVITEM_COL_INSTGROUPNAME_IDX] + "分组与"
                            + row[LVITEM_COL_INSTGROUPNAME_IDX] + "分组的分组目录重复，请重新选择一个不同的分组目录。";
                        MessageBox.Show(content, "分组目录重复",
                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return false;
                    }
                }
            }
         

            // True only after every pair passed, so an empty grid is also valid.
            return true;
        }
        /// <summary>
        /// 取消配置修改
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Closing raises frmManageConfig_FormClosing, which asks first if anything changed; no
            // data is written on this path.
            this.Close();
        }

        private void ConfigDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }



      

        //服务器配置
        private void gridSSKH_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {

        }

        private void gridSSKH_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
        {
            // Hint by top selected row: rows 1 to 5 have their own text, anything else gets the
            // default.
            switch (e.NewRange.r1)
            {
                case 1:
                    this.richInfo.Text = "文件配置";
                    break;
                case 2:
                    this.richInfo.Text = "设置实时开户委托库目录，文件名为自动添加！";
                    break;
                case 3:
                    this.richInfo.Text = "设置实时开户回报库目录，文件名为自动添加！";
                    break;
                case 4:
                    this.richInfo.Text = "目录配置";
                    break;
                case 5:
                    this.richInfo.Text = "设置存放实时开户业务其他文件的目录";
                    break;
                default:
                    this.richInfo.Text = "提示信息";
                    break;
            }
        }

        private void gridSSKH_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {

        }

        private void gridSSKH_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridSSKH_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
        {

        }
       
        private void gridJSSJ3_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {

        }

        private void gridJSSJ3_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
        {
            // Hint by top selected row: rows 1 to 8 each name one of the share-transfer libraries
            // or the section, anything else gets the default.
            switch (e.NewRange.r1)
            {
                case 1:
                    this.richInfo.Text = "目录配置";
                    break;
                case 2:
                    this.richInfo.Text = "设置存放代办股份转让STBDZ库的目录";
                    break;
                case 3:
                    this.richInfo.Text = "设置存放代办股份转让STBGF库的目录";
                    break;
                case 4:
                    this.richInfo.Text = "设置存放代办股份转让STBTJ库的目录";
                    break;
                case 5:
                    this.richInfo.Text = "设置存放代办股份转让STBDZZ库的目录";
                    break;
                case 6:
                    this.richInfo.Text = "设置存放代办股份转让STBGFZ库的目录";
                    break;
                case 7:
                    this.richInfo.Text = "设置存放代办股份转让STBTJZ库的目录";
                    break;
                case 8:
                    this.richInfo.Text = "设置存放代办股份转让STBBP库的目录";
                    break;
                default:
                    this.richInfo.Text = "提示信息";
                    break;
            }

        }

        private void gridJSSJ3_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {

        }

        private void gridJSSJ3_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
        }

        private void gridJSSJ3_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
        {

        }

        private void gridIST_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {

        }

        private void gridIST_AfterSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
        {
            // Hint by top selected row: rows 1 to 5 have their own text, anything else gets the
            // default.
            switch (e.NewRange.r1)
            {
                case 1:
                    this.richInfo.Text = "文件配置";
                    break;
                case 2:
                    this.richInfo.Text = "设置资金交收上行库目录，文件名为自动添加！";
                    break;
                case 3:
                    this.richInfo.Text = "设置资金交收下行库文件，文件名为自动添加！";
                    break;
                case 4:
                    this.richInfo.Text = "目录配置";
                    break;
                case 5:
                    this.richInfo.Text = "设置存放资金交收业务其他文件的目录";
                    break;
                default:
                    this.richInfo.Text = "提示信息";
                    break;
            }
        }
        private void gridIST_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {

        }

        private void gridIST_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {

        }

        private void gridIST_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
        {

        }


       
        private void gridLocal_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {
              // The name must be exactly 2 letters or digits and unused by any other row; on any
              // failure the cell goes back to oldEditValue, which c1fgInstGroup_BeforeEdit
              // recorded. Example: "A1" edited to "ABC" fails the length check, is reset to "A1",
              // and the final comparison then finds no change.
              if (LVITEM_COL_INSTGROUPNAME_IDX == e.Col)//分组名
                {
                string name = this.c1fgInstGroup.Rows[e.Row][e.Col].ToString().Trim();

                //检查分组名是不是长度合法
                if (name.Length != 2)
                    {
                    this.c1fgInstGroup.Rows[e.Row][e.Col] = oldEditValue;
                    MessageBox.Show("分组名必须为2个字符(字符可以是数字或英文)", "提示", 
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                else if (!HelpTool.AllLetterDigitString(name))
                    {
                    this.c1fgInstGroup.Rows[e.Row][e.Col] = oldEditValue;
                    MessageBox.Show("组名必须是数字或者英文字母", "提示",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                else
                    {
                    //分组名称不能重复
                    foreach (Row row in this.c1fgInstGroup.Rows)
                        {
                        if (row.Index == e.Row)
                            continue;

                        // Compares against the stored names of the other rows; the first clash
                        // resets the cell and stops the search.
                        if (0 == string.Compare((row[LVITEM_COL_INSTGROUPNAME_IDX] as string), name))
                            {
                            this.c1fgInstGroup.Rows[e.Row][e.Col] = oldEditValue;
                            MessageBox.Show(name + "分组名重复，请输入一个不同的分组名。", "分组名重复",
                                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            break;
                            }
                        }
                    }
                }
            else if (LVITEM_COL_INSTGROUPPATH_IDX == e.Col)//分组目录
                {
                //检查目录是不是存在

                //实时交易指令组织结构
                string grpPath = this.c1fgInstGroup.Rows[e.Row][e.Col].ToString().Trim();
                // The trimmed text must name an existing folder; otherwise the old path comes
                // back.
                if (!Directory.Exists(grpPath))
                    {
                    this.c1fgInstGroup.Rows[e.Row][e.Col] = oldEditValue;
                    MessageBox.Show("分组目录不存在，请重新选择分组目录", "分组目录错误",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                else
                    {
                    //分组目录不能重复
                    foreach (Row row in this.c1fgInstGroup.Rows)
                        {
                        if (row.Index == e.Row)
                            continue;

                        // Paths are matched as exact text, so the same folder typed with different
                        // case or a trailing slash is not caught here; validateData checks again
                        // on OK with the same kind of comparison.
                        if (0 == string.Compare((row[LVITEM_COL_INSTGROUPPATH_IDX] as string), grpPath))
                            {
                            this.c1fgInstGroup.Rows[e.Row][e.Col] = oldEditValue;
                            MessageBox.Show(grpPath + "分组目录重复，请重新选择一个不同的分组目录。", "分组目录重复",
                                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            break;
                            }
                        }
                    }
                }

            // Runs for every column after any reset, so a reset value matches oldEditValue and
            // leaves isDirty as it was.
            if (0 != string.Compare(this.oldEditValue, this.c1fgInstGroup.Rows[e.Row][e.Col].ToString().Trim()))
                {
                this.isDirty = true;
                }
            }

        private void gridLocal_ValidateEdit(object sender, C1.Win.C1FlexGrid.ValidateEditEventArgs e)
            {
            // Only column 1, the path column, is checked, and only in rows 5 and 6 (the constants
            // used as row numbers). Cancelling keeps the editor open until the typed folder
            // exists.
            switch (e.Col)
                {
                case 1:
                    switch (e.Row)
                        {
                        case LVITEM_COL_INSTDBF_IDX:
                            if (!Directory.Exists(c1fgInstGroup.Editor.Text))
                                {
                                MessageBox.Show("该目录不存在！");
                                e.Cancel = true;
                                }
                            break;

                        case  LVITEM_COL_INSTGROUPDESC_IDX+2:
                            if (!Directory.Exists(c1fgInstGroup.Editor.Text))
                                {
                                MessageBox.Show("该目录不存在！");
                                e.Cancel = true;
                                }
                            break;
                        }
                    break;
                }

            }



        private void c1fgBizFile_Click(object sender, EventArgs e)
            {

            }

  

        /// <summary>
        /// The path column of data rows gets "|...", typed text plus a button that raises
        /// c1fgInstGroup_CellButtonClick.
        /// </summary>
        private void c1fgInstGroup_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {
            //分组接口目录选择，实时指令库，实时指令回报库，业务其他文件
            if (e.Row != 0 && LVITEM_COL_INSTGROUPPATH_IDX == e.Col)
                {
                this.c1fgInstGroup.Cols[e.Col].ComboList = "|...";
                }
            //不能修改系统分组
            if ("00" == (this.c1fgInstGroup.Rows[e.Row][e.Col] as string))
                {
                this.richInfo.Text = "不能修改系统分组名";
                e.Cancel = true;
                }
            //不能修改系统分组说明
            else if ("系统分组" == (this.c1fgInstGroup.Rows[e.Row][e.Col] as string))
                {
                this.richInfo.Text = "不能修改系统分组的注释";
                e.Cancel = true;
                }
            //不能修改分组数据库
            else if (LVITEM_COL_INSTDBF_IDX == e.Col)
                {
                this.richInfo.Text = "不能修改分组的数据库";
                e.Cancel = true;
                }
            //可选择的流水号控制
            else if (LVITEM_COL_INSTFJYLSBS_IDX == e.Col)//实时指令分组流水首位标识
                {
                try
                    {
                    //可选择的值
                    List<LS_VALUE_TYPE> selValue = GetSelectedLSNum();//获取已经选择的流水号描述
                    LS_VALUE_TYPE needRemoveValue = EtyLSNumPrefix.ConvertStringToLSValue(this.c1fgInstGroup.Rows[e.Row][e.Col] as string);
                    // Remove takes out only the first match, so a prefix used by two rows still
                    // counts as taken once.
                    selValue.Remove(needRemoveValue);
                    List<string> noSelCodeStr = EtyLSNumPrefix.GetNonSelectedLSValue(selValue);
                    this.cbFJYLSNum.Items.Clear();
                    foreach (string prefix in noSelCodeStr)
                        {
                        this.cbFJYLSNum.Items.Add(prefix);
                        }
                    this.cbFJYLSNum.SelectedItem = EtyLSNumPrefix.ConvertLSValueToString(needRemoveValue);
                    }
                catch (Exception)
                    {
                    // A prefix that cannot be converted is logged and editing goes on with
                    // whatever items were already in the drop-down.
                    FileTranTask.FileTaskManager.GetInstance().Logger.PublishMsg(LogLevel.ERROR, "流水号错误，流水号值:" + this.c1fgInstGroup.Rows[e.Row][e.Col]);
                    }
                }
            else
                {
                this.richInfo.Text = "配置分组接口目录";
                }

            // Recorded even when the edit is cancelled; for the bool check column `as string`
            // gives null.
            oldEditValue = this.c1fgInstGroup.Rows[e.Row][e.Col] as string;
            }

        //获取已经选择的流水号描述，便于更改流水号的时候进行校验
        private List<LS_VALUE_TYPE> GetSelectedLSNum()
            {
            // One entry per data row, header skipped; duplicates are kept and the order follows
            // the grid rows.
            List<LS_VALUE_TYPE> ret = new List<LS_VALUE_TYPE>();
            ret.Clear();

            for (int i = 1; i < c1fgInstGroup.Rows.Count; i++)
            {
                Row theRow = c1fgInstGroup.Rows[i];
                ret.Add(EtyLSNumPrefix.ConvertStringToLSValue(theRow[LVITEM_COL_INSTFJYLSBS_IDX] as string));
            }
            return ret;
            }


        private void c1fgInstGroup_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {
            // The folder dialog is shared by the three grids and keeps its last pick, so a
            // cancelled dialog, an empty path or the folder already in the cell changes nothing.
            if (folderBrowserDialog.ShowDialog() != DialogResult.OK) return;
      
            // The folder from the dialog goes straight into the cell only when it is non-empty and
            // differs from the cell's current text.
            if (
                (folderBrowserDialog.SelectedPath != "") && 
                (this.c1fgInstGroup[e.Row, e.Col] as string != folderBrowserDialog.SelectedPath)
                )
                {
                this.isDirty = true;
                this.c1fgInstGroup[e.Row, e.Col] = folderBrowserDialog.SelectedPath;
                }
            }

        private void c1fgBizFile_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {
            // Every cell of this grid gets typed text plus a folder button.
            this.c1fgBizFile.Cols[e.Col].ComboList = "|...";
            //判断好了左右路径不同的情况
            oldBizFileDir = this.c1fgBizFile.Rows[e.Row][e.Col] as string;
            }

        private void c1fgAnnounce_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {
            // Same editor and remembered value as the data file grid, for the announcement folder.
            this.c1fgAnnounce.Cols[e.Col].ComboList = "|...";
            //判断好了左右路径不同的情况
            oldAnnoFileDir = this.c1fgAnnounce.Rows[e.Row][e.Col] as string;
            }
        private void c1fgBizFile_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {
            if (folderBrowserDialog.ShowDialog() != DialogResult.OK) return;
            // Uses the same shared folder dialog as the group grid, with the same empty and
            // unchanged checks.
            if (
                folderBrowserDialog.SelectedPath != "" &&
                (this.c1fgBizFile[e.Row, e.Col] as string != folderBrowserDialog.SelectedPath)
                )
                {
                this.isDirty = true;
                this.c1fgBizFile[e.Row, e.Col] = folderBrowserDialog.SelectedPath;
                }
            }

        private void c1fgAnnounce_CellButtonClick(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {
            if (folderBrowserDialog.ShowDialog() != DialogResult.OK) return;
            // Same rules as the data file grid's button, applied to the announcement cell.
            if (
                folderBrowserDialog.SelectedPath != "" &&
                (this.c1fgAnnounce[e.Row, e.Col] as string != folderBrowserDialog.SelectedPath)
                )
                {
                this.isDirty = true;
                this.c1fgAnnounce[e.Row, e.Col] = folderBrowserDialog.SelectedPath;
                }
            }

        private void frmManageConfig_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any close with pending changes asks first: Cancel keeps the dialog open and OK
            // closes it without saving.
            if (this.isDirty == true)
            {
                string content = "您对配置做了修改，不保存就退出吗？";
                string label = "请确认";
                MessageBoxButtons msgButton = MessageBoxButtons.OKCancel;

                DialogResult res = MessageBox.Show(this, content, label, msgButton, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,MessageBoxOptions.RightAlign);
                if (res == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }

            }
        }

        private void btNewGroup_Click(object sender, EventArgs e)
        {
            // updateData runs first so the add dialog sees the grid's current groups, including
            // unsaved ones, when checking names and paths; the prefixes already in use are passed
            // as well.
            this.updateData();
            frmAddInstGroup addInstGroup = new frmAddInstGroup();
            addInstGroup.InstGroupInfo = this.instGroupInfo;
            addInstGroup.SelectedLSNum = GetSelectedLSNum();
            addInstGroup.ShowDialog();
            if (addInstGroup.SelectedResult == true)
            {
                // The new group is appended at the end of the grid and counts as a change.
                addInstGroupToInstTag(addInstGroup.InstGroupValue);
                this.isDirty = true;
            }
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here
            // after its result has been read.
            addInstGroup.Dispose();
        }

        private void btDeleteGroup_Click(object sender, EventArgs e)
        {
            // Uses the top row r1 of the selection, so only one group is removed even when several
            // rows are selected.
            CellRange cr = this.c1fgInstGroup.Selection;
            if (cr.IsValid == false)
            {
                MessageBox.Show("请选择要删除的实时指令分组行", "提示");
                return;
            }
            // The system group "00" can never be deleted from here.
            if ((this.c1fgInstGroup.Rows[cr.r1][LVITEM_COL_INSTGROUPNAME_IDX] as string) == "00")
            {
                MessageBox.Show("不能删除系统默认分组", "提示");
                return;
            }

            string content = "您确定要删除" + this.c1fgInstGroup.Rows[cr.r1][LVITEM_COL_INSTGROUPNAME_IDX] + "分组接口？";
            string label = "删除指令分组！";
            MessageBoxButtons msgButton = MessageBoxButtons.YesNo;

            DialogResult res = MessageBox.Show(this, content, label, msgButton, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (res == DialogResult.Yes)
            {
                this.c1fgInstGroup.Rows.Remove(cr.r1);//删除该行
                this.isDirty = true;
            }
        }

     
        private void cbAutoDnldManualMDTypeFile_CheckedChanged(object sender, EventArgs e)
        {
            // `|=` keeps the form marked once it has been; checking the box back to its loaded
            // state does not clear the mark.
            this.isDirty |= (this.cbAutoDnldManualMDTypeFile.Checked != this.autoDnldMDTypeFile);
        }

        private void pageOther_Click(object sender, EventArgs e)
        {

        }

        private void cbStoreTime_CheckedChanged(object sender, EventArgs e)
        {
            // The spinner is usable only when the limit applies; the effective count (0 for
            // unlimited) is compared with the loaded one.
            int tempstoreFileDateCount = 0;
            if (cbStoreTime.Checked)
            {
                nudStoreDate.Enabled = false;
                tempstoreFileDateCount = 0;
            }
            else
            {
                nudStoreDate.Enabled = true;
                tempstoreFileDateCount = (int)this.nudStoreDate.Value;
            }
            if (tempstoreFileDateCount != this.storeFileDateCount)
            {
                this.isDirty = true;
            }
        }

        private void nudStoreDate_Leave(object sender, EventArgs e)
        {
            // Checked when the spinner loses focus, not on every step; a value that differs from
            // the loaded count marks the form changed.
            if (this.nudStoreDate.Value!=this.storeFileDateCount)
            {
                this.isDirty = true;
            }
        }

        private void btAutoUploadFileDir_Click(object sender, EventArgs e)
        {
            // Uses its own folder dialog, not the one shared by the grids. The comparison ignores
            // case and surrounding spaces, so choosing the same folder with different case changes
            // nothing.
            if (this.selectFolder.ShowDialog() != DialogResult.OK) return;
            if (string.IsNullOrEmpty(selectFolder.SelectedPath) == false
                && string.Compare(this.txtAutoUploadFileDir.Text.Trim(), this.selectFolder.SelectedPath, true) != 0)
            {
                this.isDirty = true;
                this.txtAutoUploadFileDir.Text = this.selectFolder.SelectedPath;
            }
        }

        private void c1fgInstGroup_CellChanged(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {
 
            }

        private void c1fgInstGroup_ChangeEdit(object sender, EventArgs e)
            {

            }

        private void c1fgInstGroup_BeforeRowColChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
            {
   
            }

        private void c1fgInstGroup_RowColChange(object sender, EventArgs e)
            {
     
            }

        private void c1fgInstGroup_BeforeSelChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
            {
       
            }

        private void c1fgInstGroup_DoubleClick(object sender, EventArgs e)
            {
            
            }

        private void c1fgInstGroup_MouseDoubleClick(object sender, MouseEventArgs e)
            {
     
            }
        private void cbFJYLSNum_MouseDoubleClick(object sender, MouseEventArgs e)
            {
     
            }
      

        private void c1fgBizFile_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {
            // The typed folder must exist; otherwise the value from before the edit is put back
            // with a warning.
            string newDir = c1fgBizFile.Rows[e.Row][e.Col].ToString().Trim();
            if (!Directory.Exists(newDir))
                {
                this.c1fgBizFile.Rows[e.Row][e.Col] = oldBizFileDir;
                MessageBox.Show("数据文件目录不存在，请重新选择数据文件目录", "数据文件目录错误",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            // Marks the form changed when the entered text differs from the folder at the start of
            // the edit.
            if (0 != string.Compare(this.oldBizFileDir, newDir))
                {
                this.isDirty = true;
                }
            }

        private void c1fgAnnounce_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
            {
            // Same rules as the data file grid, for the announcement folder.
            string newDir = c1fgAnnounce.Rows[e.Row][e.Col].ToString().Trim();
            if (!Directory.Exists(newDir))
                {
                this.c1fgAnnounce.Rows[e.Row][e.Col] = oldAnnoFileDir;
                MessageBox.Show("公告文件目录不存在，请重新选择公告文件目录", "公告文件目录错误",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            if (0 != string.Compare(this.oldAnnoFileDir, newDir))
                {
                this.isDirty = true;
                }
            }


        private void txtAutoUploadFileDir_Enter(object sender, EventArgs e)
        {
            // Remembered so a missing folder can be reverted to the text the box had when it
            // gained focus.
            this.oldAutoUploadFileDir = this.txtAutoUploadFileDir.Text;
        }

        private void txtAutoUploadFileDir_Validated(object sender, EventArgs e)
        {
            string newDir = this.txtAutoUploadFileDir.Text.Trim();
            // A missing folder reverts the text; an existing one other than the loaded folder is
            // a change.
            if (!Directory.Exists(newDir))
            {
                // Reverts to the text saved on entry, which may already differ from the loaded
                // folder.
                this.txtAutoUploadFileDir.Text = this.oldAutoUploadFileDir;
                MessageBox.Show("手动上传文件目录不存在，请重新选择数据文件目录", "手动上传文件目录错误",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (0 != string.Compare(this.autoUploadFileDir, newDir))
            {
                this.isDirty = true;
            }

          
        }

        private void cbAutoBackup_CheckedChanged(object sender, EventArgs e)
        {
            // Same one-way marking as the other checkboxes: only a value unlike the loaded one
            // sets isDirty, and nothing clears it.
            this.isDirty |= (this.cbAutoBackup.Checked != this.autoBackup);
        }

      


        private void btAddIP_Click(object sender, EventArgs e)
        {
            frmAddIPAddress frmAddIP = new frmAddIPAddress();
            frmAddIP.ShowDialog();
            // Action tells whether the user confirmed; the new address is appended and selected,
            // without a check for duplicates.
            if (frmAddIP.Action)
            {
                this.lbIPAddress.Items.Add(frmAddIP.IPAddress);
                this.lbIPAddress.SelectedIndex = this.lbIPAddress.Items.Count - 1;
                this.isDirty = true;
            }
            frmAddIP.Dispose();
        }

        private void btRemoveIP_Click(object sender, EventArgs e)
        {
            // At least one server address must always remain; initNetTag relies on this when it
            // selects the first entry.
            if (this.lbIPAddress.Items.Count <= 1)
            {
                MessageBox.Show("D-COM通信网关系统至少需要有一个IP地址", "禁止删除IP地址", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            // Removes the selected address, then selects the first one.
            this.lbIPAddress.Items.Remove(this.lbIPAddress.SelectedItem);
            this.lbIPAddress.SelectedIndex = 0;
            this.isDirty = true;
        }

        private void txtSendSpeed_TextChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Shared by both rate boxes; the sender decides which loaded rate is the baseline.
        /// </summary>
        private void SpeedSettingsValidated(object sender, EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            // Text that is not all digits is replaced with "0" (no limit), and focus goes back to
            // the box.
            if (!HelpTool.AllDigitString(txtBox.Text.Trim()))
            {
                MessageBox.Show("速率必须由数字组成", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                txtBox.Text = "0";
                txtBox.Focus();
                return;
            }
            int newRate = int.Parse(txtBox.Text);
            int oldRate = (txtBox == this.txtRecvSpeed) ? this.recvRate : this.sendRate;
            // Example: a loaded receive rate of 100 and typed "200" set isDirty; typing "100"
            // again leaves it unchanged.
            this.isDirty |= (oldRate != newRate);
        }

        private void cbUserEKey_CheckedChanged(object sender, EventArgs e)
        {
            // Marked only when the check differs from the loaded EKey setting.
            this.isDirty |= (this.cbUserEKey.Checked != this.userEKey);
        }

        private void cbIsLogXMLData_CheckedChanged(object sender, EventArgs e)
        {
            this.isDirty |= (this.cbIsLogXMLData.Checked != this.isLogXMLData);
      
        }

        private void CreateXMLUser_Click(object sender, EventArgs e)
        {
            // updateData rebuilds xmlStrmUIUsers from the list view, so the add dialog checks
            // against the users currently shown.
            this.updateData();
            frmAddXMLUser addXMLUser = new frmAddXMLUser();
            addXMLUser.XMLSTRMUIUsers = this.xmlStrmUIUsers;
            addXMLUser.ShowDialog();
            if (addXMLUser.SelectedResult == true)
            {
                addXMLUserToXMLUserTag(addXMLUser.XmlStrmUIUser);
                this.isDirty = true;
            }
            addXMLUser.Dispose();
        }

        private void btDelXMLUser_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection lvItemSelectCollection = this.lvXMLUser.SelectedItems;
            // MultiSelect is off, so at most one item is selected and only the first is used.
            if (lvItemSelectCollection.Count <= 0)
            {
                MessageBox.Show("请选择要删除的用户", "提示");
                return;
            }

            string content = "您确定要删除" + lvItemSelectCollection[0].SubItems[0].Text + "用户？";
            string label = "删除用户！";
            MessageBoxButtons msgButton = MessageBoxButtons.YesNo;

            DialogResult res = MessageBox.Show(this, content, label, msgButton, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (res == DialogResult.Yes)
            {
                // Removing the item also drops its entity, because updateData rebuilds the user
                // list from the remaining Tags.
                this.lvXMLUser.Items.Remove(lvItemSelectCollection[0]);
                this.isDirty = true;
            }
      
        }

        private void btChangePassword_Click(object sender, EventArgs e)
        {
            // updateData gives the dialog the current user list before it opens in password mode
            // for the selected user.
            this.updateData();
            frmAddXMLUser addXMLUser = new frmAddXMLUser();
            addXMLUser.XMLSTRMUIUsers = this.xmlStrmUIUsers;

            ListView.SelectedListViewItemCollection lvItemSelectCollection = this.lvXMLUser.SelectedItems;
            if (lvItemSelectCollection.Count <= 0)
            {
                MessageBox.Show("请选择要重置密码的用户", "提示");
                return;
            }

            string user = lvItemSelectCollection[0].SubItems[0].Text;
            addXMLUser.UserChanging = user;
            addXMLUser.IsChangingPassword = true;

            addXMLUser.ShowDialog();
            if (addXMLUser.SelectedResult == true)
            {
                // The edited user replaces the old item, so it moves to the end of the list.
                this.lvXMLUser.Items.Remove(lvItemSelectCollection[0]);
                addXMLUserToXMLUserTag(addXMLUser.XmlStrmUIUser);
                this.isDirty = true;
            }
            addXMLUser.Dispose();
        }
        private void rbDateTimeFocus()
        {
            string preDateTimeFormatShortDate = ConfigInfoXML.GetInstance().DateTimeFormatShortDate;
             // Any stored format other than the three known ones shows as "yyyy-M-d".
             switch (preDateTimeFormatShortDate)
            {
                case "yyyy-M-d":
                    this.rbDateTimeYYYYMD.Checked = true;
                    break;
                case "yyyy-MM-dd":
                    this.rbDateTimeYYYYMMDD.Checked = true;
                    break;
                case "yyyyMMdd":
                    this.rbDateTimeYYYYMMDD2.Checked = true;
                    break;
                default:
                    this.rbDateTimeYYYYMD.Checked = true;
                    break;
            }

        }
        private void rbDateTimeYYYYMD_Click(object sender, EventArgs e)
        {
            this.richInfo.Text = "配置数据文件、公告文件的目录格式为YYYY-M-D(如：2016-3-1)";
            // The choice goes straight into the shared ConfigInfoXML instance rather than a field,
            // so that instance changes at once, apart from OK. Each click marks the form changed,
            // even on the radio that was already checked.
            ConfigInfoXML.GetInstance().DateTimeFormatShortDate = "yyyy-M-d";
            this.isDirty = true;

        }

        private void rbDateTimeYYYYMMDD_Click(object sender, EventArgs e)
        {
            this.richInfo.Text = "配置数据文件、公告文件的目录格式为YYYY-MM-DD(如：2016-03-01)";
            // Same pattern for the zero-padded format with dashes.
            ConfigInfoXML.GetInstance().DateTimeFormatShortDate = "yyyy-MM-dd";
            this.isDirty = true;

        }

        private void rbDateTimeYYYYMMDD2_Click(object sender, EventArgs e)
        {
            this.richInfo.Text = "配置数据文件、公告文件的目录格式为YYYYMMD(如：20160301)";
            // Same pattern for the eight-digit format without separators.
            ConfigInfoXML.GetInstance().DateTimeFormatShortDate = "yyyyMMdd";
            this.isDirty = true;

        }

        private void frmManageConfig_Load(object sender, EventArgs e)
        {

            // With KeyPreview on, the form sees F1 before the focused control does, so
            // frmManageConfig_KeyDown works on every page.
            this.KeyPreview = true;
        }

        private void frmManageConfig_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.F1)
            {
                // Opens help for the topic last stored in strChmIndex by tvwConfig_AfterSelect.
                CGlobalDefine.ChmHelpSet(this);

            }
        }

        /// <summary>
        /// CheckedChanged fires on both radio buttons during one switch, once on the button losing
        /// its check and once on the one gaining it. Both paths mark the form changed (the
        /// constructor clears what its own filling marked).
        /// </summary>
        private void rbDCOMMainPC_CheckedChanged(object sender, EventArgs e)
        {
            // Hides the address label and box; saveConfigData ignores the address while the main
            // role is checked.
            this.isDirty = true;
            this.lbDCOMMainPC.Visible = false;
            this.ipaddDCOMMainPC.Visible = false;
        }

        private void rbDCOMBackupPC_CheckedChanged(object sender, EventArgs e)
        {
            // Shows the address box, whose text saveConfigData stores as the main machine's
            // address.
            this.isDirty = true;
            this.lbDCOMMainPC.Visible = true;
            this.ipaddDCOMMainPC.Visible = true;

        }

        private void ipaddDCOMMainPC_TextChanged(object sender, EventArgs e)
        {
            // Any change to the address text counts; the one made while filling the page is cleared.
            this.isDirty = true;
        }

    }

    #endregion
    }
