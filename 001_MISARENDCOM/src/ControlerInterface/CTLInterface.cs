/*
 * Routes each controller request through an event of matching signature: the public method invokes
 * the event synchronously on the caller's thread and passes back its return value and out
 * parameters unchanged. A handler has to be subscribed to an event before its method is called,
 * since invoking an event with no handler throws NullReferenceException. With several handlers
 * every one runs, but only the last one's result is returned. Settings getters and setters, file
 * download requests, serial number requests, main/backup sync and notifications all go through
 * this one object, which holds no state beyond the subscriptions.
 */
using System;
using System.Collections.Generic;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.XMLStreamUI;
using MISAREN.Log;

namespace MISAREN.DCOM.ControlerInterface
{
  /// <summary>
  /// 控制器接口: each request raises its event, which ctlDCOM handles, and returns the handler's result.
  /// </summary>
  public class CTLInterface
  {
    public delegate int InitialDCOMSystemDgt();
    public event InitialDCOMSystemDgt InitialDCOMSystemEvent;
    public int InitialDCOMSystem()
    {
      // The int is whatever the handler returns; no code is fixed here.
      return InitialDCOMSystemEvent();
    }

    public delegate void ExeGCDgt();
    public event ExeGCDgt ExeGCEvent;
    public void ExeGC()
    {
      // Nothing comes back, so the caller learns nothing of the outcome unless the handler throws.
      ExeGCEvent();
    }

    public delegate void OnLinkOKDgt();
    public event OnLinkOKDgt OnLinkOKEvent;
    public void OnLinkOK()
    {
      // Notification with no arguments; all of its effects belong to the handler.
      OnLinkOKEvent();
    }

    public delegate int LogOffFromISCPDgt(bool _synch);
    public event LogOffFromISCPDgt LogOffFromISCPEvent;
    public int LogOffFromISCP(bool _synch)
    {
      // _synch is passed through unchanged; its effect is wholly the handler's.
      return LogOffFromISCPEvent(_synch);
    }

    public delegate int LoginToISCPDgt(string _userName, string _passWord, string _thumbprint);
    public event LoginToISCPDgt LoginToISCPEvent;
    public int LoginToISCP(string _userName, string _passWord, string _thumbprint)
    {
      // Name, password and thumbprint reach the handler as given; nothing is checked, kept or
      // logged here.
      return LoginToISCPEvent(_userName, _passWord, _thumbprint);
    }

    public delegate void ServiceTimeUpdateDgt();
    public event ServiceTimeUpdateDgt ServiceTimeUpdateEvent;
    public void ServiceTimeUpdate()
    {
      ServiceTimeUpdateEvent();
    }

    public delegate void UploadLogToISCPDgt(String strformat, params object[] list);
    public event UploadLogToISCPDgt UploadLogToISCPEvent;
    public void UploadLogToISCP(String strformat, params object[] list)
    {
      // The arguments go on as the same object array rather than being expanded again, so the
      // handler sees exactly the caller's array, including a null one.
      UploadLogToISCPEvent(strformat, list);
    }

    public delegate RSERV_ERR_TYPE DownloadOutdatedFileDgt(DateTime dt, String FileFullName, int FileID);
    public event DownloadOutdatedFileDgt DownloadOutdatedFileEvent;
    public RSERV_ERR_TYPE DownloadOutdatedFile(DateTime dt, String FileFullName, int FileID)
    {
      // The date, name and id go through unchanged; success or failure is the handler's
      // RSERV_ERR_TYPE.
      return DownloadOutdatedFileEvent(dt, FileFullName, FileID);
    }

    public delegate int GetFileTransPercentDgt(int _fileID);
    public event GetFileTransPercentDgt GetFileTransPercentEvent;
    public int GetFileTransPercent(int _fileID)
    {
      // No range check is made on the percentage the handler gives back.
      return GetFileTransPercentEvent(_fileID);
    }

    public delegate RSERV_ERR_TYPE SnapshotFileStatusInfoDgt(out Dictionary<int, ISCPFileInfo> _fileStatusInfos);
    public event SnapshotFileStatusInfoDgt SnapshotFileStatusInfoEvent;
    public RSERV_ERR_TYPE SnapshotFileStatusInfo(out Dictionary<int, ISCPFileInfo> _fileStatusInfos)
    {
      // The dictionary is whatever the handler assigns to the out parameter; no copy is made here.
      return SnapshotFileStatusInfoEvent(out _fileStatusInfos);
    }

    public delegate RSERV_ERR_TYPE DownloadManualDnldTypeFileDgt(int _fileID);
    public event DownloadManualDnldTypeFileDgt DownloadManualDnldTypeFileEvent;
    public RSERV_ERR_TYPE DownloadManualDnldTypeFile(int _fileID)
    {
      // Reports the handler's RSERV_ERR_TYPE for the one file id, as the other download requests
      // do.
      return DownloadManualDnldTypeFileEvent(_fileID);
    }

    public delegate RSERV_ERR_TYPE DownloadConfigFileDgt();
    public event DownloadConfigFileDgt DownloadConfigFileEvent;
    public RSERV_ERR_TYPE DownloadConfigFile()
    {
      return DownloadConfigFileEvent();
    }

    public delegate RSERV_ERR_TYPE GetBizFileListDgt(DateTime _date, out Dictionary<string, ISCPFileInfo> _fileInfo);
    public event GetBizFileListDgt GetBizFileListEvent;
    public RSERV_ERR_TYPE GetBizFileList(DateTime _date, out Dictionary<string, ISCPFileInfo> _fileInfo)
    {
      // The out dictionary here is keyed by string, unlike the int-keyed snapshot above; both come
      // straight from the handler.
      return GetBizFileListEvent(_date, out _fileInfo);
    }

    public delegate string GetLSNumDgt(DCOM_DB_TYPE _dbType);
    public event GetLSNumDgt GetLSNumEvent;
    public string GetLSNum(DCOM_DB_TYPE _dbType)
    {
      // The database type selects one of the three serial counters; the text form of the number is
      // the handler's.
      return GetLSNumEvent(_dbType);
    }

    public delegate List<string> GetLSNumSegDgt(DCOM_DB_TYPE _dbType, int num);
    public event GetLSNumSegDgt GetLSNumSegEvent;
    public List<string> GetLSNumSeg(DCOM_DB_TYPE _dbType, int num)
    {
      // Both the type and the count go to the handler unchanged.
      return GetLSNumSegEvent(_dbType, num);
    }

    public delegate int GetStoreFileDateCountDgt();
    public event GetStoreFileDateCountDgt GetStoreFileDateCountEvent;
    public int GetStoreFileDateCount()
    {
      // Each Get/Set pair below passes a settings value to or from the handler; none keeps a copy
      // here.
      return GetStoreFileDateCountEvent();
    }

    public delegate Dictionary<string, EtyInstGroupInfo> GetInstFileDiresDgt();
    public event GetInstFileDiresDgt GetInstFileDiresEvent;
    public Dictionary<string, EtyInstGroupInfo> GetInstFileDires()
    {
      return GetInstFileDiresEvent();
    }

    public delegate string GetBizFileBaseDirDgt();
    public event GetBizFileBaseDirDgt GetBizFileBaseDirEvent;
    public string GetBizFileBaseDir()
    {
      return GetBizFileBaseDirEvent();
    }

    public delegate string GetAnnounceFileBaseDirDgt();
    public event GetAnnounceFileBaseDirDgt GetAnnounceFileBaseDirEvent;
    public string GetAnnounceFileBaseDir()
    {
      return GetAnnounceFileBaseDirEvent();
    }

    public delegate bool GetAutoDnlMDTypeFileDgt();
    public event GetAutoDnlMDTypeFileDgt GetAutoDnldMDTypeFileEvent;
    public bool GetAutoDnldMDTypeFile()
    {
      return GetAutoDnldMDTypeFileEvent();
    }

    public delegate int SetAutoDnldMDTypeFileDgt(bool _autoDnldMDTypeFile);
    public event SetAutoDnldMDTypeFileDgt SetAutoDnldMDTypeFileEvent;
    public int SetAutoDnldMDTypeFile(bool _autoDnldMDTypeFile)
    {
      return SetAutoDnldMDTypeFileEvent(_autoDnldMDTypeFile);
    }

    public delegate int SetInstGroupInfoDgt(Dictionary<string, EtyInstGroupInfo> _fileDires);
    public event SetInstGroupInfoDgt SetInstGroupInfoEvent;
    public int SetInstGroupInfo(Dictionary<string, EtyInstGroupInfo> _fileDires)
    {
      // The dictionary is handed over as is, so the handler sees later changes the caller makes to
      // it unless it copies.
      return SetInstGroupInfoEvent(_fileDires);
    }

    public delegate int SetStoreFileDateCountDgt(int _dateCount);
    public event SetStoreFileDateCountDgt SetStoreFileDateCountEvent;
    public int SetStoreFileDateCount(int _dateCount)
    {
      return SetStoreFileDateCountEvent(_dateCount);
    }

    public delegate int SetBizFileBaseDirDgt(string _fileDir);
    public event SetBizFileBaseDirDgt SetBizFileBaseDirEvent;
    public int SetBizFileBaseDir(string _fileDir)
    {
      return SetBizFileBaseDirEvent(_fileDir);
    }

    public delegate int SetAnnounceFileBaseDirDgt(string _fileDir);
    public event SetAnnounceFileBaseDirDgt SetAnnounceFileBaseDirEvent;
    public int SetAnnounceFileBaseDir(string _fileDir)
    {
      return SetAnnounceFileBaseDirEvent(_fileDir);
    }

    public delegate int SaveConfigDgt();
    public event SaveConfigDgt SaveConfigEvent;
    public int SaveConfig()
    {
      // The int is the handler's code; this object holds no settings to save itself.
      return SaveConfigEvent();
    }

    public delegate string GetAutoUploadFileDirDgt();
    public event GetAutoUploadFileDirDgt GetAutoUploadFileDirEvent;
    public string GetAutoUploadFileDir()
    {
      return GetAutoUploadFileDirEvent();
    }

    public delegate int SetAutoUploadFileDirDgt(string _fileDir);
    public event SetAutoUploadFileDirDgt SetAutoUploadFileDirEvent;
    public int SetAutoUploadFileDir(string _fileDir)
    {
      return SetAutoUploadFileDirEvent(_fileDir);
    }

    public delegate string GetISTUploadFileDirDgt();
    public event GetISTUploadFileDirDgt GetISTUploadFileDirEvent;
    public string GetISTUploadFileDir()
    {
      return GetISTUploadFileDirEvent();
    }

    public delegate int SetISTUploadFileDirDgt(string _fileDir);
    public event SetISTUploadFileDirDgt SetISTUploadFileDirEvent;
    public int SetISTUploadFileDir(string _fileDir)
    {
      return SetISTUploadFileDirEvent(_fileDir);
    }

    public delegate bool GetAutoBackupDgt();
    public event GetAutoBackupDgt GetAutoBackupEvent;
    public bool GetAutoBackup()
    {
      return GetAutoBackupEvent();
    }

    public delegate bool SetAutoBackupDgt(bool _autoBackup);
    public event SetAutoBackupDgt SetAutoBackupEvent;
    public bool SetAutoBackup(bool _autoBackup)
    {
      // Returns bool, unlike the int-returning setters above, so its meaning is whatever the
      // handler returns.
      return SetAutoBackupEvent(_autoBackup);
    }

    public delegate bool GetUseEKeyDgt();
    public event GetUseEKeyDgt GetUseEKeyEvent;
    public bool GetUseEKey()
    {
      return GetUseEKeyEvent();
    }

    public delegate bool SetUseEKeyDgt(bool _useEKey);
    public event SetUseEKeyDgt SetUseEKeyEvent;
    public bool SetUseEKey(bool _useEKey)
    {
      return SetUseEKeyEvent(_useEKey);
    }

    public delegate List<string> GetServerAddressDgt();
    public event GetServerAddressDgt GetServerAddressEvent;
    public List<string> GetServerAddress()
    {
      return GetServerAddressEvent();
    }

    public delegate int GetRecvRateDgt();
    public event GetRecvRateDgt GetRecvRateEvent;
    public int GetRecvRate()
    {
      return GetRecvRateEvent();
    }

    public delegate int GetSendRateDgt();
    public event GetSendRateDgt GetSendRateEvent;
    public int GetSendRate()
    {
      return GetSendRateEvent();
    }

    public delegate void SetRecvRateDgt(int recvRate);
    public event SetRecvRateDgt SetRecvRateEvent;
    public void SetRecvRate(int recvRate)
    {
      // The rate and log-flag setters return nothing, so a failure can reach the caller only as an
      // exception from the handler.
      SetRecvRateEvent(recvRate);
    }

    public delegate void SetSendRateDgt(int sendRate);
    public event SetSendRateDgt SetSendRateEvent;
    public void SetSendRate(int sendRate)
    {
      SetSendRateEvent(sendRate);
    }

    public delegate void SetIsLogXMLDataDgt(bool isLogXMLData);
    public event SetIsLogXMLDataDgt SetIsLogXMLDataEvent;
    public void SetIsLogXMLData(bool isLogXMLData)
    {
      SetIsLogXMLDataEvent(isLogXMLData);
    }

    public delegate void SetServerAddressDgt(List<string> ipAddress);
    public event SetServerAddressDgt SetServerAddressEvent;
    public void SetServerAddress(List<string> ipAddress)
    {
      // The list is handed over as is, without copying.
      SetServerAddressEvent(ipAddress);
    }

    public delegate void DownloadAuthListFileOKDgt();
    public event DownloadAuthListFileOKDgt DownloadAuthListFileOKEvent;
    public void DownloadAuthListFileOK()
    {
      // Notifications of a finished download carry no data; what follows is up to their handlers.
      DownloadAuthListFileOKEvent();
    }

    public delegate void DownloadConfigFileOKDgt();
    public event DownloadConfigFileOKDgt DownloadConfigFileOKEvent;
    public void DownloadConfigFileOK()
    {
      DownloadConfigFileOKEvent();
    }

    public delegate bool GetIsLogXMLDataDgt();
    public event GetIsLogXMLDataDgt GetIsLogXMLDataEvent;
    public bool GetIsLogXMLData()
    {
      return GetIsLogXMLDataEvent();
    }

    public delegate List<EtyXMLSTRMUIUser> GetXMLStrmUIUserDgt();
    public event GetXMLStrmUIUserDgt GetXMLStrmUIUserEvent;
    public List<EtyXMLSTRMUIUser> GetXMLStrmUIUser()
    {
      // The user list, passwords included, comes back however the handler returns it.
      return GetXMLStrmUIUserEvent();
    }

    public delegate void SetXMLStrmUIUserInfoDgt(List<EtyXMLSTRMUIUser> _xmlStrmUIUsers);
    public event SetXMLStrmUIUserInfoDgt SetXMLStrmUIUserInfoEvent;
    public void SetXMLStrmUIUserInfo(List<EtyXMLSTRMUIUser> _xmlStrmUIUsers)
    {
      SetXMLStrmUIUserInfoEvent(_xmlStrmUIUsers);
    }

    public delegate SYNC_DCOMMainPC_RETURNTYPE SyncDCOMMainPC_GetDataDgt(SYNC_DCOMMainPC_TYPE _syncType, string _bizName, out object _data);
    public event SyncDCOMMainPC_GetDataDgt SyncDCOMMainPC_GetDataEvent;
    public SYNC_DCOMMainPC_RETURNTYPE SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE _syncType, string _bizName, out object _data)
    {
      // _data is typed object, so the caller has to cast it to the type the handler puts there for
      // the given _syncType; the return value tells OK, not logged in or error.
      return SyncDCOMMainPC_GetDataEvent(_syncType, _bizName, out _data);
    }

    public delegate SYNC_DCOMMainPC_RETURNTYPE SyncDCOMMainPC_QueryDgt(out List<EtySyncDCOMMainPC_QueryInfo> _queryList);
    public event SyncDCOMMainPC_QueryDgt SyncDCOMMainPC_QueryEvent;
    public SYNC_DCOMMainPC_RETURNTYPE SyncDCOMMainPC_Query(out List<EtySyncDCOMMainPC_QueryInfo> _queryList)
    {
      // Each returned entry pairs a sync type with a last time and a business name, as
      // EtySyncDCOMMainPC_QueryInfo holds them.
      return SyncDCOMMainPC_QueryEvent(out _queryList);
    }

    public delegate bool UserIsLoginDgt(string _userName);
    public event UserIsLoginDgt UserIsLoginEvent;
    public bool UserIsLogin(string _userName)
    {
      // The answer for a user name comes entirely from the handler.
      return UserIsLoginEvent(_userName);
    }

    /// <summary>
    /// Uses the logging library's PublishMsgDgt, so no delegate is declared for it here.
    /// </summary>
    public event PublishMsgDgt DisplayMsgEvent;
    public void DisplayMsg(string _msg, LogLevel _logLevel)
    {
      DisplayMsgEvent(_msg, _logLevel);
    }
  }
}
