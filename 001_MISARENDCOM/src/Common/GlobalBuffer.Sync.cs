using System;
using System.Collections.Generic;

namespace MISAREN.DCOM.Common
{
  /// <summary>主备站同步: the update times of the IST stores and the D-COM configuration groups</summary>
  public partial class GlobalBuffer
  {
    public DateTime UserCfgUpdateTime { get { throw new NotImplementedException(); } }
    public DateTime AccountCfgUpdateTime { get { throw new NotImplementedException(); } }
    public DateTime RtgsCfgUpdateTime { get { throw new NotImplementedException(); } }
    public DateTime VoucherUpdateTime { get { throw new NotImplementedException(); } }
    public Dictionary<string, DateTime> XmlUpdateTime { get { throw new NotImplementedException(); } }
    public Dictionary<string, DateTime> DcomCfgUpdateTime { get { throw new NotImplementedException(); } }
  }
}
