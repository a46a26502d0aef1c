using System;
using System.Collections.Generic;
using MISAREN.DCOM.Entity.XMLStreamUI;

namespace MISAREN.DCOM.Entity
{
  /// <summary>Remoting服务端口: the main station's D-COM.Config listens on it, the backup connects to it.</summary>
  public static class RemotingConfig
  {
    public const int RemotingPort = 18086;
  }

  /// <summary>实时指令分组</summary>
  [Serializable]
  public class EtyInstGroupInfo
  {
    public string GroupName;
    public string GroupPath;
    public LS_VALUE_TYPE LSPrefix;
    public bool IsCheckInst;
    public string Description;
    public string DBF;
  }

  /// <summary>文件类型表: the types whose files go to the announcement folder, and the manual-download ("MD") types</summary>
  [Serializable]
  public class TypeInfo
  {
    public List<string> AnnounceTypes = new List<string>();
    public List<string> MDTypes = new List<string>();
  }

  /// <summary>资金账户配置 as the main station hands it to the backup</summary>
  [Serializable]
  public class EtySyncDCOMMainPC_AccountData
  {
    public byte[] Content;
  }

  /// <summary>中心服务器上的一个文件及其下载状态</summary>
  [Serializable]
  public class ISCPFileInfo
  {
    public int FileId;
    public string FileName;
    public long FileSize;
    public DateTime FileTime;
    public string FileType;
    public long TransSize;
    public bool IsFinished;
  }

  [Serializable]
  public class EtySyncDCOMMainPC_QueryInfo
  {
    public SYNC_DCOMMainPC_TYPE QueryType;
    public DateTime LastTime;
    public string BizName = "";
  }

  /// <summary>D-COM配置组的数据, values as text</summary>
  [Serializable]
  public class EtySyncDCOMMainPC_DCOMCfgData
  {
    public string ZJSXLSNum;
    public string XMLSXLSNum;
    public string XMLStreamLSNum;
    public List<string> ServerIpAddressList;
    public string CurrentIPAddress;
    public List<EtyXMLSTRMUIUser> XMLSTRMUIUserList;
    public string SendRate;
    public string RecvRate;
    public string UseEkey;
    public string IsLogXMLData;
    public string StoreFileDateCount;
    public string AutoBackup;
    public string AutoDnldMDTypeFile;
  }
}

namespace MISAREN.DCOM.Entity.XMLStreamUI
{
  /// <summary>XML流接口用户</summary>
  [Serializable]
  public class EtyXMLSTRMUIUser
  {
    public string UserName;
    public string Password;
    public string Description;
  }
}
