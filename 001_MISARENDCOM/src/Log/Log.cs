/*
 * Supplies one ILog for the process: a FileLogger that appends a timestamped, tab-separated line
 * to the file named by ConfigInfoXML.LogFilePath. For messages marked for display, it also raises
 * PublishMsgEvent so that a window can show them. objectFactory builds the logger once, and
 * CreateLoggerObject returns that same object each time, so a subscriber sees the messages of
 * every component.
 */
using System;
using System.IO;
using System.Text;
using MISAREN.DCOM.Configuration;

namespace MISAREN.Log
{
  public enum LogLevel
  {
    INFO = 0,
    WARN = 1,
    ERROR = 2,
    CRITICAL = 3,
    /// <summary>
    /// These aliases share the values of INFO and ERROR, so both spellings compare equal.
    /// </summary>
    Info = INFO,
    Error = ERROR,
  }

  public delegate void PublishMsgDgt(string _msg, LogLevel _level);
  public delegate void RealPublicMessageDgt(LogLevel _level, string _msg);

  public interface ILog
  {
    event PublishMsgDgt PublishMsgEvent;
    /// <summary>Writes the message to the day's log file only.</summary>
    void PublishMsg(LogLevel _level, string _format, params object[] _args);
    /// <summary>Writes the message to the day's log file and, when _display, shows it in the window.</summary>
    void PublishMsg(LogLevel _level, bool _display, string _format, params object[] _args);
  }

  /// <summary>日志组件工厂: one logger for the process</summary>
  public class objectFactory
  {
    private static objectFactory instance = new objectFactory();
    private readonly ILog logger = new FileLogger();

    public static objectFactory GetInstance()
    {
      return instance;
    }

    public ILog CreateLoggerObject()
    {
      return logger;
    }

    private class FileLogger : ILog
    {
      public event PublishMsgDgt PublishMsgEvent;

      public void PublishMsg(LogLevel _level, string _format, params object[] _args)
      {
        PublishMsg(_level, false, _format, _args);
      }

      public void PublishMsg(LogLevel _level, bool _display, string _format, params object[] _args)
      {
        // Without arguments the format is written as it is, so braces in a plain message cannot
        // make string.Format throw.
        string msg = _args.Length == 0 ? _format : string.Format(_format, _args);
        // The lock keeps lines appended by different threads from interleaving in the file.
        lock (this)
        {
          try
          {
            string path = ConfigInfoXML.GetInstance().LogFilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Each line holds the local time, a tab, the level name, a tab and the message. The
            // directory is created on every call, so a new day's path in a new folder works too.
            File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + _level + "\t" + msg + Environment.NewLine, Encoding.UTF8);
          }
          catch (IOException)
          {
          }
        }
        // The event is raised after the lock is released, on the caller's thread, and it is raised
        // even when writing the file failed with an IOException.
        if (_display && PublishMsgEvent != null)
          PublishMsgEvent(msg, _level);
      }
    }
  }
}
