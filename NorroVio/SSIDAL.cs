/*
 * Provides a database-neutral layer over ADO.NET: DAL subclasses supply the connection and
 * dialect-specific SQL, while DALConnection and DALCommand wrap the provider objects and send
 * every command text through the owning DAL's SanitizeQuery. DALDataReader and DALScalar give
 * reads that fall back to defaults for null values. DAL.UpdateDatabase brings a database up to an
 * XML schema of /db/table elements with field and index children by creating missing tables,
 * columns and indexes. DALImportExport uses the same schema to copy table contents from one DAL to
 * another inside a transaction, raising progress events. Commands hold the DALLock returned by
 * Lock while executing; the base DAL's lock wraps no mutex.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data.Common;
using System.Data;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;

namespace NorroVio
{
	public class DAL
	{
        /// <summary>
        /// Dialect that SanitizeQuery uses for row-limit clauses.
        /// </summary>
        protected DALUtil.TopLimitOutput TopLimit                   = DALUtil.TopLimitOutput.TopFormatted;
        /// <summary>
        /// When false, AlterTable issues one ALTER TABLE per missing column instead of one combined
        /// statement.
        /// </summary>
        protected bool bMultipleColumnsInAlterStatement             = true;
		public bool bPooling                                        = true;
        public string strSchemaXML                                  = "";
        /// <summary>
        /// When true, the whole UpdateDatabase run is wrapped in the dialect's begin and end
        /// transaction commands; it stays false unless a subclass sets it.
        /// </summary>
        protected bool bUpdateDBInsideTransaction                   = false;
        /// <summary>
        /// Raised by StartExclusiveDataOperation and EndExclusiveDataOperation, which
        /// DALImportExport calls around each copy, so subscribers learn when a bulk copy starts and
        /// ends.
        /// </summary>
        public event EventHandler BeforeExclusiveDataOperation;
        public event EventHandler AfterExclusiveDataOperation;
	
		/// <summary>
		/// Subclasses override this and the other members that throw NotImplementedException; the
		/// base supplies only the shared schema and command logic.
		/// </summary>
		virtual public DALConnection ConnectDB()
		{
            throw (new NotImplementedException());
		}

        virtual public bool TableExists(string pTableName, DALConnection pConn)
		{
            throw (new NotImplementedException());
		}

        virtual public bool FieldExists(string pTableName, string pFieldName, DALConnection pConn)
		{
            throw (new NotImplementedException());
		}

        virtual public bool IndexExists(string pTableName, string pIndexName, DALConnection pConn)
        {
            throw(new NotImplementedException());
        }

        virtual public string MakeFieldSpec(System.Xml.XmlElement xmlFieldSpec)
		{
            throw (new NotImplementedException());
		}

        virtual public string GetLastIDCommand()
        {
            throw (new NotImplementedException());
        }

        virtual public string GetBeginTransactionCommand()
        {
            throw(new NotImplementedException());
        }

        virtual public string GetEndTransactionCommand()
        {
            throw(new NotImplementedException());
        }

        virtual public int GetUserTableCount(DALConnection pConn)
        {
            throw(new NotImplementedException());
        }

        virtual public string GetBackupFilePath(string pDirectory)
        {
            throw (new NotImplementedException());
        }

        virtual public void SetIdentityInsert(DALCommand pCmd, string pTable, bool pSetting)
        {
            // Intentionally blank.  SQL Server and MSAccess need this, but not SQLite
        }

        public void StartExclusiveDataOperation()
        {
            if (BeforeExclusiveDataOperation != null)
            {
                BeforeExclusiveDataOperation(this, new EventArgs());
            }
        }

        public void EndExclusiveDataOperation()
        {
            if (AfterExclusiveDataOperation != null)
            {
                AfterExclusiveDataOperation(this, new EventArgs());
            }
        }

        virtual public DbDataAdapter CreateDataAdapter(DALCommand pCmd)
        {
            throw (new NotImplementedException());
        }

        /// <summary>
        /// The base lock wraps no mutex, so disposing it does nothing; a subclass may return one
        /// that holds a mutex, and every DALCommand execution runs under it.
        /// </summary>
        virtual public DALLock Lock()
        {
            return (new DALLock(null));
        }

		/// <summary>
		/// Returns an empty string on success or the message of a DbException; an XML parse error
		/// or any other exception is not caught and reaches the caller.
		/// </summary>
		virtual public string UpdateDatabase(string xmlSchema, bool pUpdateExistingTablesOnly = false)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xmlSchema);

				using (DALConnection conn = ConnectDB())
				{
                    // On an empty database every schema table is created without a TableExists
                    // query.
                    bool bEmptyDatabase = ((0 == GetUserTableCount(conn)));

                    if (bUpdateDBInsideTransaction)
                    {
                        // The begin and end texts come from the subclass, for example BEGIN
                        // TRANSACTION and COMMIT for SQL Server.
                        conn.QuickExec(GetBeginTransactionCommand());
                    }

                    foreach (XmlElement xmlTable in doc.SelectNodes("/db/table"))
                    {
                        bool bUpdateRemainingItems = true;
                        string strTableName = xmlTable.GetAttribute("name");
                        // With pUpdateExistingTablesOnly, a missing table is skipped together with
                        // its indexes; existing tables are only extended, never changed or
                        // dropped.
                        if (bEmptyDatabase || !TableExists(strTableName, conn))
                        {
                            if (pUpdateExistingTablesOnly)
                            {
                                bUpdateRemainingItems = false;
                            }
                            else
                            {
                                CreateTable(xmlTable, conn);
                            }
                        }
                        else
                        {
                            AlterTable(xmlTable, conn);
                        }

                        if (!bUpdateRemainingItems)
                        {
                            continue;
                        }

                        // indexes
                        foreach (XmlElement xmlIndex in xmlTable.SelectNodes("index"))
                        {
                            // Indexes are checked by name only, so an index whose columns changed
                            // in the schema is left as it is.
                            if (!IndexExists(strTableName, xmlIndex.GetAttribute("name"), conn))
                            {
                                CreateIndex(xmlTable, xmlIndex, conn);
                            }
                        }
                    }

                    if (bUpdateDBInsideTransaction)
                    {
                        conn.QuickExec(GetEndTransactionCommand());
                    }
				}
			}
			catch (DbException e)
			{
				return e.Message;
			}

			return "";
		}

        /// <summary>
        /// Every DALCommand.CommandText assignment passes through here, which rewrites TOP or LIMIT
        /// clauses into this DAL's dialect.
        /// </summary>
        virtual public string SanitizeQuery(string pQuery)
        {
            return (DALUtil.TopLimitParse(pQuery, TopLimit));
        }

        virtual public void CreateIndex(XmlElement xmlTable, XmlElement xmlIndex, DALConnection  conn)
		{
            using (DALCommand cmd = conn.CreateCommand())
            {
                // The index's "on" attribute is inserted as it stands, so it can list several
                // comma-separated columns.
                cmd.CommandText = string.Format("CREATE INDEX {0} ON {1}({2})",
                    xmlIndex.GetAttribute("name"),
                    xmlTable.GetAttribute("name"),
                    xmlIndex.GetAttribute("on"));
                cmd.ExecuteNonQuery();
            }
		}

        virtual public void CreateTable(XmlElement xmlTable, DALConnection conn)
		{
			string strTableName = xmlTable.GetAttribute("name");
			// The capacity is sized from the table's XML as a rough estimate of the generated
			// column list.
			StringBuilder sbFieldSpec = new StringBuilder(xmlTable.OuterXml.Length);
			
			foreach(XmlElement xmlField in xmlTable.SelectNodes("field"))
			{
				sbFieldSpec.Append(MakeFieldSpec(xmlField) + ", ");
			}
			if (sbFieldSpec.Length > 0)
			{
				// Drops the trailing ", " after the last column; a table element with no field
				// children creates nothing.
				sbFieldSpec.Length -= 2;

                using (DALCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "CREATE TABLE " + strTableName + " (" + sbFieldSpec.ToString() + ")";
                    cmd.ExecuteNonQuery();
                }
			}
		}

        virtual public void AlterTable(XmlElement xmlTable, DALConnection conn)
		{
			string strTableName = xmlTable.GetAttribute("name");
            string strMultipleColumnAlter = "";

			foreach(XmlElement xmlField in xmlTable.SelectNodes("field"))
			{
				// A column that already exists is left untouched, even if its type or nullability
				// differs from the schema.
				if (FieldExists(strTableName, xmlField.GetAttribute("name"), conn))
				{
					// field spec already exist in the table
				}
				else if (bMultipleColumnsInAlterStatement)
                {
                    strMultipleColumnAlter += MakeFieldSpec(xmlField) + ", ";
                }
                else
                {
                    using (DALCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "ALTER TABLE " + strTableName + " ADD " + MakeFieldSpec(xmlField);
                        cmd.ExecuteNonQuery();
                    }
                }
            }

            if (bMultipleColumnsInAlterStatement && strMultipleColumnAlter.Length > 0)
            {
                // Strips the final ", ", so missing columns a and b become "ALTER TABLE T ADD
                // <spec a>, <spec b>".
                strMultipleColumnAlter = strMultipleColumnAlter.Substring(0, strMultipleColumnAlter.Length - 2);
                using (DALCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "ALTER TABLE " + strTableName + " ADD " + strMultipleColumnAlter;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        virtual public void DropField(string strTable, string strField, DALConnection conn)
        {
            // Dropping a column that is not there does nothing instead of raising an error.
            if (FieldExists(strTable, strField, conn))
            {
                using (DALCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "ALTER TABLE " + strTable + " DROP COLUMN " + strField;
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }

    //----------------------------------------------------------------------------------------------------------

    public class DALCommand : IDisposable
    {
        /// <summary>
        /// Gives the command access to the owning DAL for sanitizing, locking and adapter creation.
        /// </summary>
        DALConnection _conn = null;

        public DbCommand cmd                                        = null;

        public string CommandText
        {
            get
            {
                return (cmd.CommandText);
            }
            set
            {
                // Reading the property back returns the rewritten text, not the value assigned.
                cmd.CommandText = _conn.dal.SanitizeQuery(value);
            }
        }

        public DALCommand(DbCommand pCmd, DALConnection pConn)
        {
            cmd = pCmd;
            // Allows each statement up to 300 seconds before the provider times it out.
            cmd.CommandTimeout = 300;
            _conn = pConn;
        }

        public void Dispose()
        {
            cmd.Dispose();
        }

        public void ClearParams()
        {
            cmd.Parameters.Clear();
        }

        /// <summary>
        /// Reuses an existing parameter of that name, so a command run in a loop only updates
        /// values; AddParamWithValue alone would add a second parameter with the same name.
        /// </summary>
        public void SetParamValue(string strName, Object value)
        {
            if (cmd.Parameters.Contains((strName)))
            {
                cmd.Parameters[strName].Value = value;
            }
            else
            {
                AddParamWithValue(strName, value);
            }
        }

        public void AddParamWithValue(string strName, Object value)
        {
            // The provider infers the parameter type from the value.
            DbParameter p = cmd.CreateParameter();
            p.ParameterName = strName;
            p.Value = value;
            cmd.Parameters.Add(p);
        }

        public void ExecuteNonQuery()
        {
            // The lock is held only for the duration of the call.
            using (_conn.dal.Lock())
            {
                cmd.ExecuteNonQuery();
            }
        }

        public int GetLastID()
        {
            // Assigns cmd.CommandText directly, bypassing SanitizeQuery, and discards the previous
            // text and parameters, so the command must be set up again before reuse.
            cmd.CommandText = _conn.dal.GetLastIDCommand();
            cmd.Parameters.Clear();
            return (ExecuteScalarInt32());
        }

        public DALScalar ExecuteScalar()
        {
            using (_conn.dal.Lock())
            {
                // ADO.NET returns null when the query yields no rows, which DALScalar reports as
                // not existing and as 0, "" or false.
                return (new DALScalar(cmd.ExecuteScalar()));
            }
        }

        public bool ExecuteScalarExists()
        {
            return (ExecuteScalar().Exists);
        }

        public bool ExecuteScalarBool()
        {
            return (ExecuteScalar().ValueBool);
        }

        public int ExecuteScalarInt32()
        {
            return (ExecuteScalar().ValueInt32);
        }

        public string ExecuteScalarString()
        {
            return (ExecuteScalar().ValueString);
        }

        public DateTime ExecuteScalarDateTime()
        {
            return (ExecuteScalar().ValueDateTime);
        }

        public DALDataReader ExecuteReader()
        {
            // Unlike the other execute methods, the lock stays held until the returned reader is
            // disposed, so callers must dispose it promptly.
            DALLock dalLock = _conn.dal.Lock();
            return (new DALDataReader(cmd.ExecuteReader(), dalLock));
        }

        public DataTable ExecuteDataTable()
        {
            DataTable dt = new DataTable();
            // Fills through the DAL's provider-specific adapter, using the command's current text
            // and parameters.
            using (DbDataAdapter dataAdapter = _conn.dal.CreateDataAdapter(this))
            {
                dataAdapter.Fill(dt);
            }
            return (dt);
        }
    }

    //----------------------------------------------------------------------------------------------------------

    public class DALConnection : IDisposable
    {
        public DbConnection conn                                    = null;
        public DAL dal                                              = null;

        public DALConnection(DbConnection pConn, DAL pDal)
        {
            conn = pConn;
            dal = pDal;
        }

        public DALCommand CreateCommand()
        {
            return (new DALCommand(conn.CreateCommand(), this));
        }

        /// <summary>
        /// Runs one statement without parameters, with the same sanitizing and locking as any
        /// DALCommand.
        /// </summary>
        public void QuickExec(string pSQL)
        {
            using (DALCommand cmd = CreateCommand())
            {
                cmd.CommandText = pSQL;
                cmd.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            // Disposing the wrapper closes the underlying connection, so commands created from it
            // can no longer run.
            conn.Close();
            conn.Dispose();
        }
    }

    //----------------------------------------------------------------------------------------------------------

    public class DALDataReader : IDisposable
    {
        public DbDataReader reader                                  = null;

        /// <summary>
        /// Reports whether the result has any rows without advancing the reader.
        /// </summary>
        public bool HasRows                                         { get => reader.HasRows; }

        protected DALLock _dalLock = null;
        
        public DALDataReader(DbDataReader pReader, DALLock pDalLock)
        {
            reader = pReader;
            _dalLock = pDalLock;
        }

        public void Dispose()
        {
            // The reader is closed before the lock taken by DALCommand.ExecuteReader is released,
            // so a subclass mutex stays held until the result is closed.
            reader.Close();
            reader.Dispose();

            if(_dalLock != null)
            {
                _dalLock.Dispose();
            }
        }

        public bool Read()
        {
            return (reader.Read());
        }

        public string GetString(string pFieldName)
        {
            // A DB null reads as "" instead of throwing, and the column is looked up by name on
            // each call.
            return(reader.IsDBNull(reader.GetOrdinal(pFieldName)) ? "" : reader.GetString(reader.GetOrdinal(pFieldName)));
        }

        /// <summary>
        /// Unlike GetString and GetDateTime, these typed getters do no null check.
        /// </summary>
        public int GetInt32(string pFieldName)
        {
            return (reader.GetInt32(reader.GetOrdinal(pFieldName)));
        }

        public decimal GetDecimal(string pFieldName)
        {
            return (reader.GetDecimal(reader.GetOrdinal(pFieldName)));
        }

        public Boolean GetBoolean(string pFieldName)
        {
            return (reader.GetBoolean(reader.GetOrdinal(pFieldName)));
        }

        public DateTime GetDateTime(string pFieldName)
        {
            // A DB null reads as DateTime.MinValue, the same value DALScalar and CopyTable use for
            // a missing date.
            if(IsDBNull(pFieldName))
            {
                return(DateTime.MinValue);
            }
            return (reader.GetDateTime(reader.GetOrdinal(pFieldName)));
        }

        public bool IsDBNull(string pFieldName)
        {
            return (reader.IsDBNull(reader.GetOrdinal(pFieldName)));
        }
    }

    //----------------------------------------------------------------------------------------------------------

    public class DALImportExport
    {
        /// <summary>
        /// Carries the table name, the number of rows copied so far and the table's total; the
        /// first event for a table is sent as 0 of 1.
        /// </summary>
        public class TableCopyProgressEventArgs : System.EventArgs
        {
            public string strTableName = "";
            public int iRowCount = 0;
            public int iTotalCount = 0;

            public TableCopyProgressEventArgs(string pTableName, int pRowCount, int pTotalCount)
            {
                strTableName = pTableName;
                iRowCount = pRowCount;
                iTotalCount = pTotalCount;
            }
        }

        /// <summary>
        /// Source of the rows in the copy methods.
        /// </summary>
        private DAL _FromDAL = null;
        /// <summary>
        /// Destination whose tables are emptied and refilled.
        /// </summary>
        private DAL _ToDAL = null;
        private XmlDocument _xmlSchema = new XmlDocument();

        public delegate void TableCopyProgressEventHandler(object sender, TableCopyProgressEventArgs e);
        public event TableCopyProgressEventHandler OnTableCopyProgress;

        /// <summary>
        /// The schema is parsed once here, so an invalid schema throws from the constructor.
        /// </summary>
        public DALImportExport(DAL pFrom, DAL pTo, string pSchema)
        {
            _FromDAL = pFrom;
            _ToDAL = pTo;
            _xmlSchema.LoadXml(pSchema);
        }

        public string UpdateFromWithSchema(bool pExistingFilesOnly = false)
        {
            // Both update methods pass the stored schema to UpdateDatabase, so each returns "" on
            // success or a database error message.
            return _FromDAL.UpdateDatabase(_xmlSchema.OuterXml, pExistingFilesOnly);
        }

        public string UpdateToWithSchema(bool pExistingFilesOnly = false)
        {
            return _ToDAL.UpdateDatabase(_xmlSchema.OuterXml, pExistingFilesOnly);
        }

        private XmlElement GetXMLTableEntry(string pTableName)
        {
            // The table name is placed inside an XPath predicate; a name not in the schema yields
            // null.
            return ((XmlElement)(_xmlSchema.SelectSingleNode("/db/table[@name='" + pTableName + "']")));
        }

        public int CountRowsForAllTables()
        {
            int iRows = 0;

            using (DALConnection fromConn = _FromDAL.ConnectDB())
            {
                using (DALCommand fromCmd = fromConn.CreateCommand())
                {
                    // One command is reused for every table, and tables missing from the source
                    // add nothing; tables with 10 and 25 rows give 35.
                    foreach(XmlElement xmlTable in _xmlSchema.SelectNodes("/db/table"))
                    {
                        string strTableName = xmlTable.GetAttribute("name");
                        if(_FromDAL.TableExists(strTableName, fromConn))
                        {
                            fromCmd.CommandText = "SELECT COUNT(*) FROM " + strTableName;
                            iRows += fromCmd.ExecuteScalarInt32();
                        }
                    }
                }
            }

            return (iRows);
        }

        public void CopyAllTables()
        {
            // Both DALs are notified before the copy and, through finally, after it, even when a
            // table copy throws.
            _FromDAL.StartExclusiveDataOperation();
            _ToDAL.StartExclusiveDataOperation();

            try
            {
                // Tables are copied in schema order.
                foreach (XmlElement xmlTable in _xmlSchema.SelectNodes("/db/table"))
                {
                    CopyTable(xmlTable.GetAttribute("name"));
                }
            }
            finally
            {
                _FromDAL.EndExclusiveDataOperation();
                _ToDAL.EndExclusiveDataOperation();
            }
        }

        public void CopyOneTable(string pTableName)
        {
            _FromDAL.StartExclusiveDataOperation();
            _ToDAL.StartExclusiveDataOperation();
            try
            {
                CopyTable(pTableName);
            }
            finally
            {
                _FromDAL.EndExclusiveDataOperation();
                _ToDAL.EndExclusiveDataOperation();
            }
        }

        private void CopyTable(string pTableName)
        {
            // get the xml table entry
            XmlElement xmlTable = GetXMLTableEntry(pTableName);
            // A table absent from the schema is an error, while a table missing from either
            // database is skipped without notice below.
            if (null == xmlTable)
            {
                throw (new Exception("Table does not exist in schema!"));
            }

            // establish connections to each database
            using (DALConnection fromConn = _FromDAL.ConnectDB())
            {
                using (DALConnection toConn = _ToDAL.ConnectDB())
                {
                    using (DALCommand fromCmd = fromConn.CreateCommand())
                    {
                        using (DALCommand toCmd = toConn.CreateCommand())
                        {
                            // Both existence checks run before any event or write, so a skipped
                            // table produces no progress event.
                            if (false == _ToDAL.TableExists(pTableName, toConn))
                            {
                                return;
                            }

                            if (false == _FromDAL.TableExists(pTableName, fromConn))
                            {
                                return;
                            }

                            if (OnTableCopyProgress != null)
                            {
                                OnTableCopyProgress(this, new TableCopyProgressEventArgs(pTableName, 0, 1));
                            }
                                                        
                            // get row count
                            fromCmd.CommandText = "SELECT COUNT(*) FROM " + pTableName;
                            // The count only feeds progress events; the copy itself walks the
                            // loaded rows.
                            int iRows = fromCmd.ExecuteScalarInt32();

                            // build insert statement
                            string strIdentityField = "";
                            List<string> lstFields = new List<string>();
                            List<string> lstFieldParams = new List<string>();

                            foreach(XmlElement xmlField in xmlTable.SelectNodes("field"))
                            {
                                // The last field whose type contains "identity", in any case, is
                                // taken as the identity column.
                                if(xmlField.GetAttribute("type").ToLower().Contains("identity"))
                                {
                                    strIdentityField = xmlField.GetAttribute("name");
                                }
                                lstFields.Add(xmlField.GetAttribute("name"));
                                lstFieldParams.Add(string.Format("@{0}", xmlField.GetAttribute("name")));
                            }

                            if (false == string.IsNullOrEmpty(strIdentityField))
                            {
                                // Switched on before the transaction and off after the commit, so
                                // explicit identity values from the source are inserted as they
                                // are.
                                _ToDAL.SetIdentityInsert(toCmd, pTableName, true);
                            }

                            // transaction
                            toCmd.CommandText = _ToDAL.GetBeginTransactionCommand();
                            // The transaction starts on the same command and connection that run
                            // the inserts.
                            toCmd.ExecuteNonQuery();

                            // purge destination table inside the transaction, so a failed copy keeps its rows
                            toCmd.CommandText = "DELETE FROM " + pTableName;
                            toCmd.ExecuteNonQuery();

                            // The column list comes from the schema, not from the source table, so
                            // every schema field must exist in the source rows.
                            toCmd.CommandText = string.Format("INSERT INTO {0} ({1}) VALUES({2})",
                                pTableName,
                                string.Join(",", lstFields.ToArray()),
                                string.Join(",", lstFieldParams.ToArray()));

                            fromCmd.CommandText = "SELECT * FROM " + pTableName;
                            // The whole source table is loaded into memory before any insert;
                            // SELECT * reads every column, but only the schema's fields are
                            // copied.
                            DataTable dt = fromCmd.ExecuteDataTable();
                            int iCurRow = 0;
                            foreach(DataRow dr in dt.Rows)
                            {
                                // Parameters are rebuilt for each row in schema order, named "@"
                                // plus the field name.
                                toCmd.ClearParams();
                                foreach (string strFieldName in lstFields)
                                {
                                    // DateTime.MinValue is written as NULL, matching what
                                    // DALDataReader.GetDateTime and DALScalar return for a null
                                    // date.
                                    if (System.DBNull.Value == dr[strFieldName] ||
                                        (typeof(DateTime) == dt.Columns[strFieldName].DataType && DateTime.MinValue == ((DateTime)dr[strFieldName])))
                                    {
                                        toCmd.AddParamWithValue("@" + strFieldName, System.DBNull.Value);
                                    }
                                    else
                                    {
                                        toCmd.AddParamWithValue("@" + strFieldName, dr[strFieldName]);
                                    }
                                }

                                toCmd.ExecuteNonQuery();

                                ++iCurRow;
                                // Progress fires every 1000 rows: with 2500 rows the events report
                                // 1000 and 2000 of 2500, and no event marks the final row.
                                if(OnTableCopyProgress != null && (0 == iCurRow % 1000))
                                {
                                    OnTableCopyProgress(this, new TableCopyProgressEventArgs(pTableName, iCurRow, iRows));
                                }
                            }

                            toCmd.CommandText = _ToDAL.GetEndTransactionCommand();
                            // Clears the parameters left from the last insert before the commit
                            // statement runs.
                            toCmd.ClearParams();
                            toCmd.ExecuteNonQuery();

                            if (false == string.IsNullOrEmpty(strIdentityField))
                            {
                                _ToDAL.SetIdentityInsert(toCmd, pTableName, false);
                            }
                        }
                    }
                }
            }
        }
    }

    //----------------------------------------------------------------------------------------------------------

    public class DALLock : IDisposable
    {
        /// <summary>
        /// Null when no mutex guards the DAL.
        /// </summary>
        protected Mutex _Mutex = null;

        public DALLock(Mutex pMutex)
        {
            _Mutex = pMutex;
        }

        public void Dispose()
        {
            if(_Mutex != null)
            {
                // ReleaseMutex requires the disposing thread to own the mutex, so whoever builds a
                // DALLock with a mutex must already hold it on that thread.
                _Mutex.ReleaseMutex();
            }
        }
    }

    //----------------------------------------------------------------------------------------------------------

    public class DALScalar
    {
        public object ScalarReturn                                  = null;

        /// <summary>
        /// Null means the query returned no row: Exists is false and the values fall back to 0, "",
        /// false or DateTime.MinValue; ValueDateTime also maps DBNull to MinValue.
        /// </summary>
        public bool Exists                                          { get => (null != ScalarReturn); }
        public int ValueInt32                                       { get => (null != ScalarReturn ? Convert.ToInt32(ScalarReturn) : 0); }
        public string ValueString                                   { get => (null == ScalarReturn ? "" : Convert.ToString(ScalarReturn)); }
        /// <summary>
        /// Any positive number reads as true, so 0 and negative values read as false.
        /// </summary>
        public bool ValueBool                                       { get => (null != ScalarReturn && 0 < Convert.ToInt32(ScalarReturn)); }
        public DateTime ValueDateTime                               { get => (null == ScalarReturn || System.DBNull.Value == ScalarReturn ? DateTime.MinValue : Convert.ToDateTime(ScalarReturn)); }

        public DALScalar(object obj)
        {
            ScalarReturn = obj;
        }
    }

    //----------------------------------------------------------------------------------------------------------

    public static class DALUtil
    {
        public enum TopLimitOutput
        {
            /// <summary>
            /// TopFormatted places the limit as "SELECT TOP n", LimitFormatted as a trailing "LIMIT
            /// n".
            /// </summary>
            TopFormatted                                            = 0,
            LimitFormatted                                          = 1
        }

        /// <summary>
        /// A rewrite is triggered only by upper-case " LIMIT " or " TOP " with surrounding spaces,
        /// and only a SELECT at the very start of the text or of a parenthesized section is
        /// changed. Example: "SELECT a FROM t LIMIT 5" becomes "SELECT TOP 5 a FROM t" in
        /// TopFormatted and converts back in LimitFormatted.
        /// </summary>
        public static string TopLimitParse(string strInput, TopLimitOutput OutputFormat)
        {
            string strFormattedSQL = strInput;

            switch (OutputFormat)
            {
                case TopLimitOutput.TopFormatted:
                    if (strInput.Contains(" LIMIT "))
                    {
                        strFormattedSQL = RecursiveSwap(strInput,
                            @"\A(SELECT\ )(.+)\ LIMIT\ (\d+)",
                            "$1TOP $3 $2");
                    }
                    break;

                case TopLimitOutput.LimitFormatted:
                    if (strInput.Contains(" TOP "))
                    {
                        strFormattedSQL = RecursiveSwap(strInput,
                            @"\A(SELECT\ )(TOP\ )(\d+)\ (.+)",
                            "$1$4 LIMIT $3");
                    }
                    break;
            }

            // The result is trimmed whether or not it was rewritten.
            return strFormattedSQL.Trim();
        }

        /// <summary>
        /// Rewrites each parenthesized section first, then applies the pattern to the whole text,
        /// which \A anchors to its start. For "SELECT x FROM (SELECT y FROM t LIMIT 1) q" the inner
        /// part becomes "SELECT TOP 1 y FROM t" and the outer text, now without LIMIT, is left
        /// unchanged.
        /// </summary>
        private static string RecursiveSwap(string strInput, string strPattern, string strReplacePattern)
        {
            string strRetVal = strInput;

            int iOpenParens = 0;
            string potentialSubQuery = "";
            bool bQueryIsPotentialSubQuery = false;

            for (int i = 0; i < strInput.Length; i++)
            {
                // Characters between the outermost parentheses are collected without those
                // parentheses; nested ones stay in the collected text and are handled by the
                // recursive call.
                bQueryIsPotentialSubQuery = (iOpenParens > 0);

                if ('(' == strInput[i])
                {
                    ++iOpenParens;
                    // Reaching depth 1 marks the opening parenthesis itself as outside the
                    // section.
                    bQueryIsPotentialSubQuery = (1 == iOpenParens) ? false : true;
                } else if(')' == strInput[i])
                {
                    // Leaving depth 1 marks the closing parenthesis as outside, which triggers the
                    // rewrite of the collected text on this same character.
                    bQueryIsPotentialSubQuery = (1 == iOpenParens ? false : true);
                    --iOpenParens;
                }

                if(bQueryIsPotentialSubQuery)
                {
                    potentialSubQuery += strInput[i];
                }
                else if(potentialSubQuery.Length > 0)
                {
                    string strRecursiveSwap = RecursiveSwap(potentialSubQuery, strPattern, strReplacePattern);
                    // Replace swaps every occurrence of the collected text, so an identical
                    // section appearing twice is rewritten in both places.
                    strRetVal = strRetVal.Replace(potentialSubQuery, strRecursiveSwap);
                    potentialSubQuery = "";
                }
            }

            return (System.Text.RegularExpressions.Regex.Replace(strRetVal, strPattern, strReplacePattern));
        }

    }
}
