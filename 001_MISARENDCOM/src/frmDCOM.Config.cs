using System;
using System.Windows.Forms;
using MISAREN.DCOM.Business;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.MACL;

namespace MISAREN.DCOM
{
  /// <summary>主窗口的配置管理菜单</summary>
  public partial class frmDCOM
  {
    partial void showManageConfig()
    {
      Account account = new Account();
      account.UserName = ConfigInfoXML.GetInstance().UserName;
      using (frmManageConfig dlg = new frmManageConfig(account, ctlDCOM.GetInstance().CtlInterface, this))
      {
        dlg.ShowDialog(this);
      }
    }
  }
}
