using System;
using System.Collections.Generic;
using NorroVio;
using System.Reflection;
using System.Data;

namespace PelviTra
{
	/// <summary>
	/// This is a class for working with a DataBrowserEx for filtering and searching NorroVio.DataEditableItemList types
	/// outside of ADO.  Usually the methods from this class are called within GetData for a lists or array list data set.
	/// The data browser must be formatted according to DataBrowserEx, GetDataParams requirements, and what the derived
	/// DataBrowserExController says the fields are to be.
	/// </summary>
	/// <typeparam name="L">class of the list</typeparam>
	/// <typeparam name="T">class of the item</typeparam>
	public class DataBrowserExObjectListHandler<L, T> where L : DataEditableItemList<T> where T : DataEditableItem
	{
		private DataBrowserExController _Controller = null;

		/// <summary>
		/// Constructor to use for this class
		/// </summary>
		/// <param name="pController">DataBrowserExController that's being used for the object type T</param>
		public DataBrowserExObjectListHandler(DataBrowserExController pController)
		{
			_Controller = pController;
		}
		/// <summary>
		/// Performs the filter/searching
		/// </summary>
		/// <param name="pList">the list of objects/items to filter and search from</param>
		/// <param name="pGDP">the filtering and searching parameters to use</param>
		protected virtual void FilterItemsFromList(List<T> pList, GetDataParams pGDP)
		{
			// An empty SearchFieldName (no search chosen) keeps every item. Any other name must
			// name a public property of T. If it does not, GetProperty returns null and the next
			// line throws.
			if (pGDP.SearchFieldName.Length == 0)
				return;
			PropertyInfo fieldPI = typeof(T).GetProperty(pGDP.SearchFieldName);
			// The date range includes both end days in full. For example, a start of 1 March and
			// an end of 3 March keep items up to 3 March 23:59:59.999, because the end is moved to
			// the next midnight minus one millisecond.
			if (fieldPI.PropertyType == typeof(DateTime))
				pList.RemoveAll(item => Convert.ToDateTime(fieldPI.GetValue(item, null)) < pGDP.SearchFieldDatetimeStart ||
					Convert.ToDateTime(fieldPI.GetValue(item, null)) > pGDP.SearchFieldDatetimeEnd.AddDays(1).AddMilliseconds(-1));
			else
				if (pGDP.SearchFieldValue.Length > 0)
					pList.RemoveAll(item => !Convert.ToString(fieldPI.GetValue(item, null)).ToLower().Contains(pGDP.SearchFieldValue.ToLower()));
		}

		/// <summary>
		/// This function will filter/search the given list according to the given filter params and then populate a DataTable
		/// with columns referenced from DataBrowserExController.Fields, each FieldName of which is a NorroVio.DataEditableItem
		/// property name and then retrieve the field by reflection. Additionally, the DataBrowserExController.Settings.KeyFieldName
		/// is also used to retrieve, and the object.KeyValue is used for fill the item.  Thus, your DataTable fields should be
		/// at least Settings.KeyFieldName and all of the Fields.
		/// </summary>
		/// <param name="pList">list of objects</param>
		/// <param name="pGDP">filtering/searching criteria</param>
		/// <returns>a populated DataTable to return from DataBrowserExController.GetData.</returns>
		public DataTable GetDataTable(L pList, GetDataParams pGDP)
		{
			DataTable dt = new DataTable();
			// One column is created for each browser field, typed after the matching property of
			// T. A field with no matching property fails early with a named exception, before any
			// rows are built.
			foreach (DataBrowserEx.DataBrowserExField bef in _Controller.Fields)
			{
				PropertyInfo pi = typeof(T).GetProperty(bef.FieldName);
				if (pi == null) throw new Exception("Object field " + bef.FieldName + " does not exist.");
				dt.Columns.Add(bef.FieldName, pi.PropertyType);
			}
			// The key column is added as int only when no field already supplies it, so a field
			// with the same name as the key is not duplicated.
			if (!dt.Columns.Contains(_Controller.Settings.KeyFieldName)) dt.Columns.Add(_Controller.Settings.KeyFieldName, typeof(int));
			// Filtering works on a copy, so the caller's list keeps all its items.
			List<T> filterList = new List<T>(pList);
			FilterItemsFromList(filterList, pGDP);
			foreach (T obj in filterList)
			{
				DataRow dr = dt.NewRow();
				foreach (DataBrowserEx.DataBrowserExField bef in _Controller.Fields)
					dr[bef.FieldName] = typeof(T).GetProperty(bef.FieldName).GetValue(obj, null);
				// The key column is always filled from KeyValue, overriding any value a same-named
				// field wrote just above.
				dr[_Controller.Settings.KeyFieldName] = obj.KeyValue;
				dt.Rows.Add(dr);
			}
			return dt;
		}
	}
}
