/*
 * Runs the built installer under mono in a scratch install folder and checks what it leaves
 * behind. The constructor lays out the install folder: two upgrader settings variants, files
 * expected to survive or be removed, and copies of the installer and its library in DCOMDoInstall.
 * Run starts the installer with its output captured and stops when it exits, when the expected
 * text appears or after about 60 s, killing it if it is still running. The success test adds a
 * package zip and a runtime-installer script; the failure test runs without the zip.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using Xunit;

namespace DCOM.Tests
{
    // Runs the built installer from an install folder's DCOMDoInstall subfolder, as its users do.
    public class InstallerTests : IDisposable
    {
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "inst_" + Guid.NewGuid().ToString("N"));

        public InstallerTests()
        {
            Directory.CreateDirectory(Path.Combine(m_dir, "OnlineUpgrater"));
            Directory.CreateDirectory(Path.Combine(m_dir, "DCOMDoInstall"));
            // On success the 40 variant becomes OnlineUpgrate.cfg and the 20 variant is removed.
            File.WriteAllText(Path.Combine(m_dir, "OnlineUpgrater", "OnlineUpgrate40.cfg"), "40");
            File.WriteAllText(Path.Combine(m_dir, "OnlineUpgrater", "OnlineUpgrate20.cfg"), "20");
            File.WriteAllText(Path.Combine(m_dir, "LICENSE"), "kept");
            // old.txt should be cleared by the installer; LICENSE and uninst.exe should survive.
            File.WriteAllText(Path.Combine(m_dir, "old.txt"), "gone");
            File.WriteAllText(Path.Combine(m_dir, "uninst.exe"), "kept");
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string f in new[] { "DCOMDoInstall.exe", "misaren.dll" })
                File.Copy(Path.Combine(bin, f), Path.Combine(m_dir, "DCOMDoInstall", f));
        }

        public void Dispose() { Directory.Delete(m_dir, true); }

        // Runs the installer until it exits or prints stopAt (the failure dialog waits for a click).
        string Run(string stopAt)
        {
            ProcessStartInfo si = new ProcessStartInfo("mono", "DCOMDoInstall/DCOMDoInstall.exe")
            {
                WorkingDirectory = m_dir, UseShellExecute = false,
                RedirectStandardOutput = true, RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            // Lets mono map Windows-style paths and letter case in file names.
            si.EnvironmentVariables["MONO_IOMAP"] = "all";
            StringBuilder output = new StringBuilder();
            ManualResetEvent seen = new ManualResetEvent(false);
            using (Process p = new Process { StartInfo = si })
            {
                p.OutputDataReceived += (s, e) =>
                {
                    // Output handlers run on pool threads, so the builder is locked.
                    lock (output) output.AppendLine(e.Data);
                    // A null Data marks the end of the stream.
                    if (e.Data != null && e.Data.Contains(stopAt)) seen.Set();
                };
                // Error output is read and dropped, so a full pipe can't stall the installer.
                p.ErrorDataReceived += (s, e) => { };
                p.Start();
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                bool exited = false;
                // Up to 600 waits of 100 ms each.
                for (int i = 0; i < 600 && !exited && !seen.WaitOne(0); i++) exited = p.WaitForExit(100);
                // A process still running here is waiting at its failure dialog, so it is killed;
                // otherwise WaitForExit() with no timeout lets the output handlers finish.
                if (!p.HasExited) { p.Kill(); p.WaitForExit(5000); }
                else p.WaitForExit();
            }
            lock (output) return output.ToString();
        }

        [Fact]
        public void InstallsThePackageForClr4()
        {
            // Each of the three entries holds its own name as its text.
            using (ZipArchive z = ZipFile.Open(Path.Combine(m_dir, "NF4For64Bit.zip"), ZipArchiveMode.Create))
                foreach (string name in new[] { "D-COM.exe", "D-COM.Config", "readme.txt" })
                    using (StreamWriter w = new StreamWriter(z.CreateEntry(name).Open())) w.Write(name);

            // the runtime installer that the install folder holds, here a script that ends at once
            string vcredist = Path.Combine(m_dir, "vcredist_x64_vc2013.exe");
            // A shell script that exits at once, made executable by chmod.
            File.WriteAllText(vcredist, "#!/bin/sh\nexit 0\n");
            Process.Start("chmod", "+x " + vcredist).WaitForExit();

            string output = Run("安装成功结束");

            Assert.Contains("安装成功结束", output);
            Assert.Equal("D-COM.Config", File.ReadAllText(Path.Combine(m_dir, "D-COM.Config")));
            Assert.True(File.Exists(Path.Combine(m_dir, "D-COM.exe")));
            Assert.True(File.Exists(Path.Combine(m_dir, "readme.txt")));
            Assert.True(File.Exists(Path.Combine(m_dir, "LICENSE")));
            Assert.True(File.Exists(Path.Combine(m_dir, "uninst.exe")));
            Assert.True(File.Exists(Path.Combine(m_dir, "NF4For64Bit.zip")));
            Assert.False(File.Exists(Path.Combine(m_dir, "old.txt")));
            Assert.False(Directory.Exists(Path.Combine(m_dir, "_unziptmp")));
            // Only the renamed 40 variant remains in the folder.
            Assert.Equal("40", File.ReadAllText(Path.Combine(m_dir, "OnlineUpgrater", "OnlineUpgrate.cfg")));
            Assert.Equal(new[] { Path.Combine(m_dir, "OnlineUpgrater", "OnlineUpgrate.cfg") },
                Directory.GetFiles(Path.Combine(m_dir, "OnlineUpgrater")));
            string log = File.ReadAllText(Path.Combine(m_dir, "DCOMDoInstall", "InstallLog.txt"));
            Assert.Contains("开始安装C++11运行时库", log);
            Assert.DoesNotContain("安装C++11运行时库失败", log);
            Assert.Contains("NF4For64Bit.zip解压完成", log);
        }

        [Fact]
        public void WithoutPackageEndsInItsFailureMessage()
        {
            string output = Run("执行安装失败");

            Assert.Contains("执行安装失败,原因:", output);
            Assert.DoesNotContain("安装成功结束", output);
            // Even on failure, old.txt has been removed and the upgrader settings were never
            // renamed.
            Assert.False(File.Exists(Path.Combine(m_dir, "old.txt")));
            Assert.True(File.Exists(Path.Combine(m_dir, "OnlineUpgrater", "OnlineUpgrate40.cfg")));
        }
    }
}
