using System;
using System.Collections.Generic;
using System.IO;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ISTBIZ;
using MISAREN.DCOM.ISTConfig;
using MISAREN.DCOM.ISTUserManagement;
using MISAREN.DCOM.ISTVoucher;

namespace MISAREN.DCOM.Common
{
  /// <summary>主备站同步: the update times are the last write times of the IST stores and of the settings file</summary>
  public partial class GlobalBuffer
  {
    public DateTime UserCfgUpdateTime { get { return lastWriteTime(ISTUserCfg.UserDataFile); } }
    public DateTime AccountCfgUpdateTime { get { return lastWriteTime(ISTCfg.CfgFile); } }
    public DateTime RtgsCfgUpdateTime { get { return lastWriteTime(ISTManageVoucher.RtgsCfgFile); } }
    public DateTime VoucherUpdateTime { get { return lastWriteTime(ISTManageVoucher.VoucherFile); } }

    /// <summary>Key: business name, one per business file</summary>
    public Dictionary<string, DateTime> XmlUpdateTime
    {
      get
      {
        Dictionary<string, DateTime> times = new Dictionary<string, DateTime>();
        if (Directory.Exists(ISTManageBIZ.BizDir))
          foreach (string file in Directory.GetFiles(ISTManageBIZ.BizDir, "*.xml"))
            times[Path.GetFileNameWithoutExtension(file)] = File.GetLastWriteTime(file);
        return times;
      }
    }

    /// <summary>Key: the four configuration groups, all kept in the settings file</summary>
    public Dictionary<string, DateTime> DcomCfgUpdateTime
    {
      get
      {
        Dictionary<string, DateTime> times = new Dictionary<string, DateTime>();
        DateTime t = lastWriteTime(ConfigInfoXML.ConfigFilePath);
        foreach (string group in new string[] { "DcomCfg_LSNum_Type", "DcomCfg_NetCfg_Type", "DcomCfg_XMLCfg_Type", "DcomCfg_Other_Type" })
          times[group] = t;
        return times;
      }
    }

    /// <summary>MinValue for a missing file, so the backup does not ask for it.</summary>
    private static DateTime lastWriteTime(string _file)
    {
      return File.Exists(_file) ? File.GetLastWriteTime(_file) : DateTime.MinValue;
    }
  }
}
