/*
 * A modal dialog that asks for one IPv4 address. It sets IPAddress and Action only when the OK
 * button finds four dot-separated parts, each a number from 0 to 255; cancelling leaves Action
 * false.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 增加D-COM主站服务器IP地址
    /// </summary>
    public class frmAddIPAddress : Form
    {
        private MISAREN.UI.IPAddressControl.IPAddressControl ipAddress;

        /// <summary>确定了一个完整的地址</summary>
        public bool Action { get; private set; }
        /// <summary>
        /// Set only on a successful OK; read it only when Action is true.
        /// </summary>
        public string IPAddress { get; private set; }

        public frmAddIPAddress()
        {
            Text = "增加IP地址";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 90);
            Label label = new Label { Text = "IP地址:", Location = new Point(20, 22), AutoSize = true };
            ipAddress = new MISAREN.UI.IPAddressControl.IPAddressControl
            {
                Location = new Point(90, 18), Size = new Size(180, 21), BorderStyle = BorderStyle.Fixed3D,
                BackColor = SystemColors.Window, Text = "..."
            };
            Button btOk = new Button { Text = "确  定", Location = new Point(60, 55), Size = new Size(75, 23) };
            Button btCancel = new Button { Text = "取  消", Location = new Point(165, 55), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            btOk.Click += btOk_Click;
            Controls.AddRange(new Control[] { label, ipAddress, btOk, btCancel });
            AcceptButton = btOk;
            CancelButton = btCancel;
        }

        /// <summary>四段都是0-255的数字</summary>
        public static bool IsCompleteAddress(string text)
        {
            // "1.2.3" gives three parts and "1.2.3.4.5" gives five, so both fail here.
            string[] parts = text.Split('.');
            if (parts.Length != 4) return false;
            foreach (string p in parts)
                if (!HelpTool.AllDigitString(p) || p.Length > 3 || int.Parse(p) > 255) return false;
            return true;
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            string text = ipAddress.Text;
            // The empty text needs its own check so that the user gets a "please enter" prompt
            // rather than the incomplete-address message.
            if (text == "...")
            {
                MessageBox.Show("请输入IP地址", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            if (!IsCompleteAddress(text))
            {
                MessageBox.Show("IP地址不完整或有错误,每段必须是0-255的数字", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            IPAddress = text;
            Action = true;
            Close();
        }
    }
}
