using System;
using System.Collections.Generic;

namespace MISAREN.DCOM.ISTBIZ
{
  [Serializable]
  public class BizInfo
  {
  }

  [Serializable]
  public class EtyBizRecord
  {
  }

  /// <summary>业务(XML指令)的远程接口</summary>
  public interface IBIZ
  {
    void GetBizRecordList(string _bizName, out List<EtyBizRecord> _records);
  }

  /// <summary>业务(XML指令)上行指令缓存</summary>
  public partial class ISTManageBIZ : MarshalByRefObject, IBIZ
  {
    public static void StartupRemotingServer() { throw new NotImplementedException(); }
    public static BizInfo GetBizInfo(string _bizName) { throw new NotImplementedException(); }
    public static void Save(BizInfo _data) { throw new NotImplementedException(); }
    public void GetBizRecordList(string _bizName, out List<EtyBizRecord> _records) { throw new NotImplementedException(); }
  }
}
