/*
 * Runs one background thread that pulls messages from the WanM connection with a 500 ms timeout.
 * It decodes three kinds of message, a file list, a block of file data and the end of a file, into
 * calls on the FileTaskManager singleton. The fields of each message are read in a fixed order
 * that must match the sender's layout. Progress and problems go to RealPublicMessageEvent, and
 * RunningPosition shows what the thread is doing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using misaren.WanM.DotNetWanM;
using MISAREN.DCOM.WanM;
using MISAREN.Log;
using LogLevel = MISAREN.Log.LogLevel;

namespace MISAREN.DCOM.FileTranTask
{
  /// <summary>接收线程: receives the central server's messages and hands them to the file tasks</summary>
  public static class RecvMsgThread
  {
    public static event RealPublicMessageDgt RealPublicMessageEvent;
    public static string RunningPosition = "";
    private static Thread workThread = null;
    /// <summary>
    /// The flag is volatile so the loop sees StopThread's request. It is checked after each
    /// receive, so stopping waits for the timeout plus the handling of at most one message.
    /// </summary>
    private static volatile bool stopThread = false;

    public static string GetThreadState()
    {
      return null == workThread ? "线程未生成" : workThread.ThreadState.ToString();
    }

    public static int StartupThread()
    {
      // Starting again while the thread is alive does nothing.
      if (null != workThread && workThread.IsAlive)
        return 0;
      stopThread = false;
      workThread = new Thread(new ThreadStart(doRecv));
      workThread.IsBackground = true;
      workThread.Start();
      publish(LogLevel.INFO, "接收线程已启动");
      return 0;
    }

    public static int StopThread()
    {
      stopThread = true;
      // Waits up to 5 seconds for the loop to end; when called on the thread itself it only sets
      // the flag.
      if (null != workThread && workThread != Thread.CurrentThread)
        workThread.Join(5000);
      return 0;
    }

    private static void publish(LogLevel _level, string _msg)
    {
      // The handler is copied to a local first so the null check and the call see the same
      // delegate.
      RealPublicMessageDgt handler = RealPublicMessageEvent;
      if (null != handler)
        handler(_level, _msg);
    }

    private static void doRecv()
    {
      FileTaskManager ftm = FileTaskManager.GetInstance();
      while (!stopThread)
      {
        RunningPosition = "等待消息";
        Message msg = new Message();
        ErrorCode err = WanMCommProxy.GetInstance().Recv(msg, 500);
        // Timeouts and an empty queue only loop back to check the stop flag.
        if (ErrorCode.RECV_TIMEOUT == err || ErrorCode.QUEUE_EMPTY == err)
          continue;
        if (ErrorCode.OK != err)
        {
          publish(LogLevel.WARN, "接收消息失败:" + err + "，接收线程退出");
          // Any other receive error ends the thread, and it stays down until StartupThread is
          // called again.
          break;
        }
        try
        {
          int kind = IscpMsgType.I32(msg);
          RunningPosition = "处理消息" + kind;
          switch (kind)
          {
            case IscpMsgType.FILELIST:
              DateTime date = DateTime.ParseExact(IscpMsgType.Str(msg), IscpMsgType.DateFormat, CultureInfo.InvariantCulture);
              int count = IscpMsgType.I32(msg);
              List<ClientFileTask> tasks = new List<ClientFileTask>();
              for (int i = 0; i < count; i++)
              {
                ClientFileTask task = new ClientFileTask();
                task.CFTInfo.FileId = IscpMsgType.I32(msg);
                task.CFTInfo.FileName = IscpMsgType.Str(msg);
                task.CFTInfo.FileSize = IscpMsgType.I64(msg);
                // Times arrive as tick counts.
                task.CFTInfo.FileTime = new DateTime(IscpMsgType.I64(msg));
                task.CFTInfo.FileType = IscpMsgType.Str(msg);
                tasks.Add(task);
              }
              publish(LogLevel.INFO, "收到文件清单，" + count + "个文件");
              ftm.OnFileList(date, tasks);
              break;
            case IscpMsgType.FILE_DATA:
              int fileId = IscpMsgType.I32(msg);
              byte[] data = IscpMsgType.Bytes(msg);
              publish(LogLevel.INFO, "收到文件数据，文件ID:" + fileId + "，" + data.Length + "字节");
              ftm.OnFileData(fileId, data);
              break;
            case IscpMsgType.FILE_END:
              int endId = IscpMsgType.I32(msg);
              int result = IscpMsgType.I32(msg);
              DateTime fileTime = new DateTime(IscpMsgType.I64(msg));
              publish(LogLevel.INFO, "文件接收结束，文件ID:" + endId + "，结果:" + result);
              ftm.OnFileEnd(endId, result, fileTime);
              break;
            default:
              publish(LogLevel.WARN, "未知的消息类型:" + kind);
              break;
          }
        }
        catch (Exception e)
        {
          publish(LogLevel.ERROR, "处理消息失败:" + e.Message);
        }
        finally
        {
          msg.Dispose();
        }
      }
      RunningPosition = "已退出";
    }
  }
}
