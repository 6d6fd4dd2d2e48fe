using System;
using System.Collections.Generic;

namespace PelviTra
{
	/// <summary>
	/// Use this class to return a list of fields for the data browser grid.  It is a class, as opposed to a list, so
	/// that it can retain its own simple methods.
	/// </summary>
	public class DataBrowserFieldList : List<DataBrowserEx.DataBrowserExField>
	{
		/// <summary>
		/// Finds the field with the given name, case insensitive
		/// </summary>
		/// <param name="pFieldName">the name to search on</param>
		/// <returns>the matching field, or null if none is found</returns>
		public DataBrowserEx.DataBrowserExField GetFieldByName(string pFieldName)
		{
			// Both sides are lowercased and trimmed, so " Name " matches "name". A field with a
			// null FieldName, or a null argument, throws here.
			return Find(f => f.FieldName.ToLower().Trim() == pFieldName.ToLower().Trim());
		}
	}
}
