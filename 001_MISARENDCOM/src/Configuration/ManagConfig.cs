using System;
using System.Collections.Generic;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Entity;
using MISAREN.Log;

namespace MISAREN.DCOM.Configuration
{
  /// <summary>配置检查</summary>
  public class ManagConfig
  {
    private static ManagConfig instance = new ManagConfig();

    public static ManagConfig GetInstance()
    {
      return instance;
    }

    public CTLInterface CtlInterface { get; set; }

    /// <summary>
    /// 检查文件类型配置: the announcement and manual-download ("MD") types lose blank and repeated
    /// entries; what stays is logged. Every other type goes to the data folder.
    /// </summary>
    public void CheckFileTypeConfigInfo(ConfigInfoXML _config)
    {
      TypeInfo types = _config.Get_TypeInfoConfigValue();
      types.AnnounceTypes = distinct(types.AnnounceTypes);
      types.MDTypes = distinct(types.MDTypes);
      objectFactory.GetInstance().CreateLoggerObject().PublishMsg(LogLevel.INFO, "文件类型配置: 公告类型[{0}], 手工下载(MD)类型[{1}]",
        string.Join(",", types.AnnounceTypes), string.Join(",", types.MDTypes));
    }

    private static List<string> distinct(List<string> _types)
    {
      List<string> ret = new List<string>();
      foreach (string t in _types ?? new List<string>())
      {
        if (!string.IsNullOrWhiteSpace(t) && !ret.Contains(t.Trim()))
          ret.Add(t.Trim());
      }
      return ret;
    }
  }
}
