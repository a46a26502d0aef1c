using System;
using System.Windows.Forms;

namespace MISAREN.DCOM
{
  /// <summary>D-COM网关主窗口</summary>
  public partial class frmDCOM : Form
  {
    public bool ForceQuitSystem { get; set; }
  }
}
