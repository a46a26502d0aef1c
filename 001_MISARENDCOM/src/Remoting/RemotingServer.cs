/*
 * Serves the gateway to remoting clients as a singleton well-known object under
 * "IRemotingService". This part holds a service test, a version query and the two calls a backup
 * station uses to copy data from the main station. Each call first runs checkMainPC, so on a
 * backup machine the exception reaches the remote caller instead of a result. CtlInterface and
 * WorkerEvt are static and shared by every call to the singleton.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using MISAREN.DCOM.Common;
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

  /// <summary>Served as "IRemotingService" on the channel of D-COM.Config; a backup station refuses every call.</summary>
  public partial class RemotingServer : MarshalByRefObject, IRemotingService
  {
    public static CTLInterface CtlInterface;
    public static IWorkerEvt WorkerEvt;

    public static void StartupRemotingServer()
    {
      RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemotingServer), "IRemotingService", WellKnownObjectMode.Singleton);
    }

    private static void checkMainPC()
    {
      // When IsDCOMMainPC is false the call throws before doing anything, and its message is
      // carried back to the remote caller.
      if (!GlobalBuffer.GetInstance().IsDCOMMainPC)
        throw new Exception("不可以登录到D-COM网关备用机器");
    }

    public RSERV_ERR_TYPE TestService(out DateTime _now)
    {
      checkMainPC();
      // The gateway's local time is returned so that the caller can compare it with its own clock.
      _now = DateTime.Now;
      return RSERV_ERR_TYPE.RSERV_ERR_OK;
    }

    /// <summary>The program's build date (its file's write time) as yyyyMMdd.</summary>
    public string GetISCPLoginMainExeVer()
    {
      checkMainPC();
      // Returns eight digits, year then month then day, of the assembly file's last write time, so
      // copying or rebuilding the file changes the answer.
      return File.GetLastWriteTime(typeof(RemotingServer).Assembly.Location).ToString("yyyyMMdd");
    }

    public SYNC_DCOMMainPC_RETURNTYPE SyncDCOMMainPC_Query(out List<EtySyncDCOMMainPC_QueryInfo> _queryList)
    {
      checkMainPC();
      // Both sync calls pass their out data straight from the controller.
      return CtlInterface.SyncDCOMMainPC_Query(out _queryList);
    }

    public SYNC_DCOMMainPC_RETURNTYPE SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE _syncType, string _bizName, out object _data)
    {
      checkMainPC();
      return CtlInterface.SyncDCOMMainPC_GetData(_syncType, _bizName, out _data);
    }
  }
}
