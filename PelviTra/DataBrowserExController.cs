using System;
using System.Collections.Generic;
using NorroVio;
using System.Data;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using PelviTra.Properties;

namespace PelviTra
{
	/// <summary>
	/// For use with DataBrowserEx, this class is the core of database access library.  The developer must inherit from this
	/// class to define what database object is to be used with the DataBrowserEx.
	/// This class manages the connection between the worlds of a NorroVio.DataEditableItem, which is the database object, and System.Data.DataTable
	/// which is the data grid object.  In addition, this class handles opening and closing of all windows.
	/// </summary>
	public abstract class DataBrowserExController
	{
		#region Constant Declarations

		/// <summary>
		/// List of DataBrowserEx windows maintained using in Modeless mode
		/// </summary>
		static List<DataBrowserEx> _OpenDataBrowsers = new List<DataBrowserEx>();

		#endregion

		#region Classes
		
		/// <summary>
		/// This class is for encapsulating miscellaneous settings for the DataBrowser.  This object is automatically
		/// created by the controller constructor and populated through SetSettings.
		/// </summary>
		public class DataBrowserExSettings
		{
			/// <summary>
			/// The format of specifying the name of the database object that is being browsed.  By default,
			/// this is set to "Item."  Examples of likely strings are "Player", "Music CD", "Physician"
			/// </summary>
			public string RecordTypeName = "Item";
			/// <summary>
			/// Same as RecordTypeName, except this is how you would pluralize the name of the database object.
			/// Example "Music CDs", "Physicians", "Bodyshop Customers"
			/// </summary>
			public string RecordTypeNamePlural = "Items";
			/// <summary>
			/// Defines the module level class that the DataBrowser uses for doing editing.  If this class
			/// is of type "MyEditForm" then data browser "New" button will call this constructor:
			/// MyEditForm(MyController.CreateNewDataItem());
			/// and the "Modify" button and double-clicking the grid will call
			/// MyEditForm(MyController.GetDataItemByKey(keyvalue));
			/// This form is expected to be a child of EditFormBase.
			/// </summary>
			public Type RecordEditForm = null;
			/// <summary>
			/// This name is the "unique key" field name of the database table that the
			/// DataBrowserEx is accessing.  By default this is set to "ID".
			/// </summary>
			public string KeyFieldName = "ID";
			/// <summary>
			/// This is the icon that the data browser form will use for its window icon.  By default
			/// it is set to hand_16_icon from embedded resources
			/// </summary>
			public System.Drawing.Icon WindowIcon = Properties.Resources.hand_16_icon;
			/// <summary>
			/// If this browser form is to save window position/size within the application
			/// registry, then define this as a valid NorroVio.RALNode that serves as the 
			/// destination for the property writes.
			/// </summary>
			public RALNode RegistryNode = null;
			/// <summary>
			/// Set this to TRUE and then make sure RegistryNode is valid to have the browse
			/// window remember last position between sessions.
			/// </summary>
			public bool RememberBrowserPosition = false;
			/// <summary>
			/// Set this to TRUE and then make sure RegistryNode is valid to have the browse
			/// window remember last size between sessions.
			/// </summary>
			public bool RememberBrowserSize = false;
			/// <summary>
			/// Set this to TRUE and then make sure RegistryNode is valid to have the edit
			/// form remember last position between sessions.
			/// </summary>
			public bool RememberEditFormPosition = false;
			/// <summary>
			/// Set this to TRUE and then make sure RegistryNode is valid to have the edit
			/// form remember last size between sessions.
			/// </summary>
			public bool RememberEditFormSize = false;
			/// <summary>
			/// This is set to TRUE if edit forms are to use ShowModal mode, and single forms.  For instance if
			/// the data browser had a "New" button and you clicked the button 3 times you would have one
			/// edit forms open if this was set to TRUE.
			/// Set this to FALSE and the browser will allow a new window (with new data object) to open for
			/// each click of "New".
			/// </summary>
			public bool ModalEditForms = true;
		}
		#endregion

		#region Class Functions

		/// <summary>
		/// Constructor.  Usage:
		/// Derive a new class that inherits DataBrowserExController to implement the definition of the database object, what
		/// columns will be in the data browser, etc.  Make sure the class constructor calls "base constructor" to set all properties.
		/// </summary>
		public DataBrowserExController()
		{
			// Settings must exist before SetSettings runs, because the derived override writes
			// into this object. SetSettings is a virtual call from the base constructor, so it
			// runs before the derived constructor body and cannot rely on fields that body sets.
			Settings = new DataBrowserExSettings();
			// Whatever SetSettings leaves in the object is the configuration for the whole
			// lifetime of this controller; later code reads Settings without re-validating it.
			SetSettings(Settings);
		}

		/// <summary>
		/// Implement this function to look up in the database a NorroVio.DataEditableItem based on its unique key value.  This function must
		/// be implemented by the derived class.
		/// </summary>
		/// <param name="pKeyValue">the key/index/primary key field value to retrieve</param>
		/// <returns>the object, loaded with the data that was retrieved from the database using the key value</returns>
		public abstract DataEditableItem GetDataItemByKey(int pKeyValue);
		/// <summary>
		/// Implement this function to return a blank/empty NorroVio.DataEditableItem that will be passed to the edit window.
		/// This function must be implemented by the derived class.
		/// </summary>
		/// <returns>The empty item</returns>
		public abstract DataEditableItem CreateNewDataItem();
		/// <summary>
		/// Implement this function to return the list of columns for the data browse grid.  See DataBrowserExField for how to define
		/// each individual column.  This function must be implemented by the derived class.
		/// </summary>
		/// <param name="pFieldList">list of DataBrowserExField to populate.  Add each column to this list.</param>
		public abstract void AddFields(List<DataBrowserEx.DataBrowserExField> pFieldList);
		/// <summary>
		/// Implement this function to return a System.Data.DataTable based on the params passed in.  The params will include
		/// a search field name, value,date match criteria, and a list of other criteria that may have been defined.  Also,
		/// this must return a valid DataTable with columns referenced in the "fields" as defined.
		/// </summary>
		/// <param name="pParams">list of special params to pass back for filtering and searching</param>
		/// <returns>a filled DataTable</returns>
		/// <see cref="GetDataParams"/>
		public abstract DataTable GetData(GetDataParams pParams);
		/// <summary>
		/// Implement this function to either allow or disallow deletion based on the primary key value of the object.
		/// For example, if pKeyValue is the unique key of an employee that you do not permit deletion of then the
		/// return value here would disallow it.  Return an empty string to allow deletion, or else return a string
		/// with the error message that would be displayed by the routine trying to delete
		/// </summary>
		/// <param name="pKeyValue">primary key value of object proposed to be deleted</param>
		/// <returns></returns>
		public abstract string CanDelete(int pKeyValue);
		/// <summary>
		/// This function must be used to set up the module specific settings that affect the operation of the browser
		/// </summary>
		/// <param name="pSettings">the settings object to modify</param>
		public abstract void SetSettings(DataBrowserExSettings pSettings);
		
		/// <summary>
		/// Determines behavior of the module
		/// </summary>
		public DataBrowserExSettings Settings { get; private set; }

		private DataBrowserFieldList _Fields = null;
		/// <summary>
		/// The list of browser columns to display.
		/// </summary>
		public virtual DataBrowserFieldList Fields
		{
			// The column list is built once, on first access, and then cached. AddFields is
			// therefore called at most once per controller, and later changes to what it would add
			// are not picked up.
			get
			{
				if (_Fields == null)
				{
					_Fields = new DataBrowserFieldList();
					AddFields(_Fields);
				}
				return _Fields;
			}
		}

		/// <summary>
		/// Called when editing a NorroVio.DataEditableItem is desired.  This function will automatically construct
		/// a form of type Settings.RecordEditForm(new Settings.RecordEditForm(GetdataItemByKey(pKeyValue)))
		/// or Settings.RecordEditForm(CreateNewDataItem()) if pKeyValue is 0 to create a new record.
		/// <br/>
		/// This will automatically obey the position/size settings of the forms (if enabled) as well as the modal settings.
		/// </summary>
		/// <param name="pKeyValue">The item/object's key to edit or 0 if creating a new object</param>
		/// <param name="pBrowser">The data browser that is to be associated with the edit form</param>
		public virtual void EditRecord(int pKeyValue, DataBrowserEx pBrowser)
		{
			// RecordEditForm must be a type with a public constructor taking exactly one
			// DataEditableItem. GetConstructor returns null otherwise, and the Invoke below then
			// throws a NullReferenceException; a null RecordEditForm fails here as well.
			ConstructorInfo RecordEditCi = Settings.RecordEditForm.GetConstructor(new Type[] { typeof(DataEditableItem) });
			// A key of 0 means "new record"; any other value, including negatives, is looked up
			// through GetDataItemByKey.
			DataEditableItem ded = (pKeyValue == 0) ? CreateNewDataItem() : GetDataItemByKey(pKeyValue);
			// The constructed form must derive from EditFormBase or this cast throws an
			// InvalidCastException.
			EditFormBase ef = (EditFormBase)RecordEditCi.Invoke(new object[] { ded });
			// The browser is attached before the form is shown so the edit form can refer back to
			// it while open.
			ef.Browser = pBrowser;
			// Saved position and size are applied before Show or ShowDialog, so the form appears
			// in its remembered place rather than moving after it is visible.
			LoadEditFormPositionAndSize(ef);
			// The closing handler is attached to every edit form, modal or not. It records layout
			// only when RegistryNode is set and the matching Remember flag is on.
			ef.FormClosing += new FormClosingEventHandler(EditFormClosing);
			// With ModalEditForms on, ShowDialog blocks until the form closes, so only one edit
			// form exists at a time. With it off, Show returns at once and each call opens another
			// form.
			if (Settings.ModalEditForms)
			{
				ef.ShowDialog();
				ef.Dispose();
			}
			else
				ef.Show();
		}

		/// <summary>
		/// Packages up window position/size settings for edit form closing events.
		/// </summary>
		/// <param name="sender">the object, the edit form</param>
		/// <param name="e">nonsense params</param>
		private void EditFormClosing(object sender, FormClosingEventArgs e)
		{
			if (Settings.RegistryNode != null)
			{
				EditFormBase efb = (EditFormBase)sender;
				// Layout is stored under the concrete edit form's type name, so all edit forms of
				// one type share a single saved position and size.
				FormLayoutManager flm = new FormLayoutManager(Settings.RegistryNode, efb.GetType().Name);
				if (Settings.RememberEditFormPosition) flm.SavePosition(efb);
				if (Settings.RememberEditFormSize) flm.SaveSize(efb);
			}
		}
		/// <summary>
		/// Loads form position/size off of the application registry node if enabled 
		/// </summary>
		/// <param name="pForm">the form to manipulate</param>
		private void LoadEditFormPositionAndSize(EditFormBase pForm)
		{
			if (Settings.RegistryNode != null)
			{
				FormLayoutManager flm = new FormLayoutManager(Settings.RegistryNode, pForm.GetType().Name);
				if (Settings.RememberEditFormPosition) flm.LoadPosition(pForm);
				if (Settings.RememberEditFormSize) flm.LoadSize(pForm);
			}
		}

		/// <summary>
		/// Deletes an item using the controller.  This calls controller.GetDataItemByKey(keyvalue)
		/// and then calls Delete().
		/// </summary>
		/// <param name="pKeyValue">the key/index/primary key value to delete on</param>
		public virtual void Delete(int pKeyValue)
		{
			// A null from GetDataItemByKey means nothing is deleted and no error is raised.
			// CanDelete is not consulted here; callers must check it first.
			DataEditableItem ded = GetDataItemByKey(pKeyValue);
			if (ded != null) ded.Delete();
		}
		/// <summary>
		/// This routine returns a new object reference to be used for the data browser opening.  The
		/// default behavior is just call new DataBrowserEx().  Use this hook to override in the child
		/// class and provide a derived DataBrowserEx reference if this module has special needs.
		/// </summary>
		/// <returns></returns>
		protected virtual DataBrowserEx GetDataBrowser()
		{
			return new DataBrowserEx();
		}

		/// <summary>
		/// Call this routine when the browser closes to save last-position/last-size
		/// </summary>
		/// <param name="pDBE">the browser to save</param>
		public void SaveBrowserPositionAndSize(DataBrowserEx pDBE)
		{
			if (Settings.RegistryNode != null)
			{
				// The browser's layout is keyed by the controller's type name, not the form's, so
				// it must match the key CreatePositionAndSizeDataBrowser loads from.
				FormLayoutManager flm = new FormLayoutManager(Settings.RegistryNode, this.GetType().Name);
				if (Settings.RememberBrowserPosition) flm.SavePosition(pDBE);
				if (Settings.RememberBrowserSize) flm.SaveSize(pDBE);
			}
		}
		/// <summary>
		/// Internal function to get a DataBrowserEx set up for this controller and with registry position/size loaded.
		/// Uses the GetDataBrowser virtual function to determine which DataBrowserEx descendant class to create.
		/// </summary>
		/// <returns></returns>
		protected virtual DataBrowserEx CreatePositionAndSizeDataBrowser()
		{
			DataBrowserEx dbe = GetDataBrowser();
			// Controller is set before layout is loaded and before the browser is shown, so the
			// browser can reach Settings and Fields when it starts.
			dbe.Controller = this;
			if (Settings.RegistryNode != null)
			{
				FormLayoutManager flm = new FormLayoutManager(Settings.RegistryNode, this.GetType().Name);
				if (Settings.RememberBrowserPosition) flm.LoadPosition(dbe);
				if (Settings.RememberBrowserSize) flm.LoadSize(dbe);
			}
			return dbe;
		}

		/// <summary>
		/// Opens a modal window (browser) to the controller object
		/// </summary>
		public virtual void Manage()
		{
			DataBrowserEx dbe = CreatePositionAndSizeDataBrowser();
			dbe.ShowDialog();
			dbe.Dispose();
		}

		/// <summary>
		/// Opens a window as an MDI child or activates/shows if one already exists.
		/// </summary>
		/// <param name="pParent">The frame that you want the browser to appear as MDI child of.</param>
		/// <returns>returns the data browser that is being shown</returns>
		public virtual DataBrowserEx ManageModeless(Form pParent)
		{
			// Only one modeless browser per controller type is kept. Browsers are matched by
			// controller type, not by controller instance, so a second controller of the same type
			// reuses the existing window.
			foreach (DataBrowserEx dbe in _OpenDataBrowsers.FindAll(d => d.Controller.GetType() == this.GetType()))
			{
				if (!dbe.IsDisposed)
				{
					// Show brings back a hidden window; Activate brings it to the front. The
					// existing browser is returned without reloading its position and size.
					dbe.Show();
					dbe.Activate();
					return dbe;
				}
				else
				{
					// Disposed browsers are removed from the list as they are found. Removing
					// inside the foreach is safe because FindAll returns a separate list.
					_OpenDataBrowsers.Remove(dbe);
				}
				// After a disposed entry is removed, the loop stops, so at most one match is
				// examined per call and a new browser is then created.
				break;
			}
			DataBrowserEx dbenew = CreatePositionAndSizeDataBrowser();
			dbenew.MdiParent = pParent;
			dbenew.Show();
			// Only modeless browsers are tracked; browsers opened through Manage are not added to
			// this static list.
			_OpenDataBrowsers.Add(dbenew);
			return dbenew;
		}

		/// <summary>
		/// This function is used by the browser to construct an object that is passed to the GetData
		/// function.  The base implementation is to return a new GetDataParams() object.  As filtering
		/// and searching are implemented in the derived classes, it may be that new member variables
		/// have to be added to accommodate.  Also, this allows the derived class to add custom data
		/// outside of the fields and determine what GetData is to return.
		/// </summary>
		/// <returns></returns>
		public virtual GetDataParams CreateDataParams()
		{
			return new GetDataParams();
		}
		#endregion
	}
}
