namespace NorroVio
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.SQLite;
    using System.IO;
    using System.Text;
    using System.Xml;
    using NorroVio;

    public class DAL_SQLite : DAL
    {
        /// <summary>
        /// Path of the database file; it is used as the Data Source, as the base of the mutex name
        /// and for backup file names.
        /// </summary>
        public string strDatabase;
        /// <summary>
        /// Named mutex shared across processes for the same database path; only Lock uses it, and
        /// only when bBlocking is set.
        /// </summary>
        protected System.Threading.Mutex _LockMutex;

        /// <summary>
        /// These three go straight into the connection string, so changes affect only connections
        /// opened by ConnectDB afterwards.
        /// </summary>
        public bool bLegacy = false;
        public bool bBlocking = false;
        public string strSynchronous = "off";

        public DAL_SQLite(string pDatabase)
        {
            // Sets base-class behaviour for SQLite: formatted top-limit output, one column per
            // ALTER statement, and database updates run inside a transaction.
            TopLimit = DALUtil.TopLimitOutput.LimitFormatted;
            bMultipleColumnsInAlterStatement = false;
            bUpdateDBInsideTransaction = true;

            strDatabase = pDatabase;
            // Grants the built-in Users group full control, so processes running under other
            // accounts can open and wait on the same global mutex.
            System.Security.AccessControl.MutexSecurity sec = new System.Security.AccessControl.MutexSecurity();
            sec.AddAccessRule(new System.Security.AccessControl.MutexAccessRule(
                new System.Security.Principal.SecurityIdentifier(
                    System.Security.Principal.WellKnownSidType.BuiltinUsersSid,
                   null),
                System.Security.AccessControl.MutexRights.FullControl,
                System.Security.AccessControl.AccessControlType.Allow));
            bool result;
            // Backslashes become dots, so after the Global\ prefix the name holds no backslash,
            // which the kernel object namespace reserves. The mutex is not owned when it is
            // created.
            _LockMutex = new System.Threading.Mutex(false,
                string.Format("Global\\{0}", strDatabase.Replace("\\", ".")),
                out result, sec);
        }

        public void CloseDatabase()
        {
            // Clears every pooled SQLite connection in the process, not only this database's, so
            // pooled handles on the file are released.
            SQLiteConnection.ClearAllPools();
        }
        public override string GetBackupFilePath(string pDirectory)
        {
            // The name is the database file stem, an underscore, the local time as yyyy-MM-dd_HHmm
            // and .db, so two backups in the same minute get the same path.
            return string.Format("{0}{1}_{2}.db", Utils.AddBS(pDirectory), Path.GetFileNameWithoutExtension(strDatabase), DateTime.Now.ToString("yyyy-MM-dd_HHmm"));
        }

        public override string GetBeginTransactionCommand()
        {
            return "BEGIN TRANSACTION";
        }

        public override string GetEndTransactionCommand()
        {
            return "COMMIT";
        }

        /// <summary>
        /// Proves the file can be written by creating, filling, reading back and dropping a scratch
        /// table, and returns true only when 123 comes back. Pools are cleared before and after, so
        /// the test runs on a fresh connection and leaves no pooled handle open. Any exception is
        /// logged and gives false.
        /// </summary>
        public bool TestWriteAccess()
        {
            try
            {
                CloseDatabase();
                using(DALConnection conn=this.ConnectDB())
                using(DALCommand cmd= conn.CreateCommand())
                {
                    // A scratch table left by an earlier failed test is dropped first.
                    cmd.CommandText="DROP TABLE IF EXISTS TestWriteAccess";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText="CREATE TABLE TestWriteAccess (test int)";
		            cmd.ExecuteNonQuery();
                    cmd.CommandText="INSERT INTO TestWriteAccess values(123)";
		            cmd.ExecuteNonQuery();
		            cmd.CommandText="SELECT test from TestWriteAccess";
		            // A different value leaves the scratch table in place and falls through to
		            // false; the DROP IF EXISTS on the next call removes it.
		            if(123 == cmd.ExecuteScalarInt32())
                    {
                        cmd.CommandText="DROP TABLE TestWriteAccess";
					    cmd.ExecuteNonQuery();
                        CloseDatabase();
					    return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write("DAL_SQLite.TestWriteAccess FAILED: {0}", ex.ToString());
            }
            CloseDatabase();
			return false;
        }

        public override DALLock Lock()
        {
            if(bBlocking)
            {
                // Blocks with no timeout until the cross-process mutex is free, then hands the
                // mutex to the returned DALLock.
                _LockMutex.WaitOne();
                return new DALLock(_LockMutex);
            }
            else
                return base.Lock();
        }

        public override DbDataAdapter CreateDataAdapter(DALCommand pCmd)
        {
            return new SQLiteDataAdapter((SQLiteCommand)pCmd.cmd);
        }

        public override DALConnection ConnectDB() 
        {
            // Booleans format as True or False. For example, a.db with pooling on and default
            // settings gives Data Source=a.db;Pooling=True;Legacy Format=False;Synchronous=off.
            string strConn = string.Format("Data Source={0};Pooling={1};Legacy Format={2};Synchronous={3}", strDatabase, bPooling, bLegacy, strSynchronous);
            SQLiteConnection conn = new SQLiteConnection(strConn);
            // The connection is opened here, so callers receive a live connection and own its
            // disposal.
            conn.Open();
            return new DALConnection(conn, this);
        }
	
        public override bool TableExists(string pTableName, DALConnection pConn)
        {
            using (DALCommand cmd=pConn.CreateCommand())
            {
                // The table name is bound as a parameter and matched exactly; any row found means
                // true.
                cmd.CommandText = "SELECT 1 FROM sqlite_master WHERE type='table' AND name=@TableName";
                cmd.AddParamWithValue("@TableName", pTableName);
                return cmd.ExecuteScalarExists();
            }
        }
	
        public override bool FieldExists(string pTableName, string pFieldName, DALConnection pConn)
        {
            using (DALCommand cmd= pConn.CreateCommand())
            {
                // One row comes back per column, and the name column is compared with ==, so the
                // match is case-sensitive.
                cmd.CommandText = "pragma table_info(" + pTableName + ")";
                using (DALDataReader rs = cmd.ExecuteReader())
                {
                    while (rs.Read())
                    {
                        if (pFieldName == rs.GetString("name"))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
	
        public override bool IndexExists(string pTableName, string pIndexName, DALConnection pConn)
        {
            using (DALCommand cmd = pConn.CreateCommand())
            {
                // Both the table name and the index name must match; a count above zero means the
                // index exists.
                cmd.CommandText = "SELECT count(*) FROM sqlite_master WHERE type='index' AND tbl_name=@TableName AND name=@IndexName";
                cmd.AddParamWithValue("@TableName", pTableName);
                cmd.AddParamWithValue("@IndexName", pIndexName);
                return cmd.ExecuteScalarInt32() > 0;
            }
        }

        /// <summary>
        /// Example: &lt;field name="iID" type="int identity(1,1)" pk="true"/&gt; gives "iID INTEGER
        /// not null  PRIMARY KEY ". A missing attribute reads as an empty string, so a field is not
        /// null unless null="true". A type outside the listed cases leaves the name with no type.
        /// </summary>
        public override string MakeFieldSpec(XmlElement xmlFieldSpec)
        {
            string strFieldType = xmlFieldSpec.GetAttribute("type").ToLower();
            string strFieldSpec = xmlFieldSpec.GetAttribute("name") + " ";
            switch (strFieldType)
            {
                case "datetime":
                    strFieldSpec += "DATETIME";
                    break;
                case "varchar":
                case "char":
                case "text":
                    strFieldSpec += "TEXT";
                    break;
                case "decimal":
                case "numeric":
                    strFieldSpec += "REAL";
                    break;
                case "bit":
                case "int":
                case "int identity(1,1)":
                    strFieldSpec += "INTEGER";
                    break;
            }

            strFieldSpec += ("true" == xmlFieldSpec.GetAttribute("null") ? " null " : " not null ");

            // The default text is inserted verbatim, so a string default must carry its own
            // quotes.
            if ("" != xmlFieldSpec.GetAttribute("default"))
            {
                strFieldSpec += " default " + xmlFieldSpec.GetAttribute("default") + " ";
            }
            if ("true" == xmlFieldSpec.GetAttribute("pk"))
            {
                // In SQLite an INTEGER column declared PRIMARY KEY aliases the rowid, which is the
                // value last_insert_rowid reports after an insert.
                strFieldSpec += " PRIMARY KEY ";
            }
            return strFieldSpec;
        }

        public override string GetLastIDCommand()
        {
            return "SELECT last_insert_rowid()";
        }

        public override int GetUserTableCount(DALConnection pConn)
        {
            using (DALCommand cmd=pConn.CreateCommand())
            {
                // Counts every entry of type table in sqlite_master, with no filter on the name.
                cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table'";
                return cmd.ExecuteScalarInt32();
            }
        }

        public override void DropField(string strTable, string strField, DALConnection conn)
        {
            using (DALCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "pragma table_info(" + strTable + ")";
                var fieldsDef = new System.Collections.Generic.List<string>();
                var fieldsDest = new System.Collections.Generic.List<string>();
                // pk holds each key column's 1-based position in the key, so sorting by it
                // restores key order; for example, key (a,b) gives 1→a and 2→b, then PRIMARY KEY
                // (a,b).
                var fieldsKey = new System.Collections.Generic.SortedList<int, string>();
                using (DALDataReader rs = cmd.ExecuteReader())
                {
                    while (rs.Read())
                    {
                        // The compare is exact and case-sensitive; a name that matches no column
                        // keeps every column, and the table is rebuilt unchanged.
                        if (strField != rs.GetString("name"))
                        {
                            fieldsDest.Add(rs.GetString("name"));
                            string field = string.Format("{0} {1}",
                                rs.GetString("name"),
                                rs.GetString("type"));
                            if (rs.GetBoolean("notnull"))
                            {
                                field += " NOT NULL";
                            }
                            // dflt_value is NULL when no default is declared; otherwise its SQL
                            // text is copied inside DEFAULT(...).
                            if (!rs.IsDBNull("dflt_value") && !string.IsNullOrEmpty(rs.GetString("dflt_value")))
                            {
                                field += string.Format(" DEFAULT({0})", rs.GetString("dflt_value"));
                            }
                            if (rs.GetInt32("pk") > 0)
                            {
                                fieldsKey.Add(rs.GetInt32("pk"), rs.GetString("name"));
                            }
                            fieldsDef.Add(field);
                        }
                    }
                }
                // One PRIMARY KEY clause holds every key column, in key order.
                if (fieldsKey.Count > 0)
                {
                    fieldsDef.Add(string.Format("PRIMARY KEY ({0})", string.Join(",", fieldsKey.Values)));
                }

                cmd.CommandText = string.Format("CREATE TABLE tmp_drop ({0})", string.Join(",", fieldsDef.ToArray()));
                cmd.ExecuteNonQuery();

                // The same column list appears on both sides, so each kept column copies into its
                // rebuilt namesake.
                cmd.CommandText = string.Format("INSERT INTO tmp_drop ({0}) SELECT {0} FROM {1}", string.Join(",", fieldsDest.ToArray()), strTable);
                cmd.ExecuteNonQuery();

                cmd.CommandText = "DROP TABLE " + strTable;
                cmd.ExecuteNonQuery();

                cmd.CommandText = "ALTER TABLE tmp_drop RENAME TO " + strTable;
                cmd.ExecuteNonQuery();
            }
        }
    }
}
