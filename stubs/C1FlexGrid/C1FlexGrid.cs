// Stand-in for the commercial grid control C1.Win.C1FlexGrid (ComponentOne FlexGrid for WinForms),
// which no package registry serves. A plain DataGridView with the members the configuration dialog
// uses. Row 0 is the fixed header row (the column captions); data rows start at 1, as in the original.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public enum AllowDraggingEnum { None, Columns, Rows, Both }
    public enum AllowSortingEnum { None, Free, RestoreOriginal, SingleColumn, MultiColumn }
    public enum AllowMergingEnum { None, Free, RestrictRows, RestrictCols, RestrictAll, Fixed, Spill, Nodes, Custom }
    public enum HighLightEnum { Never, Always, WithFocus }
    public enum FocusRectEnum { None, Light, Heavy, Solid, Raised, Inset }
    [Flags]
    public enum TreeStyleFlags { None = 0, Lines = 1, Symbols = 2, ButtonBar = 4, Leaf = 8, Complete = 3, Simple = 3 }

    public delegate void RowColEventHandler(object sender, RowColEventArgs e);
    public delegate void RangeEventHandler(object sender, RangeEventArgs e);
    public delegate void ValidateEditEventHandler(object sender, ValidateEditEventArgs e);

    public class RowColEventArgs : EventArgs
    {
        public RowColEventArgs(int row, int col) { Row = row; Col = col; }
        public int Row { get; }
        public int Col { get; }
        public bool Cancel { get; set; }
    }

    public class ValidateEditEventArgs : RowColEventArgs
    {
        public ValidateEditEventArgs(int row, int col) : base(row, col) { }
    }

    public class RangeEventArgs : EventArgs
    {
        public RangeEventArgs(CellRange oldRange, CellRange newRange) { OldRange = oldRange; NewRange = newRange; }
        public CellRange OldRange { get; }
        public CellRange NewRange { get; }
        public bool Cancel { get; set; }
    }

    /// <summary>A block of cells; here always one cell. Style paints the cell.</summary>
    public struct CellRange
    {
        public int r1, c1, r2, c2;
        C1FlexGrid grid;

        internal CellRange(C1FlexGrid grid, int row, int col) { this.grid = grid; r1 = r2 = row; c1 = c2 = col; }

        public bool IsValid => grid != null && r1 >= 0 && c1 >= 0 && r1 < grid.Rows.Count && c1 < grid.Cols.Count;

        public CellStyle Style
        {
            get => IsValid && r1 > 0 ? grid.CellAt(r1, c1).Tag as CellStyle : null;
            set
            {
                // The header row cannot take a style in this stub and the value is dropped,
                // whereas C1FlexGrid styles fixed cells too.
                if (!IsValid || r1 == 0) return;
                DataGridViewCell cell = grid.CellAt(r1, c1);
                cell.Tag = value;
                cell.Style.BackColor = value == null ? Color.Empty : value.BackColor;
            }
        }
    }

    public class CellStyle
    {
        internal CellStyle(string name) { Name = name; }
        public string Name { get; }
        public Color BackColor { get; set; }
    }

    public class CellStyleCollection
    {
        readonly Dictionary<string, CellStyle> styles = new Dictionary<string, CellStyle>();

        internal CellStyleCollection() { this["Frozen"].BackColor = Color.Beige; }

        public CellStyle this[string name]
        {
            get
            {
                if (!styles.TryGetValue(name, out CellStyle s)) styles[name] = s = new CellStyle(name);
                return s;
            }
        }
    }

    public class GridTree
    {
        public TreeStyleFlags Style { get; set; }
        public Color LineColor { get; set; }
    }

    public class Column
    {
        /// <summary>"a|b" a drop-down list, "|a|b" an editable one; a trailing "..." adds a browse button
        /// (raising CellButtonClick), "..." alone without typing, "|..." with typing.</summary>
        public string ComboList { get; set; }
        /// <summary>An outside control used as this column's editor.</summary>
        public Control Editor { get; set; }
        public Type DataType { get; internal set; }
    }

    public class ColumnCollection
    {
        internal readonly List<Column> list = new List<Column>();
        public int Count => list.Count;
        public Column this[int col] => list[col];
    }

    public class Row
    {
        internal Row(C1FlexGrid grid, DataGridViewRow row) { this.grid = grid; this.row = row; }
        readonly C1FlexGrid grid;
        internal readonly DataGridViewRow row; // null for the header row

        public object UserData { get; set; }
        public int Index => row == null ? 0 : row.Index + 1;

        public object this[int col]
        {
            get => row == null ? grid.Columns[col].HeaderText : row.Cells[col].Value;
            set
            {
                if (row == null) grid.Columns[col].HeaderText = value?.ToString();
                else row.Cells[col].Value = value;
            }
        }
    }

    public class RowCollection : IEnumerable
    {
        internal RowCollection(C1FlexGrid grid) { this.grid = grid; header = new Row(grid, null); }
        readonly C1FlexGrid grid;
        readonly Row header;
        DataGridViewRowCollection Data => ((DataGridView)grid).Rows;

        /// <summary>Rows including the header row.</summary>
        public int Count
        {
            get => Data.Count + 1;
            set
            {
                while (Data.Count > Math.Max(value - 1, 0)) Data.RemoveAt(Data.Count - 1);
                if (value - 1 > Data.Count) Data.Add(value - 1 - Data.Count);
            }
        }

        public int DefaultSize
        {
            get => grid.RowTemplate.Height;
            // In this stub a DefaultSize below the measured line height is raised before use, so
            // reading it back may give more than was set. C1FlexGrid keeps the height as given.
            set
            {
                // Mono's text cells draw nothing in a row lower than a line of text and its margins.
                value = Math.Max(value, TextRenderer.MeasureText("Ag分", grid.Font).Height + 4);
                grid.RowTemplate.Height = value;
                foreach (DataGridViewRow r in Data) r.Height = value;
            }
        }

        public Row this[int index] => index == 0 ? header : Wrap(Data[index - 1]);

        public Row Add() => this[Data.Add() + 1];

        public Row Insert(int index)
        {
            Data.Insert(index - 1, 1);
            return this[index];
        }

        public void Remove(int index) => Data.RemoveAt(index - 1);

        Row Wrap(DataGridViewRow r)
        {
            if (!(r.Tag is Row w)) r.Tag = w = new Row(grid, r);
            return w;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return this[i];
        }
    }

    public class C1FlexGrid : DataGridView
    {
        public C1FlexGrid()
        {
            rows = new RowCollection(this);
            Cols = new ColumnCollection();
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            RowHeadersVisible = false;
            MultiSelect = false;
            SelectionMode = DataGridViewSelectionMode.CellSelect;
            EditMode = DataGridViewEditMode.EditProgrammatically;
            button.Click += (s, e) => ButtonClicked();
        }

        readonly RowCollection rows;
        public new RowCollection Rows => rows;
        public ColumnCollection Cols { get; }
        public CellStyleCollection Styles { get; } = new CellStyleCollection();
        /// <summary>
        /// In this stub the Tree settings are stored but draw nothing, whereas C1FlexGrid draws an
        /// outline tree from them.
        /// </summary>
        public GridTree Tree { get; } = new GridTree();

        /// <summary>
        /// The stub stores these options and never reads them, unlike C1FlexGrid, which acts on
        /// them. There, AllowSorting lets a header click sort, while here every column is created
        /// not sortable.
        /// </summary>
        public AllowDraggingEnum AllowDragging { get; set; }
        public AllowSortingEnum AllowSorting { get; set; }
        public AllowMergingEnum AllowMerging { get; set; }
        public HighLightEnum HighLight { get; set; }
        public FocusRectEnum FocusRect { get; set; }
        public bool ShowCursor { get; set; }
        /// <summary>The original's style sheet text; kept as given.</summary>
        public string StyleInfo { get; set; }

        bool extendLastCol;
        public bool ExtendLastCol
        {
            get => extendLastCol;
            set { extendLastCol = value; ApplyExtendLastCol(); }
        }

        string columnInfo;
        int fixedCols;
        /// <summary>"count,fixed,0,0,0,defaultWidth,Columns:0{Width:n;Caption:"x";DataType:System.Boolean;}\t1{...}\t"</summary>
        public string ColumnInfo
        {
            get => columnInfo;
            set
            {
                columnInfo = value;
                int at = value.IndexOf("Columns:", StringComparison.Ordinal);
                string[] head = (at < 0 ? value : value.Substring(0, at)).Split(',');
                int count = int.Parse(head[0]);
                fixedCols = head.Length > 1 ? int.Parse(head[1]) : 0;
                int width = head.Length > 5 ? int.Parse(head[5]) : 75;
                var props = new Dictionary<string, string>[count];
                if (at >= 0)
                    foreach (string spec in value.Substring(at + 8).Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        int brace = spec.IndexOf('{');
                        int idx = int.Parse(spec.Substring(0, brace));
                        if (idx >= count) continue;
                        props[idx] = new Dictionary<string, string>();
                        foreach (string kv in spec.Substring(brace + 1).TrimEnd('}').Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            int colon = kv.IndexOf(':');
                            props[idx][kv.Substring(0, colon)] = kv.Substring(colon + 1).Trim('"');
                        }
                    }
                Columns.Clear();
                Cols.list.Clear();
                for (int i = 0; i < count; i++)
                {
                    var p = props[i] ?? new Dictionary<string, string>();
                    Type type = p.TryGetValue("DataType", out string t) ? Type.GetType(t) : null;
                    DataGridViewColumn col = type == typeof(bool) ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
                    col.SortMode = DataGridViewColumnSortMode.NotSortable;
                    col.Width = p.TryGetValue("Width", out string w) ? int.Parse(w) : width;
                    col.HeaderText = p.TryGetValue("Caption", out string c) ? c : "";
                    col.ReadOnly = type == typeof(bool); // toggled through BeforeEdit/AfterEdit only
                    if (i < fixedCols)
                    {
                        col.Frozen = true;
                        col.DefaultCellStyle.BackColor = SystemColors.Control;
                    }
                    Columns.Add(col);
                    Cols.list.Add(new Column { DataType = type });
                }
                ApplyExtendLastCol();
            }
        }

        void ApplyExtendLastCol()
        {
            if (Columns.Count > 0)
                Columns[Columns.Count - 1].AutoSizeMode = extendLastCol ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.NotSet;
        }

        internal DataGridViewCell CellAt(int row, int col) => base.Rows[row - 1].Cells[col];

        public new object this[int row, int col]
        {
            get => Rows[row][col];
            set => Rows[row][col] = value;
        }

        public CellRange GetCellRange(int row, int col) => new CellRange(this, row, col);

        public CellRange Selection => CurrentCell == null ? new CellRange(this, -1, -1) : new CellRange(this, CurrentCell.RowIndex + 1, CurrentCell.ColumnIndex);

        public int TopRow => FirstDisplayedScrollingRowIndex + 1;
        public int BottomRow => TopRow + DisplayedRowCount(true) - 1;

        public void AutoSizeCols() => AutoResizeColumns();

        public event RowColEventHandler BeforeEdit;
        public event RowColEventHandler AfterEdit;
        public event RowColEventHandler CellButtonClick;
        public event RowColEventHandler CellChanged;
        public event ValidateEditEventHandler ValidateEdit;
        public event EventHandler ChangeEdit;
        public event EventHandler RowColChange;
        public event RangeEventHandler BeforeRowColChange;
        public event RangeEventHandler BeforeSelChange;
        public event RangeEventHandler AfterSelChange;

        CellRange lastRange;

        protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick)
        {
            var e = new RangeEventArgs(Selection, new CellRange(this, rowIndex + 1, columnIndex));
            BeforeRowColChange?.Invoke(this, e);
            BeforeSelChange?.Invoke(this, e);
            if (e.Cancel) return false;
            if (editRow > 0) FinishEdit(true);
            return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
        }

        protected override void OnCurrentCellChanged(EventArgs e)
        {
            base.OnCurrentCellChanged(e);
            CellRange now = Selection;
            RowColChange?.Invoke(this, e);
            AfterSelChange?.Invoke(this, new RangeEventArgs(lastRange, now));
            lastRange = now;
        }

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            base.OnCellValueChanged(e);
            if (e.RowIndex >= 0) CellChanged?.Invoke(this, new RowColEventArgs(e.RowIndex + 1, e.ColumnIndex));
        }

        // Editing: an editor control (the column's Editor, else a text box or a drop-down list) is laid
        // over the cell, with a browse button when ComboList asks for one.
        int editRow = -1, editCol = -1;
        bool finishing;
        readonly Button button = new BrowseButton { Text = "...", Visible = false };
        public Control Editor { get; private set; }

        sealed class BrowseButton : Button
        {
            public BrowseButton() { SetStyle(ControlStyles.Selectable, false); }
        }

        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0) StartEdit(e.RowIndex + 1, e.ColumnIndex);
        }

        /// <summary>
        /// Here editing starts only on F2, a double-click or BeginEdit, whereas C1FlexGrid also
        /// begins editing when the user types into a cell.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.F2 && CurrentCell != null)
                StartEdit(CurrentCell.RowIndex + 1, CurrentCell.ColumnIndex);
        }

        /// <summary>Edits the current cell.</summary>
        public override bool BeginEdit(bool selectAll) => CurrentCell != null && StartEdit(CurrentCell.RowIndex + 1, CurrentCell.ColumnIndex);

        bool StartEdit(int row, int col)
        {
            if (editRow > 0 && !FinishEdit(true)) return false;
            if (row < 1 || col < fixedCols) return false;
            var before = new RowColEventArgs(row, col);
            BeforeEdit?.Invoke(this, before);
            if (before.Cancel) return false;

            Column column = Cols[col];
            object value = this[row, col];
            if (column.DataType == typeof(bool))
            {
                var v = new ValidateEditEventArgs(row, col);
                ValidateEdit?.Invoke(this, v);
                if (v.Cancel) return false;
                this[row, col] = !(value is bool b && b);
                AfterEdit?.Invoke(this, new RowColEventArgs(row, col));
                return true;
            }

            string list = column.ComboList ?? "";
            bool browse = list.EndsWith("...");
            string[] items = (browse ? list.Substring(0, list.Length - 3) : list).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            Control ed = column.Editor;
            if (ed == null && items.Length > 0)
            {
                var cb = new ComboBox { DropDownStyle = list.StartsWith("|") ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList };
                cb.Items.AddRange(items);
                cb.SelectedItem = value?.ToString();
                ed = cb;
            }
            else if (ed == null)
                ed = new TextBox { Text = value?.ToString() ?? "", ReadOnly = list == "...", BorderStyle = BorderStyle.None };

            Rectangle rc = GetCellDisplayRectangle(col, row - 1, false);
            int bw = browse ? Math.Min(rc.Height + 4, rc.Width / 2) : 0;
            ed.Bounds = new Rectangle(rc.X, rc.Y, rc.Width - bw, rc.Height);
            if (ed.Parent != this) Controls.Add(ed);
            if (browse)
            {
                button.Bounds = new Rectangle(rc.Right - bw, rc.Y, bw, rc.Height);
                if (button.Parent != this) Controls.Add(button);
                button.Visible = true;
                button.BringToFront();
            }
            editRow = row;
            editCol = col;
            Editor = ed;
            ed.KeyDown += EditorKeyDown;
            ed.Leave += EditorLeave;
            ed.TextChanged += EditorTextChanged;
            ed.Visible = true;
            ed.BringToFront();
            ed.Focus();
            return true;
        }

        void EditorKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter) FinishEdit(true);
            else if (e.KeyCode == Keys.Escape) FinishEdit(false);
            else return;
            e.Handled = true;
        }

        void EditorLeave(object sender, EventArgs e) { if (editRow > 0) FinishEdit(true); }

        void EditorTextChanged(object sender, EventArgs e) { ChangeEdit?.Invoke(this, EventArgs.Empty); }

        void ButtonClicked()
        {
            int row = editRow, col = editCol;
            FinishEdit(false);
            CellButtonClick?.Invoke(this, new RowColEventArgs(row, col));
        }

        /// <summary>Closes the editor; on commit ValidateEdit may refuse (the editor stays), else the
        /// text goes into the cell and AfterEdit follows.</summary>
        bool FinishEdit(bool commit)
        {
            if (finishing || editRow < 1) return true;
            int row = editRow, col = editCol;
            Control ed = Editor;
            // a grid being emptied or disposed keeps nothing
            if (Disposing || row > base.Rows.Count || col >= Columns.Count) commit = false;
            finishing = true;
            try
            {
                if (commit)
                {
                    var v = new ValidateEditEventArgs(row, col);
                    ValidateEdit?.Invoke(this, v);
                    if (v.Cancel)
                    {
                        ed.Focus();
                        return false;
                    }
                }
                editRow = editCol = -1;
                Editor = null;
                ed.KeyDown -= EditorKeyDown;
                ed.Leave -= EditorLeave;
                ed.TextChanged -= EditorTextChanged;
                ed.Visible = false;
                button.Visible = false;
                string text = ed.Text;
                if (ed != Cols[col].Editor) { Controls.Remove(ed); ed.Dispose(); }
                if (!commit) return true;
                this[row, col] = text;
                Focus();
            }
            finally { finishing = false; }
            AfterEdit?.Invoke(this, new RowColEventArgs(row, col));
            return true;
        }

        protected override void OnScroll(ScrollEventArgs e)
        {
            FinishEdit(true);
            base.OnScroll(e);
        }
    }
}
