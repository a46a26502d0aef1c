/*
 * Keeps the gateway settings in one shared instance whose properties start at built-in defaults.
 * LoadEx replaces them from the XML file beside the program and Save writes them back, both
 * through XmlSerializer. LoadEx reads into a separate object and copies each writable property
 * onto the shared one, so references to the instance stay valid. The list getters and setters
 * copy, except the file type table, which is handed out live.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Xml;
using System.Xml.Serialization;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.XMLStreamUI;

namespace MISAREN.DCOM.Configuration
{
  /// <summary>
  /// D-COM网关配置: every setting is a public read/write property, kept in DCOMConfig.xml beside the program.
  /// </summary>
  public partial class ConfigInfoXML
  {
    public const string IscpLogWildName = "ISCPClientLog_*.xml";

    // baseDir first: static fields are set in order, and the instance's defaults use it.
    private static readonly string baseDir = AppDomain.CurrentDomain.BaseDirectory;
    private static ConfigInfoXML instance = new ConfigInfoXML();

    public static ConfigInfoXML GetInstance()
    {
      return instance;
    }

    // While the file is read the lists start empty: XmlSerializer adds the file's items to a list it finds.
    // A list whose element the file lacks takes its default in LoadEx.
    [ThreadStatic] private static bool loading;

    /// <summary>配置文件</summary>
    [XmlIgnore]
    public static string ConfigFilePath = Path.Combine(baseDir, "DCOMConfig.xml");

    public string UserName { get; set; } = "dcom";
    public string DisplayUserName { get; set; } = "dcom";
    public string DspLanguage { get; set; } = "zh-CN";
    public string LogFileDir { get; set; } = Path.Combine(baseDir, "Log");
    public string BizFileBaseDir { get; set; } = Path.Combine(baseDir, "Data");
    public string AnnounceFileBaseDir { get; set; } = Path.Combine(baseDir, "Announce");
    public string AutoUploadFileDir { get; set; } = Path.Combine(baseDir, "Upload");
    public string ISTUploadFileBaseDir { get; set; } = Path.Combine(baseDir, "ISTUpload");
    public string DataBackupDir { get; set; } = Path.Combine(baseDir, "BLSDataBackupenc");
    public string DateTimeFormatShortDate { get; set; } = "yyyyMMdd";
    public int StoreFileDateCount { get; set; } = 30;
    public bool AutoDnldMDTypeFile { get; set; }
    public bool AutoBackup { get; set; }
    public bool UseEKey { get; set; }
    public bool IsLogXMLData { get; set; }
    public int SendRate { get; set; }
    public int RecvRate { get; set; }
    public int ServerPort { get; set; } = 18090;
    public string CurrentIPAddress { get; set; } = "127.0.0.1";
    /// <summary>
    /// A file listing two servers would otherwise load as three entries: the loopback default plus
    /// both.
    /// </summary>
    public List<string> ServerIPAddress { get; set; } = loading ? new List<string>() : new List<string> { "127.0.0.1" };
    public bool IsDCOMMainPC { get; set; } = true;
    public bool IsBackupDCOMMainPCSXDBF { get; set; } = true;
    public string DCOMMainPCAddress { get; set; } = "...";
    public int XMLStreamPort { get; set; } = 18087;
    public int ZJSXLSNum { get; set; }
    public int XMLSXLSNum { get; set; }
    public int XMLStreamLSNum { get; set; }
    public List<EtyInstGroupInfo> InstGroups { get; set; } = loading ? new List<EtyInstGroupInfo>() : new List<EtyInstGroupInfo> {
      new EtyInstGroupInfo { GroupName = "00", GroupPath = Path.Combine(baseDir, "BLSMountenc"), DBF = "00.dbf", Description = "系统分组" } };
    public List<EtyXMLSTRMUIUser> XMLStreamUsers { get; set; } = new List<EtyXMLSTRMUIUser>();
    public TypeInfo FileTypes { get; set; } = new TypeInfo();

    /// <summary>当天的日志文件</summary>
    public string LogFilePath
    {
      // Swaps the wildcard for today's yyyyMMdd on each read, so the name follows the clock past
      // midnight.
      get { return Path.Combine(LogFileDir, IscpLogWildName.Replace("*", DateTime.Now.ToString("yyyyMMdd"))); }
    }

    /// <summary>
    /// Loads the settings file; on a missing or bad file returns false with the reason and keeps the
    /// values in force.
    /// </summary>
    public bool LoadEx(ref string _reason)
    {
      try
      {
        ConfigInfoXML loaded;
        XmlDocument doc = new XmlDocument();
        // A missing or malformed file throws here, before any property of this instance is
        // touched.
        doc.Load(ConfigFilePath);
        loading = true;
        try { loaded = (ConfigInfoXML)new XmlSerializer(typeof(ConfigInfoXML)).Deserialize(new XmlNodeReader(doc)); }
        finally { loading = false; }
        ConfigInfoXML defaults = new ConfigInfoXML();
        foreach (System.Reflection.PropertyInfo p in typeof(ConfigInfoXML).GetProperties())
        {
          if (p.CanWrite && p.GetIndexParameters().Length == 0)
            p.SetValue(this, p.GetValue(null == doc.DocumentElement[p.Name] ? defaults : loaded, null), null);
        }
        return true;
      }
      catch (Exception e)
      {
        // XmlSerializer wraps parse errors with the detail in the inner exception, so both
        // messages are joined.
        _reason = e.InnerException != null ? e.Message + e.InnerException.Message : e.Message;
        return false;
      }
    }

    public void Save()
    {
      lock (this)
      {
        // FileMode.Create truncates any existing file, and the lock keeps two saves on this
        // instance from writing at once.
        using (FileStream fs = new FileStream(ConfigFilePath, FileMode.Create, FileAccess.Write))
        {
          new XmlSerializer(typeof(ConfigInfoXML)).Serialize(fs, this);
        }
      }
    }

    /// <summary>实时指令分组, keyed by group folder</summary>
    public Dictionary<string, EtyInstGroupInfo> Get_InstGroupInfoConfigValue()
    {
      Dictionary<string, EtyInstGroupInfo> ret = new Dictionary<string, EtyInstGroupInfo>();
      foreach (EtyInstGroupInfo group in InstGroups)
        ret[group.GroupPath] = group;
      return ret;
    }

    public void Set_InstGroupInfoConfigValue(Dictionary<string, EtyInstGroupInfo> _groups)
    {
      InstGroups = new List<EtyInstGroupInfo>(_groups.Values);
    }

    public List<string> Get_ServerIPAddressConfigValue()
    {
      // Copies out and in, so editing a returned or passed list changes nothing until a setter is
      // called again.
      return new List<string>(ServerIPAddress);
    }

    public void Set_ServerIPAddressConfigValue(List<string> _addresses)
    {
      ServerIPAddress = new List<string>(_addresses);
    }

    public List<EtyXMLSTRMUIUser> Get_XMLSTRMUIUserInfo()
    {
      return new List<EtyXMLSTRMUIUser>(XMLStreamUsers);
    }

    public void Set_XMLSTRMUserInfo(List<EtyXMLSTRMUIUser> _users)
    {
      XMLStreamUsers = new List<EtyXMLSTRMUIUser>(_users);
    }

    public TypeInfo Get_TypeInfoConfigValue()
    {
      // Hands out the live table, so edits such as removing duplicate types take effect in these
      // settings directly.
      return FileTypes;
    }
  }
}
