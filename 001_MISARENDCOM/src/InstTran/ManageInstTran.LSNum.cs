/*
 * Hands out consecutive ten-digit serial numbers from three counters kept in ConfigInfoXML, one
 * for ZJSX, one for XMLSX and one for every other DCOM_DB_TYPE. The counter is read, advanced once
 * per number and saved under one lock, so each call reserves a contiguous block.
 */
using System;
using System.Collections.Generic;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM.InstTran
{
  /// <summary>流水号的分配</summary>
  public partial class ManageInstTran
  {
    /// <summary>
    /// Held across the read, the increments and the save, so concurrent callers of this object
    /// never get the same number.
    /// </summary>
    private readonly object lsNumLock = new object();

    /// <summary>下一个流水号: the type's counter plus one, as ten digits; the counter is saved.</summary>
    public string GetAvailableLSNum(DCOM_DB_TYPE _dbType)
    {
      return GetAvailableLSNum(_dbType, 1)[0];
    }

    /// <summary>The next _num serial numbers of the type, in order.</summary>
    public List<string> GetAvailableLSNum(DCOM_DB_TYPE _dbType, int _num)
    {
      ConfigInfoXML config = ConfigInfoXML.GetInstance();
      List<string> ret = new List<string>();
      lock (lsNumLock)
      {
        int last;
        switch (_dbType)
        {
          case DCOM_DB_TYPE.DCOM_DB_ZJSX: last = config.ZJSXLSNum; break;
          case DCOM_DB_TYPE.DCOM_DB_XMLSX: last = config.XMLSXLSNum; break;
          default: last = config.XMLStreamLSNum; break;
        }
        for (int i = 0; i < _num; i++)
          ret.Add((++last).ToString("D10"));
        switch (_dbType)
        {
          case DCOM_DB_TYPE.DCOM_DB_ZJSX: config.ZJSXLSNum = last; break;
          case DCOM_DB_TYPE.DCOM_DB_XMLSX: config.XMLSXLSNum = last; break;
          default: config.XMLStreamLSNum = last; break;
        }
        config.Save();
      }
      return ret;
    }
  }
}
