using System;
using System.Diagnostics;
using System.Globalization;
using MISAREN.Log;

namespace MISAREN.DCOM
{
  /// <summary>转换与系统函数</summary>
  public static class ConvFunc
  {
    /// <summary>
    /// Sets the clock to a yyyyMMddHHmmss local time with the system's `date -s`, which only a
    /// permitted user may do; otherwise logs why not.
    /// </summary>
    public static void SetLocalTime(string _time)
    {
      ILog logger = objectFactory.GetInstance().CreateLoggerObject();
      try
      {
        DateTime t = DateTime.ParseExact(_time, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        ProcessStartInfo psi = new ProcessStartInfo("date", "-s \"" + t.ToString("yyyy-MM-dd HH:mm:ss") + "\"");
        psi.UseShellExecute = false;
        psi.RedirectStandardError = true;
        psi.RedirectStandardOutput = true;
        using (Process p = Process.Start(psi))
        {
          string err = p.StandardError.ReadToEnd();
          p.WaitForExit();
          if (p.ExitCode != 0)
            logger.PublishMsg(LogLevel.ERROR, true, "设置系统时间(" + _time + ")失败，原因:" + err.Trim());
        }
      }
      catch (Exception e)
      {
        logger.PublishMsg(LogLevel.ERROR, true, "设置系统时间(" + _time + ")失败，原因:" + e.Message);
      }
    }
  }
}
