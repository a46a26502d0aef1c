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
    }
}
