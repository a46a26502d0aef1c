/*
 * A four-part IP address box made of four borderless TextBoxes side by side, with dots painted in
 * the gaps between them. Typing accepts only digits and control keys, and "." or a third digit
 * moves the focus to the next part. Text joins the parts with dots and its setter splits on dots,
 * so an empty control reads "...". The TextChanged of each part raises the control's own
 * TextChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MISAREN.UI.IPAddressControl
{
    /// <summary>
    /// 四段式IP地址输入框。Text为"a.b.c.d",未填写时为"..."。
    /// </summary>
    public class IPAddressControl : UserControl
    {
        private readonly TextBox[] parts = new TextBox[4];

        public IPAddressControl()
        {
            for (int i = 0; i < 4; i++)
            {
                // Only the first part is a tab stop at first, so Tab leaves the control after one
                // stop unless AllowInternalTab turns the others on.
                TextBox tb = new TextBox { BorderStyle = BorderStyle.None, MaxLength = 3, TextAlign = HorizontalAlignment.Center, TabStop = i == 0 };
                tb.KeyPress += Part_KeyPress;
                tb.TextChanged += (s, e) => OnTextChanged(EventArgs.Empty);
                parts[i] = tb;
            }
            Controls.AddRange(parts);
        }

        /// <summary>Tab键在四段之间移动</summary>
        public bool AllowInternalTab
        {
            // Part 1 stands for all three inner parts, since the setter always sets them together.
            get => parts[1].TabStop;
            set { for (int i = 1; i < 4; i++) parts[i].TabStop = value; }
        }

        /// <summary>高度随字体</summary>
        public bool AutoHeight { get; set; }

        public bool ReadOnly
        {
            // Part 0 stands for all four parts, which the setter keeps alike.
            get => parts[0].ReadOnly;
            set { foreach (TextBox tb in parts) tb.ReadOnly = value; }
        }

        /// <summary>
        /// UserControl hides Text from the designer, so these attributes show it again and let it
        /// be saved.
        /// </summary>
        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get => string.Join(".", Array.ConvertAll(parts, p => p.Text));
            set
            {
                // Example: "10.0.1" fills "10", "0", "1" and "". Pieces after the fourth are
                // dropped, null empties every part, and values are not range-checked.
                string[] v = (value ?? "").Split('.');
                for (int i = 0; i < 4; i++) parts[i].Text = i < v.Length ? v[i].Trim() : "";
            }
        }

        // 只能输入数字;输入"."或填满三位跳到下一段
        private void Part_KeyPress(object sender, KeyPressEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // Finds which part raised the key, since one handler serves all four.
            int idx = Array.IndexOf(parts, tb);
            if (e.KeyChar == '.')
            {
                e.Handled = true;
                // A "." on an empty part or on the last part is swallowed without moving the
                // focus.
                if (idx < 3 && tb.Text.Length > 0) parts[idx + 1].Focus();
            }
            else if (char.IsDigit(e.KeyChar))
            {
                // KeyPress fires before the character is inserted, so a length of 2 means this key
                // is the third digit. The jump is queued with BeginInvoke so the digit lands
                // first. A selection means the key replaces text, so the focus stays.
                if (tb.Text.Length == 2 && tb.SelectionLength == 0 && idx < 3)
                    BeginInvoke((MethodInvoker)(() => parts[idx + 1].Focus()));
            }
            else if (!char.IsControl(e.KeyChar))
                e.Handled = true;
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            foreach (TextBox tb in parts) tb.BackColor = BackColor;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // The height is the text height plus the border (Height minus ClientSize.Height) plus
            // 2, e.g. 20 + 4 + 2 = 26. The inequality test stops the relayout caused by setting
            // Height from repeating.
            if (AutoHeight && Height != parts[0].PreferredHeight + Height - ClientSize.Height + 2)
                Height = parts[0].PreferredHeight + Height - ClientSize.Height + 2;
            // Example: a client width of 140 gives (140 - 24) / 4 = 29 per part at x 0, 37, 74 and
            // 111. Math.Max keeps the width at least 1 on a tiny control.
            int dotW = 8, w = Math.Max((ClientSize.Width - 3 * dotW) / 4, 1), h = parts[0].PreferredHeight;
            int y = Math.Max((ClientSize.Height - h) / 2, 0);
            for (int i = 0; i < 4; i++)
            {
                parts[i].SetBounds(i * (w + dotW), y, w, h);
            }
            Invalidate();
        }

        // 各段之间画"."
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int i = 0; i < 3; i++)
            {
                // Each dot fills the 8-pixel gap between two parts and sits at its bottom edge,
                // like a period.
                Rectangle r = new Rectangle(parts[i].Right, parts[i].Top, parts[i + 1].Left - parts[i].Right, parts[i].Height);
                TextRenderer.DrawText(e.Graphics, ".", Font, r, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.Bottom | TextFormatFlags.NoPadding);
            }
        }
    }
}
