/*
 * Numeric codes shared across the program: remote call results, message processing results, link
 * status, serial counter kinds, main/backup sync kinds and results, and the lead character of a
 * group's serial numbers.
 */
using System;

namespace MISAREN.DCOM.Entity
{
  /// <summary>远程服务的返回结果</summary>
  public enum RSERV_ERR_TYPE
  {
    RSERV_ERR_OK = 0,
    RSERV_ERR_NOLINK = 1,
    RSERV_ERR_NOTFOUND = 2,
    RSERV_ERR_FAIL = 3,
  }

  /// <summary>消息处理结果; cast to RSERV_ERR_TYPE where a remote call fails inside.</summary>
  public enum MSGPROC_ERR_TYPE
  {
    MSGPROC_OK = 0,
    /// <summary>
    /// 100 lies clear of the four RSERV_ERR_TYPE values, so a cast result still reads as none of
    /// them.
    /// </summary>
    MSGPROC_INTERNAL_ERROR = 100,
  }

  public enum COMMSTATUS
  {
    COMMSTATUS_BROKENLINK = 0,
    COMMSTATUS_LINKOK = 1,
  }

  /// <summary>流水号的种类: one counter of the settings each</summary>
  public enum DCOM_DB_TYPE
  {
    DCOM_DB_ZJSX = 0,
    DCOM_DB_XMLSX = 1,
    DCOM_DB_XMLSTREAM = 2,
  }

  /// <summary>主备机同步的数据种类; the backup reads the same values under its own names.</summary>
  public enum SYNC_DCOMMainPC_TYPE
  {
    TYPE_DCOM_AUTH_INDEX = 0,
    TYPE_DCOM_CFGINFO = 1,
    TYPE_DCOM_RTGSCFG = 2,
    TYPE_DCOM_VOUCHER = 3,
    TYPE_DCOM_BIZINFO = 4,
    TYPE_DCOM_CONFIG = 5,
    /// <summary>
    /// Aliases share their values, so they compare equal, and ToString on such a value may give
    /// either name.
    /// </summary>
    UserCfg = TYPE_DCOM_AUTH_INDEX,
    AccountCfg = TYPE_DCOM_CFGINFO,
    RTGSCfg = TYPE_DCOM_RTGSCFG,
    ZJSXVoucherCache = TYPE_DCOM_VOUCHER,
    BizVoucherCache = TYPE_DCOM_BIZINFO,
    DCOMCfgData = TYPE_DCOM_CONFIG,
  }

  public enum SYNC_DCOMMainPC_RETURNTYPE
  {
    SYNC_DCOMMAINPC_RETURN_OK = 0,
    SYNC_DCOMMAINPC_RETURN_NOLOGIN = 1,
    SYNC_DCOMMAINPC_RETURN_ERROR = 2,
    RetOK = SYNC_DCOMMAINPC_RETURN_OK,
    RetNoLogin = SYNC_DCOMMAINPC_RETURN_NOLOGIN,
    RetError = SYNC_DCOMMAINPC_RETURN_ERROR,
  }

  /// <summary>实时指令分组流水号首位标识</summary>
  public enum LS_VALUE_TYPE
  {
    /// <summary>
    /// Digits come first, then letters, so each value equals its character's place: LS_A is 10 and
    /// LS_Z is 35.
    /// </summary>
    LS_0, LS_1, LS_2, LS_3, LS_4, LS_5, LS_6, LS_7, LS_8, LS_9,
    LS_A, LS_B, LS_C, LS_D, LS_E, LS_F, LS_G, LS_H, LS_I, LS_J, LS_K, LS_L, LS_M,
    LS_N, LS_O, LS_P, LS_Q, LS_R, LS_S, LS_T, LS_U, LS_V, LS_W, LS_X, LS_Y, LS_Z,
  }
}
