using System;
using System.Windows.Forms;

namespace MISAREN.DCOM
{
  static class Program
  {
    [STAThread]
    static void Main()
    {
      Application.EnableVisualStyles();
      Application.Run(new frmDCOM());
    }
  }
}
