using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.FileTranTask;

namespace MISAREN.DCOM.ISTUserManagement
{
  /// <summary>终端用户配置</summary>
  [Serializable]
  public class UserDataSet : DataSet
  {
    public UserDataSet() { }
    protected UserDataSet(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }

  /// <summary>终端用户配置: the user store is the folder &lt;BizFileBaseDir&gt;\IST\User, its data set UserDataSet.xml</summary>
  public static partial class ISTUserCfg
  {
    public static CTLInterface CtlInterface;

    public static string UserDir
    {
      get { return Path.Combine(ConfigInfoXML.GetInstance().BizFileBaseDir, "IST", "User"); }
    }

    public static string UserDataFile
    {
      get { return Path.Combine(UserDir, "UserDataSet.xml"); }
    }

    /// <summary>The backup asks for no user object: it reads the users through IRemotingService.</summary>
    public static void StartupRemotingServer() { }

    public static UserDataSet GetUserDataSet()
    {
      UserDataSet ds = new UserDataSet();
      if (File.Exists(UserDataFile))
        ds.ReadXml(UserDataFile, XmlReadMode.ReadSchema);
      return ds;
    }

    public static void Save(UserDataSet _data)
    {
      Directory.CreateDirectory(UserDir);
      _data.WriteXml(UserDataFile, XmlWriteMode.WriteSchema);
    }

    /// <summary>Each table of the downloaded authority list (a data set in XML) replaces the user data set's table of that name.</summary>
    public static void UpdateAuthList()
    {
      DataSet auth = new DataSet();
      auth.ReadXml(FileTaskManager.GetInstance().AuthListFilePath, XmlReadMode.ReadSchema);
      UserDataSet ds = GetUserDataSet();
      foreach (DataTable table in auth.Tables)
      {
        if (ds.Tables.Contains(table.TableName))
          ds.Tables.Remove(table.TableName);
        ds.Tables.Add(table.Copy());
      }
      Save(ds);
    }

    /// <summary>Unzips the downloaded USERCONFIG.ZIP over the user store.</summary>
    public static void UpdateConfigFile()
    {
      string tmpDir = UserDir + ".new";
      if (Directory.Exists(tmpDir))
        Directory.Delete(tmpDir, true);
      new MISAREN.Zip.ZipLib().Unzip(FileTaskManager.GetInstance().ConfigFilePath, tmpDir);
      Directory.CreateDirectory(UserDir);
      foreach (string file in Directory.GetFiles(tmpDir))
        File.Copy(file, Path.Combine(UserDir, Path.GetFileName(file)), true);
      Directory.Delete(tmpDir, true);
    }

    /// <summary>Keeps the EKey choice in the user data set's table EKeyCfg; saved only when it changes.</summary>
    public static void UpdateISTEkeyCfg(bool _useEKey)
    {
      UserDataSet ds = GetUserDataSet();
      DataTable table = ds.Tables["EKeyCfg"];
      if (table == null)
      {
        table = ds.Tables.Add("EKeyCfg");
        table.Columns.Add("UseEKey", typeof(bool));
      }
      if (table.Rows.Count == 0)
        table.Rows.Add(_useEKey);
      else if ((bool)table.Rows[0]["UseEKey"] == _useEKey)
        return;
      else
        table.Rows[0]["UseEKey"] = _useEKey;
      Save(ds);
    }
  }
}
