/*
 * A modal dialog that creates an XML-stream user, or resets a user's password when
 * IsChangingPassword is set. In reset mode OnLoad fills in the name and the description of
 * UserChanging and makes both read-only, so only the password can change. The OK button checks the
 * name, checks for a duplicate user outside reset mode, and requires two matching, non-empty
 * passwords. It then fills XmlStrmUIUser and sets SelectedResult, which callers test before they
 * use the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MISAREN.DCOM.Entity.XMLStreamUI;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 新建XML流接口用户(用户系统标识,两次密码,描述);IsChangingPassword时重置UserChanging的密码。
    /// </summary>
    public class frmAddXMLUser : Form
    {
        /// <summary>已有的用户</summary>
        public List<EtyXMLSTRMUIUser> XMLSTRMUIUsers { get; set; }
        /// <summary>要重置密码的用户名</summary>
        public string UserChanging { get; set; }
        /// <summary>
        /// Must be set, with UserChanging, before the dialog is shown, because OnLoad reads both.
        /// </summary>
        public bool IsChangingPassword { get; set; }
        public bool SelectedResult { get; private set; }
        public EtyXMLSTRMUIUser XmlStrmUIUser { get; private set; }

        private TextBox txtName = new TextBox { Name = "txtName" };
        private TextBox txtPassword = new TextBox { Name = "txtPassword", UseSystemPasswordChar = true };
        private TextBox txtPassword2 = new TextBox { Name = "txtPassword2", UseSystemPasswordChar = true };
        private TextBox txtDesc = new TextBox { Name = "txtDesc" };

        public frmAddXMLUser()
        {
            Text = "新建XML流接口用户";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(400, 190);
            string[] captions = { "用户系统标识(AppIdr):", "密码:", "确认密码:", "描述:" };
            Control[] inputs = { txtName, txtPassword, txtPassword2, txtDesc };
            for (int i = 0; i < inputs.Length; i++)
            {
                Controls.Add(new Label { Text = captions[i], Location = new Point(15, 19 + i * 30), AutoSize = true });
                inputs[i].Location = new Point(150, 15 + i * 30);
                inputs[i].Width = 230;
                Controls.Add(inputs[i]);
            }
            Button btOk = new Button { Text = "确  定", Location = new Point(110, 150), Size = new Size(75, 23) };
            Button btCancel = new Button { Text = "取  消", Location = new Point(215, 150), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            btOk.Click += btOk_Click;
            Controls.AddRange(new Control[] { btOk, btCancel });
            AcceptButton = btOk;
            CancelButton = btCancel;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (IsChangingPassword)
            {
                // 重置密码:用户名和描述不变
                Text = "重置XML流接口用户密码";
                txtName.Text = UserChanging;
                txtName.ReadOnly = true;
                EtyXMLSTRMUIUser old = findUser(UserChanging);
                // If UserChanging is not in the list, the description is left empty rather than
                // failing.
                txtDesc.Text = old == null ? "" : old.Description;
                txtDesc.ReadOnly = true;
            }
        }

        /// <summary>
        /// Skips null entries and matches names case-sensitively; a null user list gives no match.
        /// </summary>
        private EtyXMLSTRMUIUser findUser(string name)
        {
            if (XMLSTRMUIUsers != null)
                foreach (EtyXMLSTRMUIUser u in XMLSTRMUIUsers)
                    if (u != null && 0 == string.Compare(u.UserName, name)) return u;
            return null;
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            string name = txtName.Text.Trim();
            string error = null;
            if (name.Length == 0)
                error = "请输入用户系统标识(AppIdr)";
            else if (!IsChangingPassword && findUser(name) != null)
                error = name + "用户已经存在，请输入一个不同的用户系统标识。";
            else if (txtPassword.Text.Length == 0)
                error = "请输入密码";
            else if (txtPassword.Text != txtPassword2.Text)
                error = "两次输入的密码不一致";
            if (error != null)
            {
                MessageBox.Show(this, error, "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            XmlStrmUIUser = new EtyXMLSTRMUIUser();
            XmlStrmUIUser.UserName = name;
            XmlStrmUIUser.Password = txtPassword.Text;
            // In reset mode this is the read-only description copied in OnLoad, so the returned
            // user keeps its old description.
            XmlStrmUIUser.Description = txtDesc.Text.Trim();
            SelectedResult = true;
            Close();
        }
    }
}
