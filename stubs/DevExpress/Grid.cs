// Stand-in for the DevExpress XtraGrid (not served): the grid control is a DataGridView that
// shows its DataSource's rows in the columns its GridView adds; only the members PelviTra calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : DataGridView
    {
        private BaseView _MainView;

        public event KeyEventHandler ProcessGridKey;

        public GridControl()
        {
            AutoGenerateColumns = false;
            // The grid stays read-only whatever OptionsBehavior.Editable holds, unlike DevExpress,
            // whose grid views are editable by default and follow that option.
            ReadOnly = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            RowHeadersVisible = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            MultiSelect = false;
        }

        public BaseView MainView
        {
            get { return _MainView; }
            set
            {
                _MainView = value;
                _MainView.GridControl = this;
            }
        }

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        /// <summary>
        /// Re-reads the DataSource, keeping the focused row where it still exists.
        /// </summary>
        public void RefreshDataSource()
        {
            if (DataSource != null)
            {
                ((CurrencyManager)BindingContext[DataSource]).Refresh();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            ProcessGridKey?.Invoke(this, e);
            if (!e.Handled)
            {
                base.OnKeyDown(e);
            }
        }

        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);
            if (e.RowIndex >= 0)
            {
                (MainView as GridView)?.RaiseDoubleClick();
            }
        }

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            GridColumn column = (MainView as GridView)?.Columns.Find(c => c.Column.Index == e.ColumnIndex);
            if (column != null && (column.DisplayFormat.Format != null || column.DisplayFormat.FormatString.Length > 0) && e.Value != null && e.Value != DBNull.Value)
            {
                e.Value = column.DisplayFormat.GetDisplayText(e.Value);
                e.FormattingApplied = true;
            }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class BaseView : Component, ISupportInitialize
    {
        public GridControl GridControl { get; set; }
        public string Name { get; set; }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GroupFooterShowMode { Hidden, VisibleIfExpanded, VisibleAlways }

    public class GridOptions
    {
        /// <summary>
        /// These options are plain fields that nothing here reads, so setting them changes nothing
        /// on screen, unlike DevExpress, where they shape how the view behaves and looks.
        /// </summary>
        public bool Editable, AllowColumnMoving, AllowZoomDetail, ShowDetailTabs, SmartDetailExpand,
            EnableAppearanceFocusedCell, UseIndicatorForSelection, ShowDetailButtons, ShowGroupPanel, ShowIndicator;
        public DefaultBoolean ShowHorizontalLines, ShowPreviewRowLines, ShowVerticalLines;
    }

    /// <summary>
    /// The view of a GridControl: the columns it shows and its focused row.
    /// </summary>
    public class GridView : BaseView
    {
        public GridColumnCollection Columns { get; }
        public bool ActiveFilterEnabled { get; set; }
        public GroupFooterShowMode GroupFooterShowMode { get; set; }
        public GridOptions OptionsBehavior { get; } = new GridOptions();
        public GridOptions OptionsCustomization { get; } = new GridOptions();
        public GridOptions OptionsDetail { get; } = new GridOptions();
        public GridOptions OptionsSelection { get; } = new GridOptions();
        public GridOptions OptionsView { get; } = new GridOptions();

        public event EventHandler DoubleClick;

        public GridView()
        {
            Columns = new GridColumnCollection(this);
        }

        /// <summary>
        /// The focused row's DataRowView, or null when no row is focused.
        /// </summary>
        public object GetFocusedRow()
        {
            return GridControl.CurrentRow?.DataBoundItem;
        }

        public DataRow GetFocusedDataRow()
        {
            return (GetFocusedRow() as DataRowView)?.Row;
        }

        internal void RaiseDoubleClick()
        {
            DoubleClick?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        internal DataGridViewTextBoxColumn Column = new DataGridViewTextBoxColumn();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo GroupFormat { get; } = new FormatInfo();

        public string FieldName
        {
            get { return Column.DataPropertyName; }
            set { Column.DataPropertyName = value; }
        }

        public string Caption
        {
            get { return Column.HeaderText; }
            set { Column.HeaderText = value; }
        }

        public bool Visible
        {
            get { return Column.Visible; }
            set { Column.Visible = value; }
        }
    }

    public class GridColumnCollection : List<GridColumn>
    {
        private GridView _View;

        public GridColumnCollection(GridView pView)
        {
            _View = pView;
        }

        public GridColumn AddField(string pFieldName)
        {
            // The column is shown at once with the field name as its header, unlike DevExpress,
            // where AddField adds a hidden column; the view's GridControl must be set before this
            // call, or it throws.
            GridColumn column = new GridColumn { FieldName = pFieldName, Caption = pFieldName };
            Add(column);
            _View.GridControl.Columns.Add(column.Column);
            return column;
        }
    }
}
