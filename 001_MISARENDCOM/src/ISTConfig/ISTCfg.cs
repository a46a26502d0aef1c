/*
 * Reads and writes the account configuration file whole. The same file, loaded as a DataSet,
 * answers remote queries for the six step flags of a step type. StartupRemotingServer publishes
 * one shared instance under the name IISTCfg.
 */
using System;
using System.Data;
using System.IO;
using System.Runtime.Remoting;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM.ISTConfig
{
  public enum ISTStepCfgType
  {
    Other = 0,
  }

  /// <summary>资金账户配置的远程接口</summary>
  public interface IISTCfg
  {
    void GetStep(ISTStepCfgType _type, out bool _v1, out bool _v2, out bool _v3, out bool _v4, out bool _v5, out bool _v6);
  }

  /// <summary>资金账户配置: the file &lt;BizFileBaseDir&gt;\IST\AccountCfg.xml</summary>
  public class ISTCfg : MarshalByRefObject, IISTCfg
  {
    public static string CfgFile
    {
      get { return Path.Combine(ConfigInfoXML.GetInstance().BizFileBaseDir, "IST", "AccountCfg.xml"); }
    }

    public static void StartupRemotingServer()
    {
      RemotingConfiguration.RegisterWellKnownServiceType(typeof(ISTCfg), "IISTCfg", WellKnownObjectMode.Singleton);
    }

    public static EtySyncDCOMMainPC_AccountData GetCfgDataSet()
    {
      if (!File.Exists(CfgFile))
        return null;
      EtySyncDCOMMainPC_AccountData data = new EtySyncDCOMMainPC_AccountData();
      data.Content = File.ReadAllBytes(CfgFile);
      return data;
    }

    public void Save(EtySyncDCOMMainPC_AccountData _data)
    {
      // The IST folder is created on demand before the write.
      Directory.CreateDirectory(Path.GetDirectoryName(CfgFile));
      File.WriteAllBytes(CfgFile, _data.Content);
    }

    /// <summary>The six step flags of a type: the other columns of the row of table Step whose Type is the type's name (false when absent).</summary>
    public void GetStep(ISTStepCfgType _type, out bool _v1, out bool _v2, out bool _v3, out bool _v4, out bool _v5, out bool _v6)
    {
      bool[] v = new bool[6];
      if (File.Exists(CfgFile))
      {
        DataSet ds = new DataSet();
        ds.ReadXml(CfgFile);
        DataTable table = ds.Tables["Step"];
        if (table != null)
        {
          // The row is chosen by the enum member's name, for example Type = 'Other'.
          foreach (DataRow row in table.Select("Type = '" + _type + "'"))
          {
            int i = 0;
            // The columns other than Type fill the flags in table order, and any past the sixth
            // are ignored. If several rows match, the later row overwrites the earlier. A cell
            // that is not a boolean text makes bool.Parse throw.
            foreach (DataColumn col in table.Columns)
              if (col.ColumnName != "Type" && i < v.Length)
                v[i++] = bool.Parse(row[col].ToString());
          }
        }
      }
      // With no file, no Step table or no matching row, all six flags are false.
      _v1 = v[0]; _v2 = v[1]; _v3 = v[2]; _v4 = v[3]; _v5 = v[4]; _v6 = v[5];
    }
  }
}
