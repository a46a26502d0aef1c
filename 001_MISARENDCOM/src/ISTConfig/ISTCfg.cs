using System;
using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM.ISTConfig
{
  public enum ISTStepCfgType
  {
    Other = 0,
  }

  /// <summary>资金账户配置的远程接口</summary>
  public interface IISTCfg
  {
    void GetStep(ISTStepCfgType _type, out bool _v1, out bool _v2, out bool _v3, out bool _v4, out bool _v5, out bool _v6);
  }

  /// <summary>资金账户配置</summary>
  public class ISTCfg : MarshalByRefObject, IISTCfg
  {
    public static void StartupRemotingServer() { throw new NotImplementedException(); }
    public static EtySyncDCOMMainPC_AccountData GetCfgDataSet() { throw new NotImplementedException(); }
    public void Save(EtySyncDCOMMainPC_AccountData _data) { throw new NotImplementedException(); }
    public void GetStep(ISTStepCfgType _type, out bool _v1, out bool _v2, out bool _v3, out bool _v4, out bool _v5, out bool _v6) { throw new NotImplementedException(); }
  }
}
