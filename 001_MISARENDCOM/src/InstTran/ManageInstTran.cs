using System;
using MISAREN.DCOM.ControlerInterface;

namespace MISAREN.DCOM.InstTran
{
  /// <summary>实时指令分组的数据库管理</summary>
  public partial class ManageInstTran
  {
    private static ManageInstTran instance = new ManageInstTran();

    public static ManageInstTran GetInstance()
    {
      return instance;
    }

    public CTLInterface CtlInterface { get; set; }

    public void InitialDBFDatabase() { throw new NotImplementedException(); }
    public void InitialISFDatabase() { throw new NotImplementedException(); }
    public void AutoBackupDBF() { throw new NotImplementedException(); }
    public void CheckOtherDateHBOfXXDBF() { throw new NotImplementedException(); }
  }
}
