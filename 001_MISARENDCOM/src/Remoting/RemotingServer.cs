using System;
using System.Collections.Generic;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM.Remoting
{
  /// <summary>D-COM网关的Remoting服务 (主备站同步)</summary>
  public partial interface IRemotingService
  {
    RSERV_ERR_TYPE TestService(out DateTime _now);
    string GetISCPLoginMainExeVer();
    SYNC_DCOMMainPC_RETURNTYPE SyncDCOMMainPC_Query(out List<EtySyncDCOMMainPC_QueryInfo> _queryList);
    SYNC_DCOMMainPC_RETURNTYPE SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE _syncType, string _bizName, out object _data);
  }

  public partial class RemotingServer : MarshalByRefObject, IRemotingService
  {
    public static CTLInterface CtlInterface;
    public static IWorkerEvt WorkerEvt;

    public static void StartupRemotingServer() { throw new NotImplementedException(); }

    public RSERV_ERR_TYPE TestService(out DateTime _now) { throw new NotImplementedException(); }
    public string GetISCPLoginMainExeVer() { throw new NotImplementedException(); }
    public SYNC_DCOMMainPC_RETURNTYPE SyncDCOMMainPC_Query(out List<EtySyncDCOMMainPC_QueryInfo> _queryList) { throw new NotImplementedException(); }
    public SYNC_DCOMMainPC_RETURNTYPE SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE _syncType, string _bizName, out object _data) { throw new NotImplementedException(); }
  }
}
