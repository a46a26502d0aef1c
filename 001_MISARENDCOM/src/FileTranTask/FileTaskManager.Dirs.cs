/*
 * Creates the local folders the file tasks use and removes old date folders from the data and
 * announcement trees, all from paths in the ConfigInfoXML singleton. CreateFileDir turns any
 * failure into a logged false for its caller. ClearHistoricFile lets errors from listing or
 * deleting folders reach its caller.
 */
using System;
using System.Globalization;
using System.IO;
using MISAREN.DCOM.Configuration;
using MISAREN.Log;

namespace MISAREN.DCOM.FileTranTask
{
  /// <summary>文件目录的建立与历史文件的清理</summary>
  public partial class FileTaskManager
  {
    /// <summary>建立数据、公告、上传和日志目录; false (with the reason logged) when one cannot be made</summary>
    public bool CreateFileDir()
    {
      ConfigInfoXML config = ConfigInfoXML.GetInstance();
      try
      {
        // CreateDirectory does nothing for a folder that already exists, so repeated calls still
        // return true.
        Directory.CreateDirectory(config.BizFileBaseDir);
        Directory.CreateDirectory(config.AnnounceFileBaseDir);
        Directory.CreateDirectory(config.AutoUploadFileDir);
        Directory.CreateDirectory(config.LogFileDir);
        return true;
      }
      catch (Exception e)
      {
        Logger.PublishMsg(LogLevel.ERROR, "创建文件目录失败，原因:{0}", e.Message);
        return false;
      }
    }

    /// <summary>
    /// 删除数据和公告目录下超过StoreFileDateCount天的日期目录 (named with DateTimeFormatShortDate);
    /// 0 keeps all.
    /// </summary>
    public void ClearHistoricFile()
    {
      ConfigInfoXML config = ConfigInfoXML.GetInstance();
      if (config.StoreFileDateCount <= 0)
        return;
      // Example: with StoreFileDateCount 7 on the 10th, oldest is the 3rd at midnight, so a folder
      // for the 3rd is kept and one for the 2nd is deleted, because the test is strictly earlier.
      DateTime oldest = DateTime.Today.AddDays(-config.StoreFileDateCount);
      foreach (string baseDir in new string[] { config.BizFileBaseDir, config.AnnounceFileBaseDir })
      {
        foreach (string dir in Directory.GetDirectories(baseDir))
        {
          DateTime date;
          // Folders whose names do not parse exactly with the short date format are never touched.
          if (DateTime.TryParseExact(Path.GetFileName(dir), config.DateTimeFormatShortDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
            && date < oldest)
          {
            Directory.Delete(dir, true);
            Logger.PublishMsg(LogLevel.INFO, "已删除历史文件目录{0}", dir);
          }
        }
      }
    }
  }
}
