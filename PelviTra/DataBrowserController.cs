using System;
using System.Collections.Generic;
using System.Data;
using NorroVio;
using System.Windows.Forms;

namespace PelviTra
{
    /// <summary>
    /// A reusable (singleton) instance of this type is used for managing editable data items, i.e. adding new items, deleting items and editing items.
    /// This instance creates instances of data browsers and edit windows.
    /// </summary>
    public class DataBrowserController<L, T> where L : DataEditableItemList<T> where T : DataEditableItem
    {
        private System.Drawing.Icon _Icon = null;
        public System.Drawing.Icon Icon
        {
            get { return _Icon; }
        }

        private string _ItemName = "Items";
        public string ItemName
        {
            get { return _ItemName; }
        }

        /// <summary>
        /// List of object items being managed
        /// </summary>
        protected L _ItemList;
        public virtual L ItemList
        {
            get { return _ItemList; }
        }

        private Type _EditFormType;

        private DataTable _dtTable = null;
        public DataTable dtTable
        {
            get 
            {
                if (_dtTable == null)
                {
                    _dtTable = new DataTable();
                    // Columns must be filled before the first read of dtTable, because later
                    // additions never reach the cached table.
                    foreach (DataBrowserColumn col in Columns)
                    {
                        _dtTable.Columns.Add(new DataColumn(col.Name, col.DataType));
                    }
                    // The hidden "object" column carries the item itself; the browser reads it
                    // from the focused row to know which item to edit or delete.
                    _dtTable.Columns.Add(new DataColumn("object", typeof(DataEditableItem)));
                }
                // The table is built once, but each read asks the item list to update it, so every
                // access of dtTable reflects the current list.
                this.ItemList.UpdateTable(_dtTable);
                return _dtTable; 
            }
        }

        private List<DataBrowserColumn> _Columns = new List<DataBrowserColumn>();
        public List<DataBrowserColumn> Columns
        {
            get { return _Columns; }
        }

        /// <summary>
        /// Initializes variables that cannot be initialized before we know the data browser type parameters
        /// </summary>
        /// <param name="pItemName">The name that this collection of items is known by</param>
        /// <param name="pItemList">A reference to the list that holds this collection of items</param>
        /// <param name="pEditFormType">A reference to the type of data edit form used with this collection of items</param>
        public void Init(String pItemName, L pItemList, Type pEditFormType, System.Drawing.Icon pIcon)
        {
            _ItemName = pItemName;
            _ItemList = pItemList;
            _EditFormType = pEditFormType;
            _Icon = pIcon;
        }

        public virtual Type GetDataBrowserType()
        {
            return typeof(DataBrowser<L, T>);
        }


        /// <summary>
        /// Inits and shows the item manager form
        /// </summary>
        public virtual void Manage()
        {
            // The browser type must have a public parameterless constructor and derive from
            // DataBrowser<L, T>, or the cast below fails.
            System.Reflection.ConstructorInfo dbConstructor = GetDataBrowserType().GetConstructor(new Type[] { });
            DataBrowser<L, T> frmDataBrowser = (DataBrowser<L, T>)dbConstructor.Invoke(new object[] { });
            frmDataBrowser.Controller = this;
            frmDataBrowser.ShowDialog();
            frmDataBrowser.Dispose();
        }
        public virtual void UpdateList()
        { }

        /// <summary>
        /// Returns the type of edit form to use for a particular item type
        /// </summary>
        protected virtual Type GetEditFormType(DataEditableItem pItem)
        {
            return _EditFormType;
        }

        /// <summary>
        /// Edits an item
        /// </summary>
        /// <param name="pItem">item to be edited. Pass null to create a new item</param>
        public virtual void Edit(DataEditableItem pItem)
        {
            if (pItem == null)
                pItem = _ItemList.New();

            // The edit form type must have a public constructor taking a DataEditableItem; without
            // one GetConstructor returns null.
            System.Reflection.ConstructorInfo constructor = GetEditFormType(pItem).GetConstructor(new Type[] { typeof(DataEditableItem) });
            EditFormBase dialog = (EditFormBase)constructor.Invoke(new object[] { pItem });

            if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog())
            {
                //move the new item back into the derived collection
                bool bNew = dialog.DataItem.New;
                dialog.DataItem.Save();
                // New items join the list only when the dialog returns OK; a cancelled new item is
                // never added.
                if (bNew)
                    _ItemList.Add((T)dialog.DataItem);
                else
                {
                    // An edited item replaces its old entry only if it is still in the list;
                    // otherwise the list stays as it is.
                    if (_ItemList.Contains((T)pItem))
                        _ItemList[_ItemList.IndexOf((T)pItem)] = (T)dialog.DataItem;
                }
            }
            dialog.Dispose();
        }

        /// <summary>
        /// Checks to see if an item can be deleted
        /// </summary>
        public virtual bool CanDelete(DataEditableItem pItem, ref string pWhy)
        {
            // The base rule allows every delete with an empty reason; overriding types can refuse
            // and fill pWhy for the message.
            pWhy = "";
            return true;
        }

        /// <summary>
        /// Deletes an item
        /// </summary>
        /// <param name="pItem">Item to be deleted</param>
        public void Delete(DataEditableItem pItem)
        {
            // The item deletes itself first, then leaves the list; if Delete throws, it stays
            // listed.
            pItem.Delete();
            _ItemList.Remove((T)pItem);
        }
    }

    public class DataBrowserColumn
    {
        public String Caption;
        public String Name;
        public System.Type DataType
        {
            get
            {
                return _Type;
            }
        }
        /// <summary>
        /// Without a given type, a column holds strings.
        /// </summary>
        private System.Type _Type = typeof(String);
        private String _Format = "";
        public DataBrowserColumn(String pCaption, String pName, System.Type pType, String pFormat)
        {
            Caption = pCaption;
            Name = pName;
            _Type = pType;
            _Format = pFormat;
        }
        public DataBrowserColumn(String pCaption, String pName, System.Type pType)
        {
            Caption = pCaption;
            Name = pName;
            _Type = pType;
        }
        public DataBrowserColumn(String pCaption, String pName)
        {
            Caption = pCaption;
            Name = pName;
        }

        public void AddColumn(DevExpress.XtraGrid.Views.Grid.GridView pGridView)
        {
            DevExpress.XtraGrid.Columns.GridColumn column = pGridView.Columns.AddField(Name);
            column.Caption = Caption;
            column.Visible = true;
            // With a format, DateTime columns use it as a date format; other types get the format
            // string with their default format type.
            if (!String.IsNullOrEmpty(_Format))
            {
                if (typeof(System.DateTime) == _Type)
                    column.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
                column.DisplayFormat.FormatString = _Format;
            }
            else
            {
                // DateTime columns with no format show through the dash formatter; grouping still
                // uses the plain date format.
                if (typeof(System.DateTime) == _Type)
                {
                    column.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
                    column.DisplayFormat.Format = new NorroVio.Utils.DateTimeFormatterWithDashForMinValue();
                    column.GroupFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
                }
            }
        }
    }
}
