using System;
using DevExpress.XtraEditors;
using System.Reflection;

namespace PelviTra
{
	/// <summary>
	/// Provides static functions for the purpose of makings getting/setting DevExpress
	/// user interface objects easier.
	/// </summary>
	public class DXPropertyExchange
	{
		/// <summary>
		/// Possible units for a dropdown to represent time
		/// </summary>
		public enum DropdownTimeOption { Seconds, Minutes, Hours, Other = -1 };

		/// <summary>
		/// Text edit property exchange (string, DevExpress.XtraEditors.TextEdit)
		/// </summary>
		/// <param name="pSave">TRUE if exchanging from UI to object</param>
		/// <param name="pTextEdit">the UI control</param>
		/// <param name="pPropertyName">the name of the object's property to act on</param>
		/// <param name="pObject">the object to read/write from</param>
		public static void DX_StringTextEdit(bool pSave, TextEdit pTextEdit, string pPropertyName, object pObject)
		{
			// In every exchange method, pPropertyName must be a public property of pObject's
			// runtime type. Otherwise GetProperty returns null and the call throws.
			PropertyInfo sstPD = pObject.GetType().GetProperty(pPropertyName);
			if (pSave)
				sstPD.SetValue(pObject, pTextEdit.Text, null);
			else
				pTextEdit.Text = (string)sstPD.GetValue(pObject, null);
		}
		/// <summary>
		/// Lookup edit property exchange (string, DevExpress.XtraEditors.LookupEdit)
		/// </summary>
		/// <param name="pSave">TRUE if exchanging from UI to object</param>
		/// <param name="pLookupEdit">the UI control</param>
		/// <param name="pPropertyName">the name of the object's property to act on</param>
		/// <param name="pObject">the object to read/write from</param>
		public static void DX_StringLookupEdit(bool pSave, LookUpEdit pLookupEdit, string pPropertyName, object pObject)
		{
			PropertyInfo sstPD = pObject.GetType().GetProperty(pPropertyName);
			if (pSave)
				sstPD.SetValue(pObject, Convert.ToString(pLookupEdit.EditValue), null);
			else
				pLookupEdit.EditValue = (string)sstPD.GetValue(pObject, null);
		}
		/// <summary>
		/// Spin edit property exchange (int, DevExpress.XtraEditors.SpinEdit)
		/// </summary>
		/// <param name="pSave">TRUE if exchanging from UI to object</param>
		/// <param name="pSpinEdit">the UI control</param>
		/// <param name="pPropertyName">the name of the object's property to act on</param>
		/// <param name="pObject">the object to read/write from</param>
		public static void DX_IntSpinEdit(bool pSave, SpinEdit pSpinEdit, string pPropertyName, object pObject)
		{
			PropertyInfo sstPD = pObject.GetType().GetProperty(pPropertyName);
			if (pSave)
				sstPD.SetValue(pObject, Convert.ToInt32(pSpinEdit.EditValue), null);
			else
				pSpinEdit.EditValue = (int)sstPD.GetValue(pObject, null);
		}
		/// <summary>
		/// Spin edit property exchange (decimal, DevExpress.XtraEditors.SpinEdit)
		/// </summary>
		/// <param name="pSave">TRUE if exchanging from UI to object</param>
		/// <param name="pSpinEdit">the UI control</param>
		/// <param name="pPropertyName">the name of the object's property to act on</param>
		/// <param name="pObject">the object to read/write from</param>
		public static void DX_DecimalSpinEdit(bool pSave, SpinEdit pSpinEdit, string pPropertyName, object pObject)
		{
			PropertyInfo sstPD = pObject.GetType().GetProperty(pPropertyName);
			if (pSave)
				sstPD.SetValue(pObject, Convert.ToDecimal(pSpinEdit.EditValue), null);
			else
				pSpinEdit.EditValue = (decimal)sstPD.GetValue(pObject, null);
		}
		/// <summary>
		/// Text edit property exchange (int, DevExpress.XtraEditors.TextEdit)
		/// </summary>
		/// <param name="pSave">TRUE if exchanging from UI to object</param>
		/// <param name="pTextEdit">the UI control</param>
		/// <param name="pPropertyName">the name of the object's property to act on</param>
		/// <param name="pObject">the object to read/write from</param>
		public static void DX_IntTextEdit(bool pSave, TextEdit pTextEdit, string pPropertyName, object pObject)
		{
			PropertyInfo intPD = pObject.GetType().GetProperty(pPropertyName);
			if (pSave)
			{
				int si = 0;
				// Text that is not a valid integer, including empty text, is saved as 0 without
				// any error.
				int.TryParse(pTextEdit.Text, out si);
				intPD.SetValue(pObject, si, null);
			}
			else
				pTextEdit.Text = ((int)intPD.GetValue(pObject, null)).ToString();
		}
		/// <summary>
		/// Combo-box edit property exchange (int, DevExpress.XtraEditors.ComboBoxEdit with DropdownItem)
		/// </summary>
		/// <param name="pSave">TRUE if exchanging from UI to object</param>
		/// <param name="pComboBox">the UI control</param>
		/// <param name="pPropertyName">the name of the object's property to act on</param>
		/// <param name="pObject">the object to read/write from</param>
		public static void DX_IntDropdown(bool pSave, ComboBoxEdit pComboBox, string pPropertyName, object pObject)
		{
			PropertyInfo intPD = pObject.GetType().GetProperty(pPropertyName);
			if (pSave)
			{
				// If nothing is selected, the property is left unchanged rather than reset.
				if (pComboBox.SelectedItem != null)
					intPD.SetValue(pObject, ((DropdownItem)pComboBox.SelectedItem).Value, null);
			}
			else
				pComboBox.SelectedIndex = pComboBox.Properties.Items.IndexOf(new DropdownItem("",(int)intPD.GetValue(pObject, null)));
		}
		/// <summary>
		/// Combo-box edit property exchange (string, DevExpress.XtraEditors.ComboBoxEdit with DropdownStringItem)
		/// </summary>
		/// <param name="pSave">TRUE if exchanging from UI to object</param>
		/// <param name="pComboBox">the UI control</param>
		/// <param name="pPropertyName">the name of the object's property to act on</param>
		/// <param name="pObject">the object to read/write from</param>
		public static void DX_StringDropdown(bool pSave, ComboBoxEdit pComboBox, string pPropertyName, object pObject)
		{
			PropertyInfo intPD = pObject.GetType().GetProperty(pPropertyName);
			if (pSave)
			{
				if (pComboBox.SelectedItem != null)
					intPD.SetValue(pObject, ((DropdownStringItem)pComboBox.SelectedItem).Value, null);
			}
			else
				pComboBox.SelectedIndex = pComboBox.Properties.Items.IndexOf(new DropdownStringItem("", (string)intPD.GetValue(pObject, null)));
		}
		/// <summary>
		/// Checkbox edit property exchange (bool, DevExpress.XtraEditors.CheckEdit)
		/// </summary>
		/// <param name="pSave">TRUE if exchanging from UI to object</param>
		/// <param name="pCheckbox">the UI control</param>
		/// <param name="pPropertyName">the name of the object's property to act on</param>
		/// <param name="pObject">the object to read/write from</param>
		public static void DX_BoolCheckbox(bool pSave, CheckEdit pCheckbox, string pPropertyName, object pObject)
		{
			PropertyInfo boolPD = pObject.GetType().GetProperty(pPropertyName);
			if (pSave)
				boolPD.SetValue(pObject, pCheckbox.Checked, null);
			else
				pCheckbox.Checked = (bool)boolPD.GetValue(pObject, null);
		}
		/// <summary>
		/// Radio group edit property exchange (int, DevExpress.XtraEditors.RadioGroup)
		/// </summary>
		/// <param name="pSave">TRUE if exchanging from UI to object</param>
		/// <param name="rbg">the UI control</param>
		/// <param name="pPropertyName">the name of the object's property to act on</param>
		/// <param name="pObject">the object to read/write from</param>
		public static void DX_IntRadioGroup(bool pSave, RadioGroup rbg, string pPropertyName, object pObject)
		{
			PropertyInfo intPD = pObject.GetType().GetProperty(pPropertyName);
			if (pSave)
				intPD.SetValue(pObject, (int)rbg.EditValue, null);
			else
				rbg.EditValue = (int)intPD.GetValue(pObject, null);
		}
		/// <summary>
		/// Date edit property exchange (date ONLY (no time), DevExpress.XtraEditors.DateEdit)
		/// </summary>
		/// <param name="pSave">TRUE if exchanging from UI to object</param>
		/// <param name="pDateEdit">the UI control</param>
		/// <param name="pPropertyName">the name of the object's property to act on</param>
		/// <param name="pObject">the object to read/write from</param>
		public static void DX_DateDateEdit(bool pSave, DateEdit pDateEdit, string pPropertyName, object pObject)
		{
			PropertyInfo DatePD = pObject.GetType().GetProperty(pPropertyName);
			if (pSave)
				DatePD.SetValue(pObject, (pDateEdit.EditValue == null) ? DateTime.MinValue : pDateEdit.DateTime.Date, null);
			else
			{
				// DateTime.MinValue is the "no date" marker and shows as an empty editor,
				// mirroring the save above.
				if (((DateTime)DatePD.GetValue(pObject, null)).Date == DateTime.MinValue)
					pDateEdit.EditValue = null;
				else
					pDateEdit.DateTime = ((DateTime)DatePD.GetValue(pObject, null)).Date;
			}
		}
		/// <summary>
		/// Time property exchange (DateTime, TimeEditDropdown)
		/// </summary>
		/// <param name="pSave">TRUE if exchanging from UI to object</param>
		/// <param name="pTimeEditDropdown">the UI control</param>
		/// <param name="pPropertyName">the name of the object's property to act on</param>
		/// <param name="pObject">the object to read/write from</param>
		public static void DX_TimeTimeEditDropdown(bool pSave, TimeEditDropdown pTimeEditDropdown, string pPropertyName, object pObject)
		{
			PropertyInfo timePD = pObject.GetType().GetProperty(pPropertyName);
			if (pSave)
				timePD.SetValue(pObject, pTimeEditDropdown.Time, null);
			else
				pTimeEditDropdown.Time = (DateTime)timePD.GetValue(pObject, null);
		}
		/// <summary>
		/// Time edit property exchange (DateTime, DevExpress.XtraEditors.TimeEdit)
		/// </summary>
		/// <param name="pSave">TRUE if exchanging from UI to object</param>
		/// <param name="pTimeEdit">the UI control</param>
		/// <param name="pPropertyName">the name of the object's property to act on</param>
		/// <param name="pObject">the object to read/write from</param>
		public static void DX_TimeTimeEdit(bool pSave, TimeEdit pTimeEdit, string pPropertyName, object pObject)
		{
			PropertyInfo timePD = pObject.GetType().GetProperty(pPropertyName);
			if (pSave)
			{
				// An empty time editor is stored as DateTime.MinValue, the same marker used for
				// empty dates.
				if (pTimeEdit.EditValue == null) 
					timePD.SetValue(pObject, DateTime.MinValue, null);
				else
					timePD.SetValue(pObject, pTimeEdit.Time, null);
			}
			else
			{
				if (DateTime.MinValue == (DateTime)timePD.GetValue(pObject, null))
					pTimeEdit.EditValue = null;
				else
					pTimeEdit.Time = (DateTime)timePD.GetValue(pObject, null);
			}
		}
		/// <summary>
		/// The spin edit property exchange (seconds, DevExpress.XtraEditors.SpinEdit with DevExpress.XtraEditors.ComboBoxEdit with DropdownItem)
		/// </summary>
		/// <param name="pSave">TRUE if exchanging from UI to object</param>
		/// <param name="pSpinBox">the spin edit UI control</param>
		/// <param name="pComboBox">the combo edit UI control</param>
		/// <param name="pPropertyName">the name of the object's property to act on</param>
		/// <param name="pObject">the object to read/write from</param>
		public static void DX_TimeDropdown(bool pSave, SpinEdit pSpinBox, ComboBoxEdit pComboBox, string pPropertyName, object pObject)
		{
			PropertyInfo intPD = pObject.GetType().GetProperty(pPropertyName);
			if (pSave)
			{
				int timeVal = 0;
				// Requires a selected item; with no selection the cast throws a
				// NullReferenceException. A value outside the enum leaves timeVal at 0.
				switch ((DropdownTimeOption)((DropdownItem)pComboBox.SelectedItem).Value)
				{
					case DropdownTimeOption.Hours:
						// Stored in seconds. For example, 2 hours is saved as 7200; 1 minute as
						// 60.
						timeVal = ((int)pSpinBox.Value) * 60 * 60;
						break;
					case DropdownTimeOption.Minutes:
						timeVal = ((int)pSpinBox.Value) * 60;
						break;
					case DropdownTimeOption.Seconds:
						timeVal = (int)pSpinBox.Value;
						break;
					case DropdownTimeOption.Other:
						// Other is encoded as a negative number so that loading can tell it apart
						// from a plain seconds value; 5 with Other is saved as -5.
						timeVal = -((int)pSpinBox.Value);
						break;
				}
				intPD.SetValue(pObject, timeVal, null);
			}
			else
			{
				int timeVal = (int)intPD.GetValue(pObject, null);
				// A negative stored value always means Other, and the spin box shows its absolute
				// value.
				if (timeVal < 0)
				{
					pSpinBox.Value = Math.Abs(timeVal);
					pComboBox.SelectedIndex = pComboBox.Properties.Items.IndexOf(new DropdownItem("", (int)DropdownTimeOption.Other));
				}
				else
				{
					// The largest unit that divides evenly is chosen. For example, 7200 shows as 2
					// Hours, 90 shows as 90 Seconds, 120 shows as 2 Minutes, and 0 shows as 0 Hours.
					TimeSpan ts = new TimeSpan(0, 0, timeVal);
					// Any leftover seconds force the Seconds unit, so no time is lost by rounding
					// to minutes or hours.
					if (ts.Seconds > 0)
					{
						pSpinBox.Value = (int)ts.TotalSeconds;
						pComboBox.SelectedIndex = pComboBox.Properties.Items.IndexOf(new DropdownItem("", (int)DropdownTimeOption.Seconds));
					}
					else if (ts.Minutes > 0)
					{
						pSpinBox.Value = (int)ts.TotalMinutes;
						pComboBox.SelectedIndex = pComboBox.Properties.Items.IndexOf(new DropdownItem("", (int)DropdownTimeOption.Minutes));
					}
					else if (ts.TotalHours >= 0)
					{
						pSpinBox.Value = (int)ts.TotalHours;
						pComboBox.SelectedIndex = pComboBox.Properties.Items.IndexOf(new DropdownItem("", (int)DropdownTimeOption.Hours));
					}
				}
			}
		}
	}
}
