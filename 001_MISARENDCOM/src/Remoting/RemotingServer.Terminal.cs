/*
 * Adds the terminal requests to the remoting service: serial numbers, user login, business file
 * lists, transfer status, downloads and log upload. Every call except UserLogin passes straight
 * through to the static CtlInterface, which must be set before a terminal calls in. UserLogin
 * checks the name and password with ISTUserCfg and records the user in GlobalBuffer. No method
 * here calls checkMainPC, unlike the calls in RemotingServer.cs.
 */
using System;
using System.Collections.Generic;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.ISTUserManagement;

namespace MISAREN.DCOM.Remoting
{
  /// <summary>终端的请求</summary>
  public partial interface IRemotingService
  {
    string GetLSNum(DCOM_DB_TYPE _dbType);
    /// <summary>
    /// Reserves _num serial numbers in one remote call instead of one call per number.
    /// </summary>
    List<string> GetLSNumSeg(DCOM_DB_TYPE _dbType, int _num);
    RSERV_ERR_TYPE UserLogin(string _userName, string _password);
    bool UserIsLogin(string _userName);
    RSERV_ERR_TYPE GetBizFileList(DateTime _date, out Dictionary<string, ISCPFileInfo> _fileInfo);
    RSERV_ERR_TYPE SnapshotFileStatusInfo(out Dictionary<int, ISCPFileInfo> _fileStatusInfos);
    int GetFileTransPercent(int _fileID);
    RSERV_ERR_TYPE DownloadOutdatedFile(DateTime _date, string _fileFullName, int _fileID);
    RSERV_ERR_TYPE DownloadManualDnldTypeFile(int _fileID);
    RSERV_ERR_TYPE DownloadConfigFile();
    void UploadLogToISCP(string _log);
  }

  public partial class RemotingServer
  {
    public string GetLSNum(DCOM_DB_TYPE _dbType)
    {
      return CtlInterface.GetLSNum(_dbType);
    }

    public List<string> GetLSNumSeg(DCOM_DB_TYPE _dbType, int _num)
    {
      return CtlInterface.GetLSNumSeg(_dbType, _num);
    }

    /// <summary>终端用户登录: checked against the user configuration, then recorded.</summary>
    public RSERV_ERR_TYPE UserLogin(string _userName, string _password)
    {
      // A failed check returns RSERV_ERR_FAIL and records nothing in GlobalBuffer.
      if (!ISTUserCfg.CheckUserLogin(_userName, _password))
        return RSERV_ERR_TYPE.RSERV_ERR_FAIL;
      // The login is recorded only after the check passes.
      GlobalBuffer.GetInstance().AddISTUserLogin(_userName);
      return RSERV_ERR_TYPE.RSERV_ERR_OK;
    }

    public bool UserIsLogin(string _userName)
    {
      return CtlInterface.UserIsLogin(_userName);
    }

    public RSERV_ERR_TYPE GetBizFileList(DateTime _date, out Dictionary<string, ISCPFileInfo> _fileInfo)
    {
      // The controller fills the out dictionary, and remoting carries it back to the terminal.
      return CtlInterface.GetBizFileList(_date, out _fileInfo);
    }

    public RSERV_ERR_TYPE SnapshotFileStatusInfo(out Dictionary<int, ISCPFileInfo> _fileStatusInfos)
    {
      return CtlInterface.SnapshotFileStatusInfo(out _fileStatusInfos);
    }

    public int GetFileTransPercent(int _fileID)
    {
      return CtlInterface.GetFileTransPercent(_fileID);
    }

    public RSERV_ERR_TYPE DownloadOutdatedFile(DateTime _date, string _fileFullName, int _fileID)
    {
      return CtlInterface.DownloadOutdatedFile(_date, _fileFullName, _fileID);
    }

    public RSERV_ERR_TYPE DownloadManualDnldTypeFile(int _fileID)
    {
      return CtlInterface.DownloadManualDnldTypeFile(_fileID);
    }

    public RSERV_ERR_TYPE DownloadConfigFile()
    {
      return CtlInterface.DownloadConfigFile();
    }

    public void UploadLogToISCP(string _log)
    {
      // The text goes in as an argument to the format "{0}", so braces inside a terminal's log are
      // not parsed as format items.
      CtlInterface.UploadLogToISCP("{0}", _log);
    }
  }
}
