/*
 * Holds process-wide state in one shared instance created with the class: the times of the last
 * periodic jobs, the link status and two login flags. Values are read through properties and
 * changed only through the matching Change methods, which store the value with no check or lock.
 * Whether this station is the main one is read from the settings on each access.
 */
using System;
using System.Collections.Generic;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM.Common
{
  /// <summary>进程内的全局状态</summary>
  public partial class GlobalBuffer
  {
    private static GlobalBuffer instance = new GlobalBuffer();

    public static GlobalBuffer GetInstance()
    {
      return instance;
    }

    /// <summary>
    /// Only LastTimeGC starts at the creation time; the other times start at DateTime.MinValue
    /// until first changed.
    /// </summary>
    public DateTime LastTimeGC { get; private set; } = DateTime.Now;
    public DateTime LastTimeInst { get; private set; }
    public DateTime LastTimeFileTask { get; private set; }
    public DateTime LastTimeFileData { get; private set; }
    public DateTime LastTimeReconnect { get; private set; }
    public DateTime LastTimeMarketInfo { get; private set; }
    /// <summary>
    /// The link counts as broken until ChangeCommStatus reports otherwise.
    /// </summary>
    public COMMSTATUS CommStatus { get; private set; } = COMMSTATUS.COMMSTATUS_BROKENLINK;
    public bool SysDefXMLUserLoginStatus { get; private set; }
    /// <summary>用户已要求登录中心服务器 (cleared on quit and log off)</summary>
    public bool HasRequireLogin { get; set; }

    /// <summary>本站是否为D-COM主站, as the settings say</summary>
    public bool IsDCOMMainPC
    {
      get { return ConfigInfoXML.GetInstance().IsDCOMMainPC; }
    }

    public void ChangeLastTimeGC(DateTime _t) { LastTimeGC = _t; }
    public void ChangeLastTimeInst(DateTime _t) { LastTimeInst = _t; }
    public void ChangeLastTimeFileTask(DateTime _t) { LastTimeFileTask = _t; }
    public void ChangeLastTimeFileData(DateTime _t) { LastTimeFileData = _t; }
    public void ChangeLastTimeReconnect(DateTime _t) { LastTimeReconnect = _t; }
    public void ChangeLastTimeMarketInfo(DateTime _t) { LastTimeMarketInfo = _t; }
    public void ChangeCommStatus(COMMSTATUS _status) { CommStatus = _status; }
    public void ChangeSysDefXMLUserLoginStatus(bool _status) { SysDefXMLUserLoginStatus = _status; }
  }
}
