/*
 * Provides a base for records that save themselves through a DAL, and a list type that keeps a
 * DataTable in step with its items. A subclass supplies its key, its field values as a
 * DataFieldList and its DAL, then calls CoreSave, CoreDelete or GetByIDCore. These build
 * parameterised INSERT, UPDATE, DELETE or SELECT text from table and field names, and each opens
 * and disposes its own connection. DataEditableItemList looks items up by KeyValue and mirrors
 * them into table rows through reflection over public properties.
 */
namespace NorroVio
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;

    [Serializable()]
    public class DataEditableItem
    {
        /// <summary>
        /// The base answers false, so CoreSave updates unless a subclass reports the item as new.
        /// </summary>
        public virtual bool New
        {
            get { return false; }
        }

        public virtual int KeyValue
        {
            get { throw new NotImplementedException(); }
        }

        public virtual void GetFieldValues(DataFieldList pFieldValues)
        {
            throw new NotImplementedException();
        }

        public virtual void Save()
        {
            throw new NotImplementedException();
        }

        public virtual void Delete()
        {
            throw new NotImplementedException();
        }

        public virtual DAL GetDB()
        {
            throw new NotImplementedException();
        }

        protected virtual int CoreSave(string pTableName, string pKeyFieldName, int pKeyFieldValue)
        {
            int output = pKeyFieldValue;
            DataFieldList FieldValues = new DataFieldList();
            this.GetFieldValues(FieldValues);

            using (DALConnection conn = this.GetDB().ConnectDB())
            {
                using (DALCommand cmd = conn.CreateCommand())
                {
                    // Bound on both paths, though only the UPDATE text refers to it.
                    cmd.AddParamWithValue("@" + pKeyFieldName, pKeyFieldValue);
                    System.Text.StringBuilder strFieldNames = new System.Text.StringBuilder("");
                    System.Text.StringBuilder strParamNames = new System.Text.StringBuilder("");
                    System.Text.StringBuilder settings = new System.Text.StringBuilder("");
                    foreach (string pName in FieldValues.Keys)
                    {
                        strFieldNames.Append("," + pName);
                        strParamNames.Append(",@" + pName);
                        settings.Append(String.Format(",{0}=@{0}", pName));
                        cmd.AddParamWithValue("@" + pName, FieldValues[pName]);
                    }
                    strFieldNames.Remove(0, 1);
                    strParamNames.Remove(0, 1);
                    settings.Remove(0, 1);

                    if (this.New)
                    {
                        cmd.CommandText = "INSERT INTO " + pTableName + " (" + strFieldNames.ToString() + ") VALUES(" + strParamNames.ToString() + ")";
                        cmd.ExecuteNonQuery();
                        // Read on the same connection right after the insert, as a per-connection
                        // last id such as SQLite's last_insert_rowid requires.
                        output = cmd.GetLastID();
                    }
                    else
                    {
                        cmd.CommandText = String.Format("UPDATE {0} SET {1} WHERE {2}=@{2}", pTableName, settings.ToString(), pKeyFieldName);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// The key column is always iID, whatever the table. T needs a public constructor that
        /// takes a DALDataReader positioned on the row. When no row matches, the result is null.
        /// </summary>
        protected static T GetByIDCore<T>(DAL pDAL, string pTableName, int pID) where T : DataEditableItem
        {
            using (DALConnection conn = pDAL.ConnectDB())
            {
                using (DALCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM " + pTableName + " WHERE iID=@iID";
                    cmd.AddParamWithValue("@iID", pID);
                    using (DALDataReader rs = cmd.ExecuteReader())
                    {
                        if (rs.Read())
                        {
                            // Built while the reader is still open, so the constructor can read
                            // columns; any reader it keeps is disposed on return.
                            return (T)typeof(T).GetConstructor(new Type[] { typeof(DALDataReader) }).Invoke(new object[] { rs });
                        }
                    }
                }
            }
            return null;
        }

        protected void CoreDelete(string pTableName, string pKeyFieldName, int pKeyFieldValue)
        {
            using (DALConnection conn = GetDB().ConnectDB())
            {
                using (DALCommand cmd = conn.CreateCommand())
                {
                    cmd.AddParamWithValue("@" + pKeyFieldName, pKeyFieldValue);
                    cmd.CommandText = String.Format("DELETE FROM {0} WHERE {1}=@{1}", pTableName, pKeyFieldName);
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }

    public class DataEditableItemList<T> : List<T> where T : DataEditableItem
    {
        public virtual DataEditableItem New()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Linear scan by KeyValue, so the cost grows with the length of the list.
        /// </summary>
        public bool ContainsKey(int pKey)
        {
            foreach (DataEditableItem dei in this)
            {
                if (dei.KeyValue == pKey)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first item with the key, or null if none has it.
        /// </summary>
        public DataEditableItem GetAtKey(int pKey)
        {
            foreach (DataEditableItem dei in this)
            {
                if (dei.KeyValue == pKey)
                {
                    return dei;
                }
            }
            return null;
        }

        public void RemoveAtKey(int pKey)
        {
            // Removes every item with the key, not only the first.
            this.RemoveAll(dei => dei.KeyValue == pKey);
        }

        /// <summary>
        /// Brings pTable in line with the list. Rows whose item is gone are removed, rows for kept
        /// items are refreshed in place, and new items get new rows. The table needs an object
        /// column holding each row's item, and every other column name must be a public property of
        /// the first item's type, or the lookup throws KeyNotFoundException. Two rows with the same
        /// item key make Rows.Add throw.
        /// </summary>
        public virtual void UpdateTable(DataTable pTable)
        {
            List<DataRow> RemoveRows = new List<DataRow>();
            Dictionary<int, DataRow> Rows = new Dictionary<int, DataRow>();

            foreach (DataRow dr in pTable.Rows)
            {
                if (this.ContainsKey(((DataEditableItem)dr["object"]).KeyValue))
                {
                    Rows.Add(((DataEditableItem)dr["object"]).KeyValue, dr);
                }
                else
                {
                    RemoveRows.Add(dr);
                }
            }
            // Rows are removed after the scan because the row collection cannot change while it is
            // being enumerated.
            foreach (DataRow dr in RemoveRows)
            {
                pTable.Rows.Remove(dr);
            }

            int iRow = -1;
            Dictionary<string, PropertyInfo> PropertiesByName = new Dictionary<string, PropertyInfo>();
            // Properties come from the first item only, so every item is read as that type; an
            // empty list skips this step and only removes rows.
            if (this.Count > 0)
            {
                foreach (PropertyInfo p in this[0].GetType().GetProperties())
                {
                    PropertiesByName.Add(p.Name, p);
                }
            }
            foreach (DataEditableItem dei in this)
            {
                if (Rows.ContainsKey(dei.KeyValue))
                {
                    DataRow dr = Rows[dei.KeyValue];
                    // Keeps the position of the last handled item, so the next new item is placed
                    // after it. For example, list keys 3, 7, 9 with rows for 3 and 9 put 7 right
                    // after the row for 3.
                    iRow = pTable.Rows.IndexOf(dr);

                    foreach (DataColumn dc in pTable.Columns)
                    {
                        if ("object" == dc.ColumnName)
                        {
                            dr["object"] = dei;
                        }
                        else
                        {
                            dr[dc] = PropertiesByName[dc.ColumnName].GetValue(dei, null);
                        }
                    }
                }
                else
                {
                    ArrayList ar = new ArrayList();
                    foreach (DataColumn dc in pTable.Columns)
                    {
                        if ("object" == dc.ColumnName)
                        {
                            ar.Add(dei);
                        }
                        else
                        {
                            ar.Add(PropertiesByName[dc.ColumnName].GetValue(dei, null));
                        }
                    }
                    DataRow dr = pTable.NewRow();
                    dr.ItemArray = ar.ToArray();
                    // A new item goes right after the previously handled item's row; for the first
                    // item that is row 0.
                    pTable.Rows.InsertAt(dr, iRow + 1);
                    iRow = pTable.Rows.IndexOf(dr);
                }
            }
        }
    }

    /// <summary>
    /// Maps field names to values; GetFieldValues fills it, and CoreSave turns each key into a
    /// column name and an @-parameter.
    /// </summary>
    public class DataFieldList : Dictionary<string, Object>
    {

    }
}
