/*
 * Exercises three small WinForms dialogs by showing them, filling named controls and pressing OK.
 * Each modal message box a press raises is counted as one refused input. frmAddInstGroup must
 * refuse bad or duplicate names and a missing path. frmAddXMLUser must refuse a duplicate user or
 * mismatched passwords, and keep name and description when only the password changes.
 * frmAddIPAddress accepts only a complete dotted address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MISAREN.DCOM;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.XMLStreamUI;
using Xunit;

namespace DCOM.Tests
{
    /// <summary>The grid, resources and add dialogs that the configuration dialog relies on (run under xvfb).</summary>
    public class ConfigDialogPartsTests
    {
        // Presses the dialog's OK button; message boxes it raises are closed and counted.
        static int ClickOk(Form dlg)
        {
            int boxes = 0;
            // The timer ticks on the UI thread while the message box runs its own loop, so it can
            // close the box; without it PerformClick would block on the modal box.
            var t = new Timer { Interval = 50 };
            t.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    if (f != dlg && f.Modal) { boxes++; f.Close(); }
            };
            t.Start();
            // The button is found by its caption, spaces included.
            dlg.Controls.OfType<Button>().First(b => b.Text == "确  定").PerformClick();
            t.Stop();
            return boxes;
        }

        /// <summary>
        /// Searches nested controls; a name that isn't present makes index 0 throw.
        /// </summary>
        static void Set(Form dlg, string name, string text) => dlg.Controls.Find(name, true)[0].Text = text;

        [Fact]
        public void AddInstGroup_RefusesBadOrDuplicateName_NamesDbfFromGroup()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dcomgrp" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // One existing group is named "00", which makes "00" a duplicate. The selected prefix
            // is the first one free when nothing else is taken.
            var dlg = new frmAddInstGroup
            {
                InstGroupInfo = new Dictionary<string, EtyInstGroupInfo> { { "p", new EtyInstGroupInfo { GroupName = "00", GroupPath = "p" } } },
                SelectedLSNum = new List<LS_VALUE_TYPE> { EtyLSNumPrefix.ConvertStringToLSValue(EtyLSNumPrefix.GetNonSelectedLSValue(new List<LS_VALUE_TYPE>())[0]) },
            };
            dlg.Show();
            try
            {
                Set(dlg, "txtPath", dir);
                // Empty, malformed and duplicate names each raise exactly one box and leave
                // SelectedResult false.
                foreach (string bad in new[] { "", "A", "A-", "00" })
                {
                    Set(dlg, "txtName", bad);
                    Assert.Equal(1, ClickOk(dlg));
                    Assert.False(dlg.SelectedResult);
                }
                Set(dlg, "txtName", "B2");
                // A valid name with a folder that does not exist is still refused.
                Set(dlg, "txtPath", Path.Combine(dir, "missing"));
                Assert.Equal(1, ClickOk(dlg));

                Set(dlg, "txtPath", dir);
                var prefixes = (ComboBox)dlg.Controls.Find("cbLSNum", true)[0];
                // A prefix already selected is not offered again in the combo box.
                Assert.DoesNotContain(EtyLSNumPrefix.ConvertLSValueToString(dlg.SelectedLSNum[0]), prefixes.Items.Cast<string>());
                Assert.Equal(0, ClickOk(dlg));
                Assert.True(dlg.SelectedResult);
                Assert.Equal("B2", dlg.InstGroupValue.GroupName);
                // The DBF name comes from the group name: "B2" gives "B2.dbf".
                Assert.Equal("B2.dbf", dlg.InstGroupValue.DBF);
                Assert.DoesNotContain(dlg.InstGroupValue.LSPrefix, dlg.SelectedLSNum);
            }
            finally { dlg.Dispose(); Directory.Delete(dir, true); }
        }

        [Fact]
        public void AddXMLUser_RefusesDuplicateOrMismatch_ResetKeepsNameAndDescription()
        {
            var users = new List<EtyXMLSTRMUIUser> { new EtyXMLSTRMUIUser { UserName = "app1", Password = "old", Description = "desc" } };
            var dlg = new frmAddXMLUser { XMLSTRMUIUsers = users };
            dlg.Show();
            Set(dlg, "txtName", "app1");
            Set(dlg, "txtPassword", "p");
            Set(dlg, "txtPassword2", "p");
            // app1 already exists, so it is refused; then app2 fails because its two password
            // fields differ.
            Assert.Equal(1, ClickOk(dlg));
            Set(dlg, "txtName", "app2");
            Set(dlg, "txtPassword2", "q");
            Assert.Equal(1, ClickOk(dlg));
            Assert.False(dlg.SelectedResult);
            dlg.Dispose();

            // In password-change mode for app1, the name and description come from the existing
            // entry, and only the password is replaced.
            dlg = new frmAddXMLUser { XMLSTRMUIUsers = users, UserChanging = "app1", IsChangingPassword = true };
            dlg.Show();
            Set(dlg, "txtPassword", "new");
            Set(dlg, "txtPassword2", "new");
            Assert.Equal(0, ClickOk(dlg));
            Assert.True(dlg.SelectedResult);
            Assert.Equal("app1", dlg.XmlStrmUIUser.UserName);
            Assert.Equal("desc", dlg.XmlStrmUIUser.Description);
            Assert.Equal("new", dlg.XmlStrmUIUser.Password);
            dlg.Dispose();
        }

        [Fact]
        public void AddIPAddress_TakesOnlyACompleteAddress()
        {
            var dlg = new frmAddIPAddress();
            dlg.Show();
            var ip = dlg.Controls.OfType<MISAREN.UI.IPAddressControl.IPAddressControl>().Single();
            // An empty control reads as three dots. An empty field, a missing part and a part of
            // 300 are each refused with one box.
            Assert.Equal("...", ip.Text);
            Assert.Equal(1, ClickOk(dlg));
            ip.Text = "10.0..1";
            Assert.Equal(1, ClickOk(dlg));
            ip.Text = "10.0.300.1";
            Assert.Equal(1, ClickOk(dlg));
            Assert.False(dlg.Action);
            ip.Text = "127.0.0.1";
            Assert.Equal(0, ClickOk(dlg));
            Assert.True(dlg.Action);
            Assert.Equal("127.0.0.1", dlg.IPAddress);
            dlg.Dispose();
        }
    }
}
