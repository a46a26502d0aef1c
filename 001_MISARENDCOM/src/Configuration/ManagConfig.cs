using System;
using MISAREN.DCOM.ControlerInterface;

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

    /// <summary>检查文件类型配置</summary>
    public void CheckFileTypeConfigInfo(ConfigInfoXML _config)
    {
      throw new NotImplementedException();
    }
  }
}
