/*
 * Manages the dBase instruction tables of the groups listed in ConfigInfoXML.InstGroups, each
 * found at its GroupPath joined with its DBF name. It creates missing tables with four fixed
 * fields and, when AutoBackup is set, copies every table into the backup directory. It also
 * rewrites the last-update date in a table header to today whenever it holds another date. The
 * shared instance is reached through GetInstance.
 */
using System;
using System.IO;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.DBFile;
using MISAREN.DCOM.Entity;
using MISAREN.Log;

namespace MISAREN.DCOM.InstTran
{
  /// <summary>实时指令分组的数据库管理: each group's table is &lt;GroupPath&gt;\&lt;DBF&gt;</summary>
  public partial class ManageInstTran
  {
    /// <summary>
    /// Built when the type is initialized, so every caller of GetInstance shares this object and
    /// its lock for serial numbers.
    /// </summary>
    private static ManageInstTran instance = new ManageInstTran();

    public static ManageInstTran GetInstance()
    {
      return instance;
    }

    public CTLInterface CtlInterface { get; set; }

    /// <summary>指令表的字段: 流水号, 日期, 状态, 内容</summary>
    private static readonly string[] dbfFields = { "LSH", "RQ", "ZT", "NR" };
    /// <summary>
    /// Widths pair by index with dbfFields (LSH 20, RQ 8, ZT 2, NR 254), so the two arrays must
    /// keep the same length and order.
    /// </summary>
    private static readonly int[] dbfWidths = { 20, 8, 2, 254 };

    private ILog logger = objectFactory.GetInstance().CreateLoggerObject();

    private static string dbfPath(EtyInstGroupInfo _group)
    {
      return Path.Combine(_group.GroupPath, _group.DBF);
    }

    /// <summary>为每个指令分组建立缺少的数据库(空的dBase表)</summary>
    public void InitialDBFDatabase()
    {
      foreach (EtyInstGroupInfo group in ConfigInfoXML.GetInstance().InstGroups)
      {
        // An existing table is left as it is, so calling this at every start keeps its rows.
        if (File.Exists(dbfPath(group)))
          continue;
        // The group folder is made first so the new table has a directory to go into.
        Directory.CreateDirectory(group.GroupPath);
        DBFFile.Create(dbfPath(group), dbfFields, dbfWidths);
        logger.PublishMsg(LogLevel.INFO, true, "已创建指令分组{0}的数据库{1}", group.GroupName, dbfPath(group));
      }
    }

    /// <summary>建立终端(IST)上传文件的目录</summary>
    public void InitialISFDatabase()
    {
      Directory.CreateDirectory(ConfigInfoXML.GetInstance().ISTUploadFileBaseDir);
    }

    /// <summary>AutoBackup时拷贝各分组的XX.dbf到备份目录</summary>
    public void AutoBackupDBF()
    {
      ConfigInfoXML config = ConfigInfoXML.GetInstance();
      if (!config.AutoBackup)
        return;
      Directory.CreateDirectory(config.DataBackupDir);
      foreach (EtyInstGroupInfo group in config.InstGroups)
      {
        // Copies are named by DBF alone and overwrite the previous backup. A missing table throws
        // and ends the loop, so the log message is not written.
        File.Copy(dbfPath(group), Path.Combine(config.DataBackupDir, group.DBF), true);
      }
      logger.PublishMsg(LogLevel.INFO, true, "指令数据库已备份到{0}", config.DataBackupDir);
    }

    /// <summary>
    /// 检查XX.dbf的心跳(文件头的更新日期): a table stamped with another date is reported and
    /// stamped with today.
    /// </summary>
    public void CheckOtherDateHBOfXXDBF()
    {
      foreach (EtyInstGroupInfo group in ConfigInfoXML.GetInstance().InstGroups)
      {
        DateTime hb = DBFFile.GetLastUpdate(dbfPath(group));
        // Only a stamp equal to today at midnight is skipped; any other value is logged and then
        // overwritten with today.
        if (hb == DateTime.Today)
          continue;
        logger.PublishMsg(LogLevel.WARN, true, "{0}的心跳日期为{1:yyyy-MM-dd}，不是当天，已更新为当天", group.DBF, hb);
        DBFFile.SetLastUpdate(dbfPath(group), DateTime.Today);
      }
    }
  }
}
