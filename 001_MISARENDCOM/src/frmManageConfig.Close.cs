using System;

namespace MISAREN.DCOM
{
    public partial class frmManageConfig
    {
        /// <summary>
        /// Mono's Form validates every child control when it closes, which would rerun the rate and
        /// upload-folder checks (and reset isDirty) on Cancel. As on Windows, a control is validated
        /// when focus leaves it, not again on closing.
        /// </summary>
        public override bool ValidateChildren()
        {
            return true;
        }

        /// <summary>
        /// Mono keeps the main window disabled under this modal dialog and ignores Close() on a disabled
        /// form, so the quit after saving (handleExistProg) is done again once the window is enabled;
        /// the dialog then closes with it without asking again (all is saved).
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            btnOk.Click += delegate
            {
                if (parentWin != null && parentWin.ForceQuitSystem && !parentWin.IsDisposed)
                {
                    isDirty = false;
                    parentWin.Enabled = true;
                    parentWin.Close();
                }
            };
        }
    }
}
