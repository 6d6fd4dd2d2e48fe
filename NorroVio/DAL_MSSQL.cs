/*
 * SQL Server implementation of the DAL base class: it stores server, database and credentials,
 * taken either from explicit values or from a parsed connection string, and builds a SqlClient
 * connection from them in ConnectDB. The schema checks used by DAL.UpdateDatabase query SQL Server
 * catalog views, and MakeFieldSpec turns schema XML field elements into column definitions. The
 * transaction, identity-insert and last-ID members supply the SQL Server syntax that
 * DALImportExport.CopyTable runs. Because TopLimit is TopFormatted, queries written with LIMIT are
 * rewritten to TOP.
 */
using System;
using System.Xml;
using System.IO;
using System.Data.Common;
using System.Data.SqlClient;

namespace NorroVio
{
    public class DAL_MSSQL : DAL
    {
        public string Server;
        public string Database;
        public string User;
        public string Password;
        /// <summary>
        /// When true, ConnectDB uses Windows authentication and leaves User and Password out of the
        /// connection string.
        /// </summary>
        public bool IntegratedSecurity = false;

        public DAL_MSSQL(string pServer, string pDatabase, string pUser = "", string pPassword = "")
        {
            TopLimit = DALUtil.TopLimitOutput.TopFormatted;
            // Makes AlterTable add all missing columns in one ALTER TABLE ... ADD statement, which
            // SQL Server accepts as a comma-separated list.
            bMultipleColumnsInAlterStatement = true;

            Server = pServer;
            Database = pDatabase;
            User = pUser;
            Password = pPassword;
            // Supplying neither a user nor a password switches to integrated security.
            if(string.IsNullOrEmpty(User) && string.IsNullOrEmpty(Password))
            {
                IntegratedSecurity = true;
            }
        }

        public DAL_MSSQL(string pConnString)
        {
            TopLimit = DALUtil.TopLimitOutput.TopFormatted;
            bMultipleColumnsInAlterStatement = true;

            // Each ';'-separated pair is split on '=', and only pairs with exactly two parts are
            // used, so empty segments and values that themselves contain '=' are skipped. Keys
            // match case-insensitively, unknown keys are ignored, and a later duplicate key
            // overrides an earlier one.
            string[] lstKeyVals = pConnString.Split(new char[] { ';' });
            foreach (string strKeyVal in lstKeyVals)
            {
                string[] lstKeyValSplit = strKeyVal.Split(new char[] { '=' });
                if (2 == lstKeyValSplit.Length)
                {
                    string strField = lstKeyValSplit[0].Trim().ToLower();
                    string strVal = lstKeyValSplit[1].Trim();
                    switch (strField)
                    {
                        case "integrated security":
                        case "trusted_connection":
                            // Accepts "true" or "sspi" in any case; any other value, such as
                            // "yes", leaves integrated security off.
                            IntegratedSecurity = ("true" == strVal.Trim().ToLower() || "SSPI" == strVal.Trim().ToUpper());
                            break;

                        case "server":
                        case "data source":
                            Server = strVal.Trim();
                            break;

                        case "database":
                        case "initial catalog":
                            Database = strVal.Trim();
                            break;

                        case "user":
                        case "user id":
                        case "uid":
                            User = strVal.Trim();
                            break;

                        case "password":
                        case "pwd":
                            Password = strVal.Trim();
                            break;
                    }
                }
            }
        }
        public override string GetBackupFilePath(string pDirectory)
        {
            // Joins the directory (through Utils.AddBS), the database name without extension and
            // the current local time, so database "Sales.mdf" at 14:05 gives a name like
            // "Sales_<yyyy-MM-dd>_1405.db".
            return (string.Format("{0}{1}_{2}.db",
                Utils.AddBS(pDirectory),
                System.IO.Path.GetFileNameWithoutExtension(Database),
                DateTime.Now.ToString("yyyy-MM-dd_HHmm")));
        }

        public override void SetIdentityInsert(DALCommand pCmd, string pTable, bool pSetting)
        {
            // Overwrites the command's text and clears its parameters, so the caller must set both
            // again afterwards. SQL Server allows IDENTITY_INSERT ON for only one table per
            // session at a time.
            pCmd.CommandText = string.Format("SET IDENTITY_INSERT {0} {1}", pTable, (pSetting ? "ON" : "OFF"));
            pCmd.ClearParams();
            pCmd.ExecuteNonQuery();
        }

        public override string GetBeginTransactionCommand()
        {
            return ("BEGIN TRANSACTION");
        }

        public override string GetEndTransactionCommand()
        {
            return ("COMMIT");
        }

        public override DbDataAdapter CreateDataAdapter(DALCommand pCmd)
        {
            return new SqlDataAdapter((SqlCommand)pCmd.cmd);
        }

        public override DALConnection ConnectDB()
        {
            // bPooling is a bool and formats as True or False, which SqlClient accepts for
            // Pooling.
            string cstr = (IntegratedSecurity)
                ? string.Format("Persist Security Info=true;server={0};database={1};Integrated Security=SSPI;Pooling={2}", Server, Database, bPooling)
                : string.Format("Persist Security Info=true;server={0};database={1};User={2};Password={3};Pooling={4}", Server, Database, User, Password, bPooling);

            SqlConnection conn = new SqlConnection(cstr);
            
            // The connection is opened here and closed when the returned DALConnection is
            // disposed.
            conn.Open();

            return (new DALConnection(conn, this));
        }

        public override bool TableExists(string pTableName, DALConnection pConn)
        {
            using (DALCommand cmd = pConn.CreateCommand())
            {
                // Restricting to BASE TABLE keeps views from counting as tables. ExecuteScalar
                // returns null when no row matches, which ExecuteScalarExists reports as false.
                cmd.CommandText = SanitizeQuery("SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE='BASE TABLE' AND TABLE_NAME=@TableName");
                cmd.AddParamWithValue("@TableName", pTableName);
                return (cmd.ExecuteScalarExists());
            }
        }

        public override bool FieldExists(string pTableName, string pFieldName, DALConnection pConn)
        {
            using (DALCommand cmd = pConn.CreateCommand())
            {
                cmd.CommandText = SanitizeQuery("SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME=@TableName AND COLUMN_NAME=@ColumnName");
                cmd.AddParamWithValue("@TableName", pTableName);
                cmd.AddParamWithValue("@ColumnName", pFieldName);
                return (cmd.ExecuteScalarExists());
            }
        }

        public override bool IndexExists(string pTableName, string pIndexName, DALConnection pConn)
        {
            using (DALCommand cmd = pConn.CreateCommand())
            {
                // The index name is matched within the table's object id, so a same-named index on
                // another table does not count.
                cmd.CommandText = SanitizeQuery("SELECT 1 FROM sysindexes WHERE name=@IndexName AND id=OBJECT_ID(@TableName)");
                cmd.AddParamWithValue("@IndexName", pIndexName);
                cmd.AddParamWithValue("@TableName", pTableName);
                return (cmd.ExecuteScalarExists());
            }
        }

        public override string MakeFieldSpec(System.Xml.XmlElement xmlFieldSpec)
        {
            // Example: name="Code", type="varchar", length="20", null="true" gives "Code
            // varchar(20)  null ".
            string strFieldSpec = xmlFieldSpec.GetAttribute("name") + " ";

            switch (xmlFieldSpec.GetAttribute("type"))
            {
                case "varchar":
                    strFieldSpec += "varchar(" + xmlFieldSpec.GetAttribute("length") + ") ";
                    break;
                case "char":
                    strFieldSpec += "char(" + xmlFieldSpec.GetAttribute("length") + ") ";
                    break;
                case "decimal":
                    strFieldSpec += "decimal(" + xmlFieldSpec.GetAttribute("length") + "," + xmlFieldSpec.GetAttribute("scale") + ") ";
                    break;
                case "numeric":
                    strFieldSpec += "numeric(" + xmlFieldSpec.GetAttribute("length") + "," + xmlFieldSpec.GetAttribute("scale") + ") ";
                    break;
                // Other types, such as int or a type with an identity clause, are copied verbatim;
                // CopyTable finds the identity column by looking for "identity" in this attribute.
                default:
                    strFieldSpec += xmlFieldSpec.GetAttribute("type") + " ";
                    break;
            }

            // Only the exact value "true" allows nulls; a missing attribute reads as an empty
            // string and gives not null.
            strFieldSpec += ("true" == xmlFieldSpec.GetAttribute("null") ? " null " : " not null ");

            if ("" != xmlFieldSpec.GetAttribute("default"))
            {
                strFieldSpec += " default " + xmlFieldSpec.GetAttribute("default") + " ";
            }

            if ("true" == xmlFieldSpec.GetAttribute("pk"))
            {
                strFieldSpec += " PRIMARY KEY ";
            }

            return (strFieldSpec);
        }

        public override string GetLastIDCommand()
        {
            // @@IDENTITY returns the last identity value generated on the session, and GetLastID
            // reuses the inserting command, so it reads from the same connection.
            return ("SELECT @@IDENTITY");
        }

        public override int GetUserTableCount(DALConnection pConn)
        {
            using (DALCommand cmd = pConn.CreateCommand())
            {
                cmd.CommandText = "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE='BASE TABLE'";
                // DAL.UpdateDatabase treats a count of 0 as an empty database and then creates
                // every schema table without checking each one.
                return (cmd.ExecuteScalarInt32());
            }
        }
    }
}
