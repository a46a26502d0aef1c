/*
 * A background thread checks AutoUploadFileDir about once a second. Each file's name and whole
 * content go to the central server in one UPLOAD_FILE message. The file is deleted only after the
 * send reports OK. A failed send, or a file still held by another process, stays in the folder and
 * is tried again on the next pass.
 */
using System;
using System.IO;
using System.Threading;
using misaren.WanM.DotNetWanM;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.WanM;
using MISAREN.Log;
using LogLevel = MISAREN.Log.LogLevel;

namespace MISAREN.DCOM.FileTranTask
{
  /// <summary>发送文件数据线程: uploads each file put in AutoUploadFileDir to the central server, then removes it</summary>
  public static class SendFileDataThread
  {
    public static event RealPublicMessageDgt RealPublicMessageEvent;
    public static string RunningPosition = "";
    private static Thread workThread = null;
    private static volatile bool stopThread = false;
    /// <summary>
    /// The pause between passes, in milliseconds.
    /// </summary>
    private const int SCANINTERVAL = 1000;

    public static string GetThreadState()
    {
      return null == workThread ? "线程未生成" : workThread.ThreadState.ToString();
    }

    public static int StartupThread()
    {
      if (null != workThread && workThread.IsAlive)
        return 0;
      stopThread = false;
      workThread = new Thread(new ThreadStart(doSend));
      workThread.IsBackground = true;
      workThread.Start();
      publish(LogLevel.INFO, "发送文件数据线程已启动");
      return 0;
    }

    public static int StopThread()
    {
      stopThread = true;
      // Waits up to 5 seconds for the current pass to end; when called on the thread itself it
      // only sets the flag.
      if (null != workThread && workThread != Thread.CurrentThread)
        workThread.Join(5000);
      return 0;
    }

    private static void publish(LogLevel _level, string _msg)
    {
      RealPublicMessageDgt handler = RealPublicMessageEvent;
      if (null != handler)
        handler(_level, _msg);
    }

    private static void doSend()
    {
      while (!stopThread)
      {
        RunningPosition = "扫描上传目录";
        string dir = ConfigInfoXML.GetInstance().AutoUploadFileDir;
        // A missing folder gives an empty pass rather than an error.
        string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];
        foreach (string file in files)
        {
          // A stop request is honoured between files, not in the middle of one.
          if (stopThread)
            break;
          RunningPosition = "上传文件" + Path.GetFileName(file);
          try
          {
            byte[] data;
            // FileShare.None makes the open fail with an IOException while another process has the
            // file open, so a file still being written is skipped for this pass.
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None))
            {
              data = new byte[fs.Length];
              fs.Read(data, 0, data.Length);
            }
            Message msg = IscpMsgType.New(IscpMsgType.UPLOAD_FILE);
            IscpMsgType.Put(msg, Path.GetFileName(file));
            IscpMsgType.Put(msg, data);
            ErrorCode err = WanMCommProxy.GetInstance().Send(msg);
            // The message is freed whether or not the send succeeded.
            msg.Dispose();
            if (ErrorCode.OK != err)
            {
              publish(LogLevel.WARN, "上传文件" + file + "失败:" + err);
              continue;
            }
            File.Delete(file);
            publish(LogLevel.INFO, "上传文件" + file + "成功，" + data.Length + "字节");
          }
          catch (IOException e)
          {
            publish(LogLevel.WARN, "暂不能上传文件" + file + ":" + e.Message);
          }
        }
        RunningPosition = "等待";
        Thread.Sleep(SCANINTERVAL);
      }
      RunningPosition = "已退出";
    }
  }
}
