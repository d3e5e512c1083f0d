// Stand-in for Infragistics.Win.UltraWinGrid, part of a commercial grid suite that no registry
// serves: the grid that the Variables dialog uses, on WinForms' DataGridView, with only the members
// the dialog names. Setting DataSource shows the table's rows and raises InitializeLayout, then
// InitializeRow for each row; column filters hide the rows that fail them; AfterCellUpdate follows
// an edit, CellListSelect a pick in a cell's drop-down.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;

namespace Infragistics.Win.UltraWinGrid
{
    public enum CellClickAction { EditAndSelectText }

    public enum HeaderClickAction { SortSingle }

    public enum ScrollBounds { ScrollToFill }

    public enum ScrollStyle { Immediate }

    public enum Activation { AllowEdit, NoEdit }

    public enum FilterComparisionOperator { Equals }

    public enum FilterLogicalOperator { And, Or }

    public delegate void InitializeLayoutEventHandler(object sender, InitializeLayoutEventArgs e);

    public delegate void InitializeRowEventHandler(object sender, InitializeRowEventArgs e);

    public delegate void CellEventHandler(object sender, CellEventArgs e);

    public class InitializeLayoutEventArgs : EventArgs
    {
    }

    public class InitializeRowEventArgs : EventArgs
    {
        public InitializeRowEventArgs(UltraGridRow row)
        {
            Row = row;
        }

        public UltraGridRow Row { get; private set; }
    }

    public class CellEventArgs : EventArgs
    {
        public CellEventArgs(UltraGridCell cell)
        {
            Cell = cell;
        }

        public UltraGridCell Cell { get; private set; }
    }

    public class UltraGrid : UserControl, ISupportInitialize
    {
        private readonly DataGridView grid = new DataGridView();
        private object dataSource;
        private bool binding;

        public UltraGrid()
        {
            DisplayLayout = new UltraGridLayout(ApplyFilters);
            Selected = new Selected(grid);
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            Controls.Add(grid);
            grid.KeyDown += delegate(object sender, KeyEventArgs e) { OnKeyDown(e); };
            grid.CurrentCellDirtyStateChanged += new EventHandler(grid_CurrentCellDirtyStateChanged);
            grid.CellValidating += new DataGridViewCellValidatingEventHandler(grid_CellValidating);
            grid.CellValueChanged += new DataGridViewCellEventHandler(grid_CellValueChanged);
        }

        public event InitializeLayoutEventHandler InitializeLayout;

        public event InitializeRowEventHandler InitializeRow;

        public event CellEventHandler CellListSelect;

        public event CellEventHandler AfterCellUpdate;

        public UltraGridLayout DisplayLayout { get; private set; }

        public Selected Selected { get; private set; }

        public IEnumerable<UltraGridRow> Rows
        {
            get { return grid.Rows.Cast<DataGridViewRow>().Select(r => new UltraGridRow(r)).ToList(); }
        }

        /// <summary>The table whose rows the grid shows, those that pass the column filters.</summary>
        public object DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                dataSource = value;
                binding = true;
                grid.DataSource = null;
                grid.DataSource = value == null ? null : new DataView((DataTable)value);
                UltraGridBand band = DisplayLayout.Bands[0];
                band.Columns.Clear();
                band.Columns.AddRange(grid.Columns.Cast<DataGridViewColumn>().Select(c => new UltraGridColumn(c)));
                if (InitializeLayout != null)
                {
                    InitializeLayout(this, new InitializeLayoutEventArgs());
                }
                band.Columns.ForEach(c => c.Apply());
                binding = false;
                ApplyFilters();
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>
        /// Shows the rows that pass the column filters; the grid makes them anew, so each is
        /// initialized again.
        /// </summary>
        private void ApplyFilters()
        {
            DataView view = grid.DataSource as DataView;
            if (view == null)
            {
                return;
            }
            binding = true;
            view.RowFilter = string.Join(" AND ", DisplayLayout.Bands[0].ColumnFilters
                .Where(f => f.Value.FilterConditions.Count > 0).Select(f => f.Value.Expression(f.Key)));
            foreach (DataGridViewRow shown in grid.Rows)
            {
                // The grid may show another row's data in a row it had: nothing set on it stays.
                foreach (DataGridViewCell cell in shown.Cells.Cast<DataGridViewCell>().ToList())
                {
                    cell.Tag = null;
                    if (cell is DataGridViewComboBoxCell)
                    {
                        UltraGridCell.Replace(shown, cell.ColumnIndex, new DataGridViewTextBoxCell());
                    }
                }
            }
            foreach (UltraGridRow row in Rows)
            {
                if (InitializeRow != null)
                {
                    InitializeRow(this, new InitializeRowEventArgs(row));
                }
            }
            foreach (DataGridViewCell cell in grid.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>()))
            {
                HAlign align = UltraGridCell.Of(cell).Appearance.TextHAlign;
                if (align != HAlign.Default)
                {
                    cell.Style.Alignment = UltraGridColumn.Align(align);
                }
            }
            binding = false;
        }

        private void grid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // A pick in a drop-down is committed at once, as a pick, not when the cell is left.
            if (grid.CurrentCell is DataGridViewComboBoxCell && grid.IsCurrentCellDirty)
            {
                grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void grid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            double number;
            if (UltraGridCell.Of(grid.Rows[e.RowIndex].Cells[e.ColumnIndex]).EditorControl != null
                && !double.TryParse(Convert.ToString(e.FormattedValue), NumberStyles.Float, CultureInfo.CurrentCulture, out number))
            {
                e.Cancel = true;
            }
        }

        private void grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (binding || e.RowIndex < 0)
            {
                return;
            }
            UltraGridCell cell = UltraGridCell.Of(grid.Rows[e.RowIndex].Cells[e.ColumnIndex]);
            if (cell.ValueList != null && CellListSelect != null)
            {
                CellListSelect(this, new CellEventArgs(cell));
            }
            if (AfterCellUpdate != null)
            {
                AfterCellUpdate(this, new CellEventArgs(cell));
            }
        }
    }

    public class Selected
    {
        private readonly DataGridView grid;

        internal Selected(DataGridView grid)
        {
            this.grid = grid;
        }

        /// <summary>The rows selected through the row selectors.</summary>
        public SelectedRowsCollection Rows
        {
            get
            {
                SelectedRowsCollection rows = new SelectedRowsCollection();
                rows.AddRange(grid.SelectedRows.Cast<DataGridViewRow>().Select(r => new UltraGridRow(r)));
                return rows;
            }
        }
    }

    public class SelectedRowsCollection : List<UltraGridRow>
    {
    }

    public class UltraGridRow
    {
        private readonly DataGridViewRow row;

        /// <summary>
        /// Each read of Rows, Selected.Rows or a cell's Row wraps the DataGridViewRow anew, so two
        /// wrappers of one row are never the same object in this stub, unlike Infragistics, where
        /// each row is one lasting object.
        /// </summary>
        internal UltraGridRow(DataGridViewRow row)
        {
            this.row = row;
        }

        public CellsCollection Cells
        {
            get { return new CellsCollection(row); }
        }

    }

    public class CellsCollection
    {
        private readonly DataGridViewRow row;

        internal CellsCollection(DataGridViewRow row)
        {
            this.row = row;
        }

        public UltraGridCell this[string column]
        {
            get { return UltraGridCell.Of(row.Cells[column]); }
        }
    }

    public class UltraGridCell
    {
        private readonly DataGridViewRow row;
        private readonly int column;
        private ValueList valueList;

        private UltraGridCell(DataGridViewRow row, int column)
        {
            this.row = row;
            this.column = column;
            Appearance = new Appearance();
        }

        /// <summary>A cell keeps what is set on it in its DataGridViewCell's Tag.</summary>
        internal static UltraGridCell Of(DataGridViewCell cell)
        {
            UltraGridCell kept = cell.Tag as UltraGridCell;
            if (kept == null)
            {
                cell.Tag = kept = new UltraGridCell(cell.OwningRow, cell.ColumnIndex);
            }
            return kept;
        }

        /// <summary>The value in the bound row, as the data source holds it.</summary>
        public object Value
        {
            get
            {
                DataRowView bound = row.DataBoundItem as DataRowView;
                return bound == null ? row.Cells[column].Value : bound[row.DataGridView.Columns[column].DataPropertyName];
            }
        }

        public string Text
        {
            get { return Convert.ToString(Value); }
        }

        public UltraGridRow Row
        {
            get { return new UltraGridRow(row); }
        }

        public Appearance Appearance { get; private set; }

        public UltraNumericEditor EditorControl { get; set; }

        /// <summary>A cell with a value list edits through a drop-down of the list's texts.</summary>
        public ValueList ValueList
        {
            get
            {
                return valueList;
            }
            set
            {
                valueList = value;
                DataGridViewComboBoxCell dropDown = new DataGridViewComboBoxCell();
                dropDown.Items.AddRange(value.ValueListItems.Select(i => (object)i.DisplayText).ToArray());
                dropDown.Tag = this;
                Replace(row, column, dropDown);
            }
        }

        /// <summary>Puts cell in the row's place for column; Mono's indexer inserts it instead.</summary>
        internal static void Replace(DataGridViewRow row, int column, DataGridViewCell cell)
        {
            int count = row.Cells.Count;
            row.Cells[column] = cell;
            if (row.Cells.Count > count)
            {
                row.Cells.RemoveAt(column + 1);
            }
        }
    }

    public class UltraGridLayout
    {
        internal UltraGridLayout(Action filtersChanged)
        {
            GroupByBox = new GroupByBox();
            Override = new UltraGridOverride();
            Bands = new List<UltraGridBand> { new UltraGridBand(filtersChanged) };
        }

        /// <summary>
        /// Every property here except Bands is only stored, and nothing in the stub reads it, so
        /// the grid keeps DataGridView's own look; in Infragistics these settings style the grid.
        /// </summary>
        public Appearance Appearance { get; set; }
        public UIElementBorderStyle BorderStyle { get; set; }
        public DefaultableBoolean CaptionVisible { get; set; }
        public GroupByBox GroupByBox { get; private set; }
        public int MaxColScrollRegions { get; set; }
        public int MaxRowScrollRegions { get; set; }
        public UltraGridOverride Override { get; private set; }
        public ScrollBounds ScrollBounds { get; set; }
        public ScrollStyle ScrollStyle { get; set; }
        public List<UltraGridBand> Bands { get; private set; }
    }

    public class GroupByBox
    {
        public Appearance Appearance { get; set; }
        public Appearance BandLabelAppearance { get; set; }
        public UIElementBorderStyle BorderStyle { get; set; }
        public Appearance PromptAppearance { get; set; }
    }

    public class UltraGridOverride
    {
        /// <summary>
        /// Nothing in the stub reads any of these settings, so deleting, row selectors, header
        /// clicks, padding and appearances stay as DataGridView's defaults, unlike Infragistics,
        /// where the override sets them for the grid.
        /// </summary>
        public Appearance ActiveCellAppearance { get; set; }
        public Appearance ActiveRowAppearance { get; set; }
        public DefaultableBoolean AllowDelete { get; set; }
        public UIElementBorderStyle BorderStyleCell { get; set; }
        public UIElementBorderStyle BorderStyleRow { get; set; }
        public Appearance CardAreaAppearance { get; set; }
        public Appearance CellAppearance { get; set; }
        public CellClickAction CellClickAction { get; set; }
        public int CellPadding { get; set; }
        public Appearance GroupByRowAppearance { get; set; }
        public Appearance HeaderAppearance { get; set; }
        public HeaderClickAction HeaderClickAction { get; set; }
        public HeaderStyle HeaderStyle { get; set; }
        public Appearance RowAppearance { get; set; }
        public DefaultableBoolean RowSelectors { get; set; }
        public Appearance TemplateAddRowAppearance { get; set; }
    }

    public class UltraGridBand
    {
        internal UltraGridBand(Action filtersChanged)
        {
            Columns = new List<UltraGridColumn>();
            ColumnFilters = new ColumnFiltersCollection(filtersChanged);
        }

        public List<UltraGridColumn> Columns { get; private set; }

        public ColumnFiltersCollection ColumnFilters { get; private set; }
    }

    public class UltraGridColumn
    {
        private readonly DataGridViewColumn column;

        internal UltraGridColumn(DataGridViewColumn column)
        {
            this.column = column;
            Header = new ColumnHeader { Caption = column.HeaderText, Appearance = new Appearance() };
            CellAppearance = new Appearance();
        }

        public ColumnHeader Header { get; private set; }
        public Activation CellActivation { get; set; }
        public Appearance CellAppearance { get; private set; }
        /// <summary>
        /// Header, Hidden, CellActivation and CellAppearance reach the DataGridView only when Apply
        /// runs, once after InitializeLayout in the DataSource setter; set at any later time, they
        /// change nothing on screen in this stub, while Infragistics applies a column's settings at
        /// once.
        /// </summary>
        public bool Hidden { get; set; }

        internal void Apply()
        {
            column.HeaderText = Header.Caption;
            column.Visible = !Hidden;
            if (CellActivation == Activation.NoEdit)
            {
                column.ReadOnly = true;
            }
            if (!CellAppearance.BackColor.IsEmpty)
            {
                column.DefaultCellStyle.BackColor = CellAppearance.BackColor;
            }
            if (Header.Appearance.TextHAlign != HAlign.Default)
            {
                column.HeaderCell.Style.Alignment = Align(Header.Appearance.TextHAlign);
            }
        }

        internal static DataGridViewContentAlignment Align(HAlign align)
        {
            return align == HAlign.Right ? DataGridViewContentAlignment.MiddleRight
                : align == HAlign.Center ? DataGridViewContentAlignment.MiddleCenter : DataGridViewContentAlignment.MiddleLeft;
        }
    }

    public class ColumnHeader
    {
        public string Caption { get; set; }
        public Appearance Appearance { get; set; }
    }

    public class ColumnFiltersCollection : Dictionary<string, ColumnFilter>
    {
        private readonly Action filtersChanged;

        internal ColumnFiltersCollection(Action filtersChanged)
        {
            this.filtersChanged = filtersChanged;
        }

        public new ColumnFilter this[string column]
        {
            get
            {
                ColumnFilter filter;
                if (!TryGetValue(column, out filter))
                {
                    filter = new ColumnFilter(filtersChanged);
                    Add(column, filter);
                }
                return filter;
            }
        }

        public void ClearAllFilters()
        {
            Clear();
            filtersChanged();
        }
    }

    public class ColumnFilter
    {
        private readonly Action filtersChanged;
        private FilterLogicalOperator logicalOperator;

        internal ColumnFilter(Action filtersChanged)
        {
            this.filtersChanged = filtersChanged;
            FilterConditions = new FilterConditionsCollection(filtersChanged);
        }

        public FilterConditionsCollection FilterConditions { get; private set; }

        public FilterLogicalOperator LogicalOperator
        {
            get
            {
                return logicalOperator;
            }
            set
            {
                logicalOperator = value;
                filtersChanged();
            }
        }

        /// <summary>
        /// The row filter that keeps the rows whose value in the column equals the conditions'
        /// values: all of them under And, one under Or. An enum column holds its enum's numbers.
        /// </summary>
        internal string Expression(string column)
        {
            return "(" + string.Join(logicalOperator == FilterLogicalOperator.Or ? " OR " : " AND ", FilterConditions.Select(v => "[" + column + "] = "
                + (v is string ? "'" + ((string)v).Replace("'", "''") + "'" : Convert.ToString(v, CultureInfo.InvariantCulture)))) + ")";
        }
    }

    public class FilterConditionsCollection : List<object>
    {
        private readonly Action filtersChanged;

        internal FilterConditionsCollection(Action filtersChanged)
        {
            this.filtersChanged = filtersChanged;
        }

        /// <summary>
        /// The operator is not kept, and the list holds only the compare value, so each condition
        /// acts as an equality; Infragistics instead adds a FilterCondition that carries its
        /// operator and returns it.
        /// </summary>
        public void Add(FilterComparisionOperator comparisionOperator, object compareValue)
        {
            Add(compareValue);
            filtersChanged();
        }
    }
}
