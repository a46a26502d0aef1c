/*
 * A modal dialog that collects a new real-time instruction group. OnLoad fills the prefix list
 * with values that are not in SelectedLSNum. On OK the dialog checks the name, the folder and the
 * prefix, then checks InstGroupInfo for a duplicate name or folder, and shows the first error it
 * finds. It builds InstGroupValue and sets SelectedResult only when every check passes, so callers
 * read InstGroupValue only when SelectedResult is true.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 新建实时指令分组:分组名(2个英文字母或数字),已存在的分组目录,未被其他分组使用的流水号首位标识,
    /// 是否检查流水号首位标识,描述。分组的DBF数据库以分组名命名。
    /// </summary>
    public class frmAddInstGroup : Form
    {
        /// <summary>已有的分组(以分组目录为键)</summary>
        public Dictionary<string, EtyInstGroupInfo> InstGroupInfo { get; set; }
        /// <summary>已被使用的流水号首位标识</summary>
        public List<LS_VALUE_TYPE> SelectedLSNum { get; set; }
        public bool SelectedResult { get; private set; }
        public EtyInstGroupInfo InstGroupValue { get; private set; }

        /// <summary>
        /// MaxLength limits typing to 2 characters; btOk_Click still checks that the name is
        /// exactly 2 characters long.
        /// </summary>
        private TextBox txtName = new TextBox { Name = "txtName", MaxLength = 2 };
        private TextBox txtPath = new TextBox { Name = "txtPath" };
        private ComboBox cbLSNum = new ComboBox { Name = "cbLSNum", DropDownStyle = ComboBoxStyle.DropDownList };
        private CheckBox cbCheckInst = new CheckBox { Name = "cbCheckInst", Text = "检查流水号首位标识", AutoSize = true };
        private TextBox txtDesc = new TextBox { Name = "txtDesc" };

        public frmAddInstGroup()
        {
            Text = "新建分组接口";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 220);
            string[] captions = { "分组名:", "分组目录:", "流水号首位标识:", "", "描述:" };
            Control[] inputs = { txtName, txtPath, cbLSNum, cbCheckInst, txtDesc };
            // The rows are 30 pixels apart. The caption at index 3 is empty because the checkbox
            // carries its own text.
            for (int i = 0; i < inputs.Length; i++)
            {
                Controls.Add(new Label { Text = captions[i], Location = new Point(15, 19 + i * 30), AutoSize = true });
                inputs[i].Location = new Point(120, 15 + i * 30);
                // The folder box (i == 1) is 240 wide, so it ends at x 360, just left of the
                // browse button at 365.
                if (!(inputs[i] is CheckBox)) inputs[i].Width = i == 1 ? 240 : 280;
                Controls.Add(inputs[i]);
            }
            // These widths are set after the loop and replace the loop's widths for the short name
            // box and the prefix combo.
            txtName.Width = 40;
            cbLSNum.Width = 80;
            Button btBrowse = new Button { Text = "...", Location = new Point(365, 44), Size = new Size(35, 23) };
            btBrowse.Click += btBrowse_Click;
            Button btOk = new Button { Text = "确  定", Location = new Point(120, 180), Size = new Size(75, 23) };
            Button btCancel = new Button { Text = "取  消", Location = new Point(225, 180), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            btOk.Click += btOk_Click;
            Controls.AddRange(new Control[] { btBrowse, btOk, btCancel });
            AcceptButton = btOk;
            CancelButton = btCancel;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // 只列出其他分组没有使用的流水号首位标识
            cbLSNum.Items.Clear();
            // A null SelectedLSNum is treated as an empty list, so every prefix is offered.
            foreach (string s in EtyLSNumPrefix.GetNonSelectedLSValue(SelectedLSNum ?? new List<LS_VALUE_TYPE>()))
                cbLSNum.Items.Add(s);
            // With no free prefix the combo stays unselected, and OK then reports that no prefix
            // is available.
            if (cbLSNum.Items.Count > 0) cbLSNum.SelectedIndex = 0;
        }

        private void btBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                fbd.SelectedPath = txtPath.Text;
                if (fbd.ShowDialog(this) == DialogResult.OK) txtPath.Text = fbd.SelectedPath;
            }
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            string name = txtName.Text.Trim();
            // Trailing separators are removed so that "D:\grp\" and "D:\grp" count as the same
            // folder; existing GroupPath values are trimmed the same way before they are compared.
            string path = txtPath.Text.Trim().TrimEnd('\\', '/');
            string error = null;
            if (name.Length != 2)
                error = "分组名必须为2个字符(字符可以是数字或英文)";
            else if (!HelpTool.AllLetterDigitString(name))
                error = "组名必须是数字或者英文字母";
            else if (path.Length == 0 || !Directory.Exists(path))
                error = "分组目录不存在，请重新选择分组目录";
            else if (cbLSNum.SelectedItem == null)
                error = "没有可用的流水号首位标识";
            else if (InstGroupInfo != null)
                foreach (EtyInstGroupInfo g in InstGroupInfo.Values)
                {
                    // Both comparisons are case-sensitive, so "ab" and "AB" are treated as
                    // different group names.
                    if (0 == string.Compare(g.GroupName, name))
                        error = name + "分组名重复，请输入一个不同的分组名。";
                    else if (0 == string.Compare((g.GroupPath ?? "").TrimEnd('\\', '/'), path))
                        error = path + "分组目录重复，请重新选择一个不同的分组目录。";
                    // The name test comes first, so when one group matches on both name and folder
                    // only the name error is reported; the loop stops at the first group that
                    // produces an error.
                    if (error != null) break;
                }
            if (error != null)
            {
                MessageBox.Show(this, error, "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            InstGroupValue = new EtyInstGroupInfo();
            InstGroupValue.GroupName = name;
            InstGroupValue.GroupPath = path;
            // The combo holds the string forms of the prefixes, so the selected string is
            // converted back to an LS_VALUE_TYPE.
            InstGroupValue.LSPrefix = EtyLSNumPrefix.ConvertStringToLSValue(cbLSNum.SelectedItem as string);
            InstGroupValue.IsCheckInst = cbCheckInst.Checked;
            InstGroupValue.Description = txtDesc.Text.Trim();
            // The database file is named after the group, for example "A1" gives "A1.dbf".
            InstGroupValue.DBF = name + ".dbf";
            SelectedResult = true;
            Close();
        }
    }
}
