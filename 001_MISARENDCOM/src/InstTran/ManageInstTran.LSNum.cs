using System;
using System.Collections.Generic;
using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM.InstTran
{
  /// <summary>流水号的分配</summary>
  public partial class ManageInstTran
  {
    public string GetAvailableLSNum(DCOM_DB_TYPE _dbType) { throw new NotImplementedException(); }
    public List<string> GetAvailableLSNum(DCOM_DB_TYPE _dbType, int _num) { throw new NotImplementedException(); }
  }
}
