/*
 * Keeps two XML data-set files under the business base directory: the voucher cache Voucher.xml
 * and the RTGS configuration RTGSCfg.xml. Each is read into an empty typed DataSet when its file
 * is absent, and each is written back with its schema so that column types survive the next read.
 * ISTManageVoucher is registered as a singleton remoting object named "IVoucher", so one object
 * answers GetVoucherList for every client. That method reloads the voucher file on each call, so
 * callers see whatever was last saved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Serialization;
using MISAREN.DCOM.Configuration;

namespace MISAREN.DCOM.ISTVoucher
{
  /// <summary>
  /// The protected constructor lets the typed data set be rebuilt by binary serialization, which a
  /// serializable DataSet subclass needs in order to cross a remoting call.
  /// </summary>
  [Serializable]
  public class VoucherDataSet : DataSet
  {
    public VoucherDataSet() { }
    protected VoucherDataSet(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }

  [Serializable]
  public class RTGSConfigDS : DataSet
  {
    public RTGSConfigDS() { }
    protected RTGSConfigDS(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }

  /// <summary>一条资金上行指令: a row of the voucher cache's table Voucher (its State and Time columns, -1/MinValue when absent)</summary>
  [Serializable]
  public class VoucherInfo
  {
    public int State;
    public DateTime Time;
    /// <summary>
    /// Items is the row's whole ItemArray, so its order follows the column order of the cached
    /// table's schema.
    /// </summary>
    public object[] Items;
  }

  /// <summary>资金上行指令的远程接口</summary>
  public interface IVoucher
  {
    void GetVoucherList(int _state, DateTime _from, DateTime _to, out List<VoucherInfo> _vouchers);
  }

  /// <summary>资金上行指令缓存与RTGS配置: the files Voucher.xml and RTGSCfg.xml in &lt;BizFileBaseDir&gt;\IST</summary>
  public class ISTManageVoucher : MarshalByRefObject, IVoucher
  {
    public static string VoucherFile
    {
      get { return Path.Combine(ConfigInfoXML.GetInstance().BizFileBaseDir, "IST", "Voucher.xml"); }
    }

    public static string RtgsCfgFile
    {
      get { return Path.Combine(ConfigInfoXML.GetInstance().BizFileBaseDir, "IST", "RTGSCfg.xml"); }
    }

    public static void StartupRemotingServer()
    {
      // Singleton mode makes one ISTManageVoucher object serve every remote call to the URI
      // "IVoucher".
      RemotingConfiguration.RegisterWellKnownServiceType(typeof(ISTManageVoucher), "IVoucher", WellKnownObjectMode.Singleton);
    }

    public static RTGSConfigDS GetRtgsCfgDS()
    {
      RTGSConfigDS ds = new RTGSConfigDS();
      // With no file the data set has no tables, and GetVoucherList then returns an empty list.
      if (File.Exists(RtgsCfgFile))
        ds.ReadXml(RtgsCfgFile, XmlReadMode.ReadSchema);
      return ds;
    }

    public static VoucherDataSet GetVoucherDataSet()
    {
      VoucherDataSet ds = new VoucherDataSet();
      if (File.Exists(VoucherFile))
        ds.ReadXml(VoucherFile, XmlReadMode.ReadSchema);
      return ds;
    }

    public static void Save(VoucherDataSet _data)
    {
      // CreateDirectory makes the IST folder when it is missing and does nothing when it exists,
      // so the first save also works on a fresh base directory.
      Directory.CreateDirectory(Path.GetDirectoryName(VoucherFile));
      _data.WriteXml(VoucherFile, XmlWriteMode.WriteSchema);
    }

    public static void SaveRTGSCfgFile(RTGSConfigDS _data)
    {
      Directory.CreateDirectory(Path.GetDirectoryName(RtgsCfgFile));
      _data.WriteXml(RtgsCfgFile, XmlWriteMode.WriteSchema);
    }

    /// <summary>The vouchers of the cache with the state (-1: any) and a time in [_from, _to] (MinValue: no bound).</summary>
    public void GetVoucherList(int _state, DateTime _from, DateTime _to, out List<VoucherInfo> _vouchers)
    {
      // The list is created before any check, so callers get an empty list rather than null when
      // the table is missing.
      _vouchers = new List<VoucherInfo>();
      DataTable table = GetVoucherDataSet().Tables["Voucher"];
      if (table == null)
        return;
      foreach (DataRow row in table.Rows)
      {
        VoucherInfo info = new VoucherInfo();
        // Rows of a table without a State column get -1, so a filter with _state 2 drops them and
        // a filter with _state -1 keeps them.
        info.State = table.Columns.Contains("State") ? Convert.ToInt32(row["State"]) : -1;
        info.Time = table.Columns.Contains("Time") ? Convert.ToDateTime(row["Time"]) : DateTime.MinValue;
        info.Items = row.ItemArray;
        // Both time bounds are inclusive: a row timed at noon passes with _from at noon and _to
        // left at MinValue.
        if ((_state == -1 || info.State == _state) && (_from == DateTime.MinValue || info.Time >= _from) && (_to == DateTime.MinValue || info.Time <= _to))
          _vouchers.Add(info);
      }
    }
  }
}
