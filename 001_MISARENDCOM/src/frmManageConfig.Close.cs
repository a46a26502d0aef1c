using System;

namespace MISAREN.DCOM
{
    public partial class frmManageConfig
    {
        /// <summary>
        /// Mono ignores Close() on the main window while this modal dialog keeps it disabled, so after
        /// the quit is agreed (handleExistProg) the dialog closes without asking again (all is saved)
        /// and the main window closes when ShowDialog returns (frmDCOM.showManageConfig).
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            btnOk.Click += delegate
            {
                if (parentWin != null && parentWin.ForceQuitSystem)
                {
                    isDirty = false;
                    Close();
                }
            };
        }
    }
}
