using System;
using System.Data;
using MISAREN.DCOM.ControlerInterface;

namespace MISAREN.DCOM.ISTUserManagement
{
  /// <summary>终端用户配置</summary>
  [Serializable]
  public class UserDataSet : DataSet
  {
  }

  public static partial class ISTUserCfg
  {
    public static CTLInterface CtlInterface;

    public static void StartupRemotingServer() { throw new NotImplementedException(); }
    public static UserDataSet GetUserDataSet() { throw new NotImplementedException(); }
    public static void Save(UserDataSet _data) { throw new NotImplementedException(); }
    public static void UpdateAuthList() { throw new NotImplementedException(); }
    public static void UpdateConfigFile() { throw new NotImplementedException(); }
    public static void UpdateISTEkeyCfg(bool _useEKey) { throw new NotImplementedException(); }
  }
}
