/*
 * Each business's cached XML is stored as one file under BizDir, and the static GetBizInfo and
 * Save read and write it whole. The files are listed for remote callers through the IBIZ
 * interface. StartupRemotingServer publishes the class as one shared remoting object under the
 * name IBIZ.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using MISAREN.DCOM.Configuration;

namespace MISAREN.DCOM.ISTBIZ
{
  /// <summary>一个业务(XML指令)的缓存文件</summary>
  [Serializable]
  public class BizInfo
  {
    public string BizName;
    public byte[] Content;
  }

  /// <summary>一个业务缓存文件的记录</summary>
  [Serializable]
  public class EtyBizRecord
  {
    public string BizName;
    public DateTime UpdateTime;
    public long Size;
  }

  /// <summary>业务(XML指令)的远程接口</summary>
  public interface IBIZ
  {
    void GetBizRecordList(string _bizName, out List<EtyBizRecord> _records);
  }

  /// <summary>业务(XML指令)上行指令缓存: one file &lt;BizFileBaseDir&gt;\IST\BIZ\&lt;business name&gt;.xml per business</summary>
  public partial class ISTManageBIZ : MarshalByRefObject, IBIZ
  {
    public static string BizDir
    {
      // Recomputed on every use from the current BizFileBaseDir.
      get { return Path.Combine(ConfigInfoXML.GetInstance().BizFileBaseDir, "IST", "BIZ"); }
    }

    public static string GetBizFile(string _bizName)
    {
      return Path.Combine(BizDir, _bizName + ".xml");
    }

    public static void StartupRemotingServer()
    {
      RemotingConfiguration.RegisterWellKnownServiceType(typeof(ISTManageBIZ), "IBIZ", WellKnownObjectMode.Singleton);
    }

    public static BizInfo GetBizInfo(string _bizName)
    {
      // Returns null when the business has no file.
      if (!File.Exists(GetBizFile(_bizName)))
        return null;
      BizInfo info = new BizInfo();
      info.BizName = _bizName;
      info.Content = File.ReadAllBytes(GetBizFile(_bizName));
      return info;
    }

    public static void Save(BizInfo _data)
    {
      // The folder is created on demand before the first write.
      Directory.CreateDirectory(BizDir);
      File.WriteAllBytes(GetBizFile(_data.BizName), _data.Content);
    }

    /// <summary>The business files: all of them for "", else that business's.</summary>
    public void GetBizRecordList(string _bizName, out List<EtyBizRecord> _records)
    {
      _records = new List<EtyBizRecord>();
      if (!Directory.Exists(BizDir))
        return;
      // The business name becomes part of the search pattern: "" gives "*.xml" and lists every
      // file, while a name gives only that business's file.
      foreach (string file in Directory.GetFiles(BizDir, (_bizName == "" ? "*" : _bizName) + ".xml"))
      {
        EtyBizRecord record = new EtyBizRecord();
        record.BizName = Path.GetFileNameWithoutExtension(file);
        record.UpdateTime = File.GetLastWriteTime(file);
        record.Size = new FileInfo(file).Length;
        _records.Add(record);
      }
    }
  }
}
