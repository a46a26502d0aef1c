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
      SyncDCOMMainPC.SyncDCOMMainPCDataThread.StopSyncData = true; // a backup's sync thread would keep the process alive
    }
  }
}
