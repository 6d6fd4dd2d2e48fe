/*
 * Shows the items of a DataBrowserController in a grid, where each row carries its item in the
 * extra "object" column the controller's table adds. Add, Edit, Delete, double-click and the
 * Return and Delete keys all lead to EditItem or DeleteItem. Those hand the work to Controller,
 * then rebind or refresh the grid and update the buttons. Controller must be set before Load runs,
 * because Load reads its columns, table, name and icon.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using NorroVio;

namespace PelviTra
{
    /// <summary>
    /// Displays a grid of items 
    /// </summary>
    public partial class DataBrowser<L, T> : DevExpress.XtraEditors.XtraForm where L : DataEditableItemList<T> where T : DataEditableItem
    {
        /// <summary>
        /// Instance of the DataBrowserController that manages this data browser
        /// </summary>
        public DataBrowserController<L, T> Controller;
        public GridView gridView1;
        public GroupControl gbItems;
        public SimpleButton btnAdd;
        public SimpleButton btnDelete;
        public DevExpress.XtraGrid.GridControl grdDataBrowser;
        public SimpleButton btnEdit;

        /// <summary>
        /// Row count of the table at the last bind or refresh; zero forces a full rebind on the
        /// next call.
        /// </summary>
        private int _LastCount = 0;

        public DataBrowser()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void SetOrRefreshDataSource()
        {
            // With no data source or an empty table last time, the table is reassigned (null
            // first); otherwise the existing binding is only refreshed. For example, a first load
            // with 0 rows leaves _LastCount at 0, so adding the first item reassigns the source.
            if ((grdDataBrowser.DataSource == null) || (_LastCount == 0))
            {
                grdDataBrowser.DataSource = null;
                grdDataBrowser.DataSource = Controller.dtTable;
            }
            else
            {
                grdDataBrowser.RefreshDataSource();
            }
            // Each read of dtTable calls ItemList.UpdateTable again, so this line refreshes the
            // table a second time.
            _LastCount = Controller.dtTable.Rows.Count;
        }

        private void DataBrowser_Load(object sender, EventArgs e)
        {
            // In the designer there is no Controller, so nothing below may run.
            if (this.DesignMode)
                return;

            // Grid columns are added before binding, so their field names match the table's
            // columns.
            foreach (DataBrowserColumn col in Controller.Columns)
            {
                col.AddColumn(gridView1);
            }

            this.SetOrRefreshDataSource();

            this.Text = "Manage " + Controller.ItemName;
            this.gbItems.Text = Controller.ItemName;

            if (Controller.Icon != null)
                this.Icon = Controller.Icon;

            RefreshButtons();
        }

        /// <summary>
        /// Adds a new item
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Null makes Controller.Edit create a new item from the list.
            EditItem(null);
        }

        /// <summary>
        /// Deletes the selected
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (gridView1.GetFocusedRow() != null)
                DeleteItem((DataEditableItem)gridView1.GetFocusedDataRow()["object"]);
        }

        protected void EditItem(DataEditableItem pItem)
        {
            Controller.Edit(pItem);

            this.SetOrRefreshDataSource();
            RefreshButtons();
        }
        protected void DeleteItem(DataEditableItem pItem)
        {
            string s = "";
            // When deletion is refused, CanDelete puts the reason in s, which is then shown.
            if (Controller.CanDelete(pItem, ref s))
            {
                //ask are they sure
                if (DialogResult.Yes == MessageBox.Show(this, "Are you sure you want to permanently delete this item?", "Delete Item?", MessageBoxButtons.YesNo))
                {
                    //delete it for real
                    Controller.Delete(pItem);

                    this.SetOrRefreshDataSource();
                    RefreshButtons();
                }
            }
            else
            {
                MessageBox.Show(this, "Unable to delete item:\n" + s, "Unable to delete item", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void RefreshButtons()
        {
            btnAdd.Enabled = true;
            // Edit and Delete work only on a focused row; an empty grid disables both.
            bool bItemSelected = gridView1.GetFocusedRow() != null;
            btnDelete.Enabled = bItemSelected;
            btnEdit.Enabled = bItemSelected;
        }

        private void gridView1_DoubleClick(object sender, EventArgs e)
        {
            if (gridView1.GetFocusedRow() != null)
                EditItem((DataEditableItem)gridView1.GetFocusedDataRow()["object"]);
        }

        private void grdDataBrowser_ProcessGridKey(object sender, KeyEventArgs e)
        {
            // Only Return (edit) and Delete (delete) act on the focused item; other keys pass
            // through.
            switch (e.KeyCode)
            {
                case Keys.Return:
                    if (gridView1.GetFocusedRow() != null)
                        EditItem((DataEditableItem)gridView1.GetFocusedDataRow()["object"]);
                    break;
                case Keys.Delete:
                    if (gridView1.GetFocusedRow() != null)
                        DeleteItem((DataEditableItem)gridView1.GetFocusedDataRow()["object"]);
                    break;
            }
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            if (gridView1.GetFocusedRow() != null)
                EditItem((DataEditableItem)gridView1.GetFocusedDataRow()["object"]);
        }
    }

}
