/*
 * Runs a gateway install step from a DCOMDoInstall folder, treating its parent folder as the
 * install root and writing a fresh InstallLog.txt beside its own exe. It removes stale top-level
 * files in the root, then picks a package by the running CLR major version, 2 or 4, and requires
 * an 8-byte pointer size. It unzips that package into _unziptmp, moves the files up into the root
 * and keeps the matching OnlineUpgrate.cfg. Version 4 then runs the C++ runtime installer, while
 * version 2 runs mt.exe on D-COM.exe. Every helper writes to the static LogWriter, so each must
 * run only after Main opens it.
 */
using System;
using System.IO;
using MISAREN;
using System.Windows.Forms;

namespace DCOMDoInstall {
    class Program {

        /// <summary>
        /// Null until Main opens the log; the helpers use it without checks, so calling them
        /// earlier throws NullReferenceException.
        /// </summary>
        static StreamWriter LogWriter = null;
        static FileStream   LogFile = null;

        static void UnzipFileToTargetDir( String _zipFileName, String _targetDir ) {
            // Main later moves every top-level file of this target into the install root, so the
            // target is wiped first and ends up holding only this archive's contents.
            MISAREN.Zip.IZip kZipUtil = new MISAREN.Zip.ZipLib();

            Console.WriteLine( "正在解压缩"+_zipFileName+"文件到"+_targetDir+"目录." );
            LogWriter.WriteLine( "正在解压缩"+_zipFileName+"文件到"+_targetDir+"目录." );
            // 删除已存在目录，再解压缩
            if( Directory.Exists( _targetDir ) ) {
                Directory.Delete( _targetDir, true );
            }
            kZipUtil.Unzip( _zipFileName, _targetDir );
        } //End UnzipFileToTargetDir()

        // 打印版本信息
        static void DetectVersionInfo() {
            Console.WriteLine(  ".Net Framework 版本号:" + Environment.Version.ToString() );
            LogWriter.WriteLine( ".Net Framework 版本号:" + Environment.Version.ToString() );

            Console.WriteLine(  ".Net Framework 主版本号:" + Environment.Version.Major.ToString() );
            LogWriter.WriteLine( ".Net Framework 主版本号:" + Environment.Version.Major.ToString());

            // 64位OS
            if( 8 == IntPtr.Size ) {
                // An 8-byte IntPtr means the process itself runs as 64-bit; the labels call it the
                // OS bitness, and Main uses the same test to reject 32-bit.
                Console.WriteLine(  "64位操作系统版本号: " + Environment.OSVersion.ToString() );
                LogWriter.WriteLine( "64位操作系统版本号: " + Environment.OSVersion.ToString() );
            }
            else {
                Console.WriteLine(  "32位操作系统版本号: " + Environment.OSVersion.ToString() );
                LogWriter.WriteLine( "32位操作系统版本号: " + Environment.OSVersion.ToString() );
            }
        } // End DetectVersionInfo()

        //======================================
        // 将指定的目录下的文件移动到目标目录
        //======================================
        static void MoveSourceDirToTargetDir( String _sourceDir, string _targetDir ) {
            // Only files directly in the source are moved; subfolders stay behind and go away when
            // Main deletes _unziptmp afterwards.
            DirectoryInfo  kSourceDir = new DirectoryInfo( _sourceDir );
            FileInfo[]     kFileInfos = kSourceDir.GetFiles();

            foreach( FileInfo kInfo in kFileInfos ) {
                // File.Move throws if the destination exists, so a packaged file whose name
                // survived Main's cleanup, such as uninst.exe, ends the install in Main's catch.
                File.Move( kInfo.FullName, _targetDir + "\\" + kInfo.Name );
                Console.WriteLine( "移动" + kInfo.FullName + "文件到" + _targetDir + "目录" );
                LogWriter.WriteLine( "移动" + kInfo.FullName + "文件到" + _targetDir + "目录" );
            } //End foreach( FileInfo kInfo in kFileInfos )
        } // End MoveSourceDirToTargetDir()

        //========================================
        // 设置目标程序的执行权限(在32位系统上执行)
        //========================================
        static void SetProgramPermission( String _workDir ) {
            // The relative names in the two deletes below resolve against the current directory,
            // so it is switched to _workDir for the call.
            String kOldCurrentDir = Environment.CurrentDirectory;
            Environment.CurrentDirectory = _workDir;
            try {
                System.Diagnostics.Process kProcess = new System.Diagnostics.Process();
                kProcess.StartInfo.FileName = "mt.exe";
                
                // mt.exe reads D-COM.manifest and embeds it into D-COM.exe as resource 1; both
                // tools reach the root only from the extracted package, since Main's cleanup does
                // not keep them.
                kProcess.StartInfo.Arguments = "-manifest D-COM.manifest -outputresource:D-COM.exe;#1";
                kProcess.StartInfo.WorkingDirectory = _workDir;
                kProcess.StartInfo.UseShellExecute = false;
                kProcess.StartInfo.RedirectStandardError  = true;
                kProcess.StartInfo.RedirectStandardOutput = true;
                kProcess.Start();
                // Waiting for exit keeps the deletes below from running while mt.exe may still
                // hold the files.
                kProcess.WaitForExit();

                File.Delete( "D-COM.manifest" );
                File.Delete( "mt.exe" );
                Environment.CurrentDirectory = kOldCurrentDir;
            } catch( Exception e ) {
                 // Failures are logged and swallowed, so Main still finishes with the success
                 // message when this step fails.
                 Console.WriteLine( "设置目标程序执行权限失败，原因:"+ e.Message + "，位置:" + e.StackTrace + "(" + e.GetType().ToString() + "类型异常)" );
                LogWriter.WriteLine( "设置目标程序执行权限失败，原因:"+ e.Message + "，位置:" + e.StackTrace + "(" + e.GetType().ToString() + "类型异常)" );
            }
        } //EN SetProgramPermission( string _workDir )

        static void Main(string[] args) {
            try {
                // 写日志目录
                String   kAppPath = Application.StartupPath;
                // FileMode.Create truncates any earlier InstallLog.txt, so the log covers only the
                // latest run; it stays in the DCOMDoInstall folder, not the install root.
                LogFile   = new FileStream(  kAppPath + "\\InstallLog.txt", FileMode.Create, FileAccess.Write );
                LogWriter = new StreamWriter( LogFile );

                Console.WriteLine( "程序路径:" + kAppPath );
                LogWriter.WriteLine( "程序路径:" + kAppPath );

                // 去掉DComDoInstall目录
                kAppPath = kAppPath.Substring(0,  kAppPath.LastIndexOf("DCOMDoInstall")-1);

                // 打印出版本信息
                DetectVersionInfo();

                // The root is cut from the startup path: for C:\App\DCOMDoInstall, LastIndexOf
                // returns 7 and Substring(0, 6) gives C:\App without the trailing backslash. If
                // the case-sensitive name is absent, the length becomes -2 and Substring throws
                // into Main's catch.
                Console.WriteLine( "清理安装路径:" + kAppPath );
                LogWriter.WriteLine( "清理安装路径:" + kAppPath );
                
                // 检查主安装路径所有的文件并删除
                DirectoryInfo kInstallDir = new DirectoryInfo( kAppPath );
                // GetFiles lists only top-level files, so folders such as OnlineUpgrater survive
                // the cleanup.
                FileInfo[]    kFiles      = kInstallDir.GetFiles();
                foreach( FileInfo kInfo in kFiles ) {
                    // Keeps the packages, the uninstaller, the runtime installer, the .url shortcuts
                    // and any file with no extension. Everything else at the top level of the
                    // install folder is removed. Subfolders are not touched.
                    if( string.Compare( kInfo.Name, "NF2For64Bit.zip", true )  != 0
                     && string.Compare( kInfo.Name, "NF2For32Bit.zip", true )  != 0
                     && string.Compare( kInfo.Name, "NF4For64Bit.zip", true )  != 0
                     && string.Compare( kInfo.Name, "uninst.exe", true )       != 0
                     && string.Compare( kInfo.Name, "vcredist_x64_vc2013.exe", true )  != 0
                     && string.IsNullOrEmpty( kInfo.Extension ) == false
                     && string.Compare(  kInfo.Extension, ".url", true ) != 0 ) {
                        if( File.Exists( kInfo.FullName ) ) {
                            File.Delete( kInfo.FullName );
                        }
                    } //End if
                } // End foreach( FileInfo kInfo in kFiles )
                // A leftover _unziptmp from an earlier run is removed so the extraction and move
                // start from an empty folder.
                if( Directory.Exists(  kAppPath + "\\_unziptmp" ) ) {
                    Directory.Delete( kAppPath + "\\_unziptmp", true );
                }

                // 删除OnlineUpgrate.cfg文件
                if( File.Exists( kAppPath + "\\OnlineUpgrater\\OnlineUpgrate.cfg" ) ) {
                    // Removing the old config is required, because File.Move in either version
                    // branch throws when OnlineUpgrate.cfg already exists.
                    File.Delete( kAppPath + "\\OnlineUpgrater\\OnlineUpgrate.cfg" );
                }

                // 检查.net版本的合法性
                bool kIsUnZipFile  = false;
                // CLR major 2 covers .NET 2.0 through 3.5 and 4 covers 4.x; any other major leaves
                // kIsUnZipFile false, so nothing is extracted, moved or renamed, yet the run still
                // ends with the success message.
                if( 2 == Environment.Version.Major ) {
                    kIsUnZipFile  = true;
                    // Here a 32-bit process only writes a log line and returns, with no console
                    // text or message box, unlike the version 4 branch, which throws.
                    if( 8 != IntPtr.Size ) {
                        // 32位OS，不支持新代码网关的运行
                        LogWriter.WriteLine( "D-COM网关程序不支持32位版本操作系统，安装程序退出" );
                        // The writer is flushed and closed before the stream so its buffered text
                        // reaches the file before the early return.
                        LogWriter.Flush();
                        LogWriter.Close();
                        LogFile.Close();
                        return; // 直接退出 
                    } else {
                        // 64位OS
                        // 解压缩文件
                        String kSource      = kAppPath + "\\NF2For64Bit.zip";
                        UnzipFileToTargetDir( kSource, kAppPath + "\\_unziptmp" );
                        LogWriter.WriteLine( kSource + "解压完成"  );

                        // 重命名在线升级的配置文件
                        File.Move( kAppPath + "\\OnlineUpgrater\\OnlineUpgrate20.cfg", kAppPath + "\\OnlineUpgrater\\OnlineUpgrate.cfg" );
                        File.Delete( kAppPath + "\\OnlineUpgrater\\OnlineUpgrate20.cfg" );
                        // Only the chosen variant's config survives, under the common name; the
                        // 4.0 one is removed so the upgrader folder holds a single config.
                        File.Delete( kAppPath + "\\OnlineUpgrater\\OnlineUpgrate40.cfg" );
                    }
                } else if( 4 == Environment.Version.Major ) {
                    // The package and the C++ runtime are 64-bit only.
                    if( 8 != IntPtr.Size ) {
                        // This throw lands in Main's catch, so the user sees the reason in a
                        // message box and nothing is extracted.
                        throw new Exception( "D-COM网关程序不支持32位版本操作系统" );
                    }
                    kIsUnZipFile  = true;

                    // 解压缩文件
                    String kSource      = kAppPath + "\\NF4For64Bit.zip";
                    UnzipFileToTargetDir( kSource, kAppPath + "\\_unziptmp" );
                    LogWriter.WriteLine( kSource + "解压完成"  );

                    // 重命名在线升级的配置文件
                    File.Move( kAppPath + "\\OnlineUpgrater\\OnlineUpgrate40.cfg", kAppPath + "\\OnlineUpgrater\\OnlineUpgrate.cfg" );
                    File.Delete( kAppPath + "\\OnlineUpgrater\\OnlineUpgrate40.cfg" );
                    // Mirrors the version 2 branch: the 2.0 config is dropped so only the renamed
                    // 4.0 config remains.
                    File.Delete( kAppPath + "\\OnlineUpgrater\\OnlineUpgrate20.cfg" );
                } else {
                    Console.WriteLine( "未知.net framework版本" );
                    LogWriter.WriteLine( "未知.net framework版本" );
                }

                // 移动文件，并删除临时目录
                if( kIsUnZipFile ) {
                    // Runs before the tool steps below, because mt.exe, D-COM.manifest and the
                    // other packaged files must already be in the root when those steps use them.
                    MoveSourceDirToTargetDir( kAppPath + "\\_unziptmp", kAppPath );
                    // The recursive delete also clears any subfolders the move left behind.
                    Directory.Delete( kAppPath + "\\_unziptmp", true );
                    Console.WriteLine( "删除" + kAppPath + "\\_unziptmp目录"  );
                    LogWriter.WriteLine( "删除" + kAppPath + "\\_unziptmp目录"  );
                }

                // 安装C++11的运行时库
                if( 4 == Environment.Version.Major ) {
                    // vcredist_x64_vc2013.exe is one of the names kept by the cleanup loop, so it
                    // is still in the root when this runs.
                    InstallCPP11RuntimeLib( kAppPath );
                }

                // 针对.net framework 2.0环境，设置目标程序的执行权限
                if( 2 == Environment.Version.Major ) {
                    // 在指定目录执行D-COM.exe执行权限的工具设置D-COM.exe执行权限
                    SetProgramPermission( kAppPath );
                }

                Console.WriteLine( "安装成功结束" );
                LogWriter.WriteLine( "安装成功结束" );
                // The writer is flushed before the underlying stream so its buffered text is
                // passed down before both are closed.
                LogWriter.Flush();
                LogFile.Flush();
                LogWriter.Close();
                LogFile.Close();
            } catch( Exception e ) {
                // The log may still be null if the failure happened while creating it, hence a
                // null check before each flush and close.
                if( LogWriter != null ) {
                    LogWriter.Flush();
                }
                if( LogFile != null ) {
                    LogFile.Flush();
                }
                if( LogWriter != null ) {
                    LogWriter.Close();
                }
                if( LogFile != null ) {
                    LogFile.Close();
                }
                Console.WriteLine( "执行安装失败,原因:" + e.Message );
                // The failure reason goes to the console and a message box only; it is not written
                // to InstallLog.txt.
                MessageBox.Show( "执行安装失败,原因:" + e.Message ); 
            } 
        } // End Main( string[] kArgs )

        /// <summary>
        /// Runs the runtime installer from _workDir with no arguments and blocks until it exits.
        /// </summary>
        static void InstallCPP11RuntimeLib( String _workDir ) {
            Console.WriteLine( "开始安装C++11运行时库(vcredist_x64_vc2013.exe)"  );
            LogWriter.WriteLine( "开始安装C++11运行时库(vcredist_x64_vc2013.exe),workdir:" + _workDir );

            String kOldCurrentDir = Environment.CurrentDirectory;
            // As in SetProgramPermission, the relative FileName and working directory depend on
            // this switch to _workDir.
            Environment.CurrentDirectory = _workDir;
            // Failures are logged and rethrown, so Main reports the install as failed.
            try {
                System.Diagnostics.Process kProcess = new System.Diagnostics.Process();
                kProcess.StartInfo.FileName = "vcredist_x64_vc2013.exe";
                
                kProcess.StartInfo.WorkingDirectory = _workDir;
                kProcess.StartInfo.UseShellExecute = false;
                kProcess.StartInfo.RedirectStandardError  = true;
                kProcess.StartInfo.RedirectStandardOutput = true;
                kProcess.Start();
                kProcess.WaitForExit();

                Environment.CurrentDirectory = kOldCurrentDir;
            } catch( Exception e ) {
                Console.WriteLine( "安装C++11运行时库失败，原因:"+ e.Message + "，位置:" + e.StackTrace + "(" + e.GetType().ToString() + "类型异常)" );
                LogWriter.WriteLine( "安装C++11运行时库失败，原因:"+ e.Message + "，位置:" + e.StackTrace + "(" + e.GetType().ToString() + "类型异常)" );
                // A bare throw keeps the original stack trace for Main's catch, which then shows
                // the message box and skips the success lines.
                throw;
            }
            // These lines run only when the installer started and exited without an exception.
            Console.WriteLine( "安装C++11运行时库(vcredist_x64_vc2013.exe)完成"  );
            LogWriter.WriteLine( "安装C++11运行时库(vcredist_x64_vc2013.exe)完成"  );
        }  // End InstallCPP11RuntimeLib()
    }
}
