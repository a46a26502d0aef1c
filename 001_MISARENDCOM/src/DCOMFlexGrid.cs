using System.Windows.Forms;
using C1.Win.C1FlexGrid;

namespace MISAREN.DCOM
{
    /// <summary>
    /// The configuration dialog's group grid: a column can take an outside control as its editor.
    /// </summary>
    public class DCOMFlexGrid : C1FlexGrid
    {
        public void SetColEditor(Control editor, int col)
        {
            Cols[col].Editor = editor;
        }
    }
}
