using System;
using System.Collections.Generic;
using System.Data;

namespace MISAREN.DCOM.ISTVoucher
{
  [Serializable]
  public class VoucherDataSet : DataSet
  {
  }

  [Serializable]
  public class RTGSConfigDS : DataSet
  {
  }

  [Serializable]
  public class VoucherInfo
  {
  }

  /// <summary>资金上行指令的远程接口</summary>
  public interface IVoucher
  {
    void GetVoucherList(int _state, DateTime _from, DateTime _to, out List<VoucherInfo> _vouchers);
  }

  /// <summary>资金上行指令缓存与RTGS配置</summary>
  public class ISTManageVoucher : MarshalByRefObject, IVoucher
  {
    public static void StartupRemotingServer() { throw new NotImplementedException(); }
    public static RTGSConfigDS GetRtgsCfgDS() { throw new NotImplementedException(); }
    public static VoucherDataSet GetVoucherDataSet() { throw new NotImplementedException(); }
    public static void Save(VoucherDataSet _data) { throw new NotImplementedException(); }
    public static void SaveRTGSCfgFile(RTGSConfigDS _data) { throw new NotImplementedException(); }
    public void GetVoucherList(int _state, DateTime _from, DateTime _to, out List<VoucherInfo> _vouchers) { throw new NotImplementedException(); }
  }
}
