/*
 * Creates and fills the product's SQL Server databases during setup, and handles the login,
 * schema-version and database-option steps around that. CreateDatabase asks for a collation unless
 * the install is silent, then drops a leftover login. It runs the DDL, stored-procedure and data
 * scripts, adds further data, and finally records the run in the upgrade history table by reading
 * each database's schema version. All methods work over the form's connection _myConn, and one
 * helper also reuses the _myCommand field. SetSQLDatabaseOptionsForInstall turns off three
 * automatic database options and reports through ref flags which ones it changed;
 * ResetSQLOptionsAfterInstall takes those flags and turns back on only the options they mark.
 */
using System;
using System.Drawing.Imaging;
using System.Data;
using System.Data.SqlClient;
using System.Resources;
using System.Windows.Forms;
using System.Drawing.Text;
using System.DirectoryServices;
using System.Web;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Web.Administration;
using VaultLib;
// using VaultService; (VaultService is not referenced: EncryptVaultString is VaultServiceCrypt.Encrypt)

namespace CustomActionExe
{
    public partial class SetupForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Checks to see if the specified SQL database login has access to the
        /// specified DorlaRen Databases.  If it does not have access, then
        /// access is granted, and the database login is added to the
        /// sgvault_AccessRole role.
        /// 
        /// This method requires an open database connection, and assumes
        /// that all databases exist already.
        /// </summary>
        private bool GrantExistingSqlLoginDBAccessAndAddRoleMember(string strLogin, string[] arDatabases, bool bThrowOnError)
        {
            // A null or empty database list yields false without sending anything to the server.
            bool bRetVal = ((null != arDatabases) && (arDatabases.Length > 0));
            if (bRetVal)
            {
                bRetVal = true;
                foreach (string strDB in arDatabases)
                {
                    // Null or empty entries are skipped and leave the result unchanged.
                    if ((null != strDB) && (strDB.Length > 0))
                    {
                        Console.WriteLine("Checking for database access on " + strLogin + " " +
                            "within the " + strDB + " database.");

                        // The login is matched to the database user by SID rather than by user
                        // name, with names compared case-insensitively. The login goes in as a
                        // parameter, but the database name is placed into the text because an
                        // identifier cannot be a parameter.
                        SqlCommand myCommand = new SqlCommand(string.Format("SELECT u.hasdbaccess FROM {0}..sysusers u " +
                            "INNER JOIN master..syslogins l ON (u.sid = l.sid) " +
                            "WHERE (LOWER(l.name)=LOWER(@login))", strDB), _myConn);
                        // A null login is sent as an empty string rather than as null.
                        myCommand.Parameters.AddWithValue("@login", (object)strLogin ?? string.Empty);
                        object result = myCommand.ExecuteScalar();
                        // Access is granted in two cases: no row, meaning the login has no user in
                        // that database, or a row with hasdbaccess 0, meaning the user exists but
                        // lacks access.
                        if (null == result || 0 == (int)result)
                        {
                            bRetVal = bRetVal & GrantDBAccessAndAddRoleMember(strDB, strLogin, bThrowOnError);
                            if (!bRetVal)
                            {
                                // The first failed grant stops the loop, so later databases are
                                // neither checked nor granted, and false is returned.
                                break;
                            }
                        }
                    }
                }
            }
            return bRetVal;
        }

        private bool GrantExistingSqlLoginDBAccessAndAddRoleMember(string strLogin, string strDatabase)
        {
            // Single-database form of the check, with bThrowOnError passed as true.
            return GrantExistingSqlLoginDBAccessAndAddRoleMember(strLogin, new string[] { strDatabase }, true);
        }

        private void CreateDatabase()
        {
            // Taken in UTC and paired with dateEnd further down to compute the elapsed seconds
            // stored in the history row.
            DateTime dateStart = DateTime.UtcNow;
            ProgressText(true, "Creating a new {0} database on {1}...", Brander.ProductName, _sqlServer);

            // get the db names and stuff.
            if (!_bSilent)
            {
                // show the dialog
                using (FormSqlCollation dialog = new FormSqlCollation(_myConn))
                {
                    // The dialog appears only in interactive mode; a silent install keeps whatever
                    // values the two collation fields already hold.
                    DialogResult result = dialog.ShowDialog(this);
                    if (result == DialogResult.OK)
                    {
                        _strDbCaseInsensitiveCollation = dialog.Collation;
                        // The case-sensitive collation is derived by swapping "_CI_" for "_CS_".
                        // For example, SQL_Latin1_General_CP1_CI_AS becomes
                        // SQL_Latin1_General_CP1_CS_AS. A name without "_CI_" comes back
                        // unchanged, so both fields would then hold the same collation.
                        _strDbCaseSensitiveCollation = _strDbCaseInsensitiveCollation.Replace("_CI_", "_CS_");
                        Console.WriteLine("\tUsing collation: {0} and {1}",
                            _strDbCaseInsensitiveCollation,
                            _strDbCaseSensitiveCollation);
                    }
                    else
                    {
                        Console.WriteLine("\tUser cancelled the collation dialog. Exiting custom action.");
                        Console.Out.Flush();
                        // The connection is closed before leaving, and ExitCode is set ahead of
                        // the throw so it is already in place when the exception propagates.
                        if (DatabaseConnected)
                        {
                            _myConn.Close();
                        }
                        ExitCode = 400;
                        throw new Exception("Exiting the Server Installation at your request.");
                    }
                }
            }

            StringBuilder sb = new StringBuilder();

            //  Now we actually create and populate the database
            PrepareForSqlCommands();

            Console.WriteLine("\tMaking sure we don't have a user login still hanging around.");
            // The EXISTS guard drops the login only when it is present, so a server without it
            // passes this step.
            sb.Append("IF ( EXISTS (SELECT sid FROM master.dbo.syslogins WHERE name = 'sgvaultuser') ) ");
            sb.Append("BEGIN EXEC sp_droplogin N'sgvaultuser' END");

            // if there is already a user named sgvaultuser, then this will fail.  That is ok.
            // we are trying to remove it...
            try
            {
                this.ExecuteSqlCommand(sb.ToString());
            }
            catch (Exception ie)
            {
                Console.WriteLine("Error trying to remove sgvaultuser.\r\n  {0}", ie.Message);
                Console.Out.Flush();
                // Under Windows authentication a failed drop is only logged and creation goes on.
                // Under SQL authentication it is fatal: ExitCode is set to 401 and the exception
                // is rethrown.
                if (!_bWindowsAuth)
                {
                    Console.WriteLine("If using SQL authentication, you must manually remove the login for sgvaultuser to create the database");
                    ExitCode = 401;
                    throw ie;
                }
            }

            try
            {
                // The schema scripts for all four databases run first, then their procedures, then
                // their data, so each step follows the objects made by the steps before it.
                DoSqlCommandsFromFile("master_ddl.sql", "\tCreating the DorlaRen master database...");
                DoSqlCommandsFromFile("vault_ddl.sql", "\tCreating the DorlaRen source control database...");
                DoSqlCommandsFromFile("index_ddl.sql", "\tCreating the DorlaRen indexing database...");
                DoSqlCommandsFromFile("notify_ddl.sql", "\tCreating the DorlaRen notification database...");
                DoSqlCommandsFromFile("master_sp.sql", "\tCreating DorlaRen master stored procedures...");
                DoSqlCommandsFromFile("vault_sp.sql", "\tCreating DorlaRen source control stored procedures...");
                DoSqlCommandsFromFile("index_sp.sql", "\tCreating DorlaRen indexing stored procedures...");
                DoSqlCommandsFromFile("notify_sp.sql", "\tCreating DorlaRen notification stored procedures...");
                DoSqlCommandsFromFile("master_data.sql", "\tAdding Data to DorlaRen master database...");
                DoSqlCommandsFromFile("vault_data.sql", "\tAdding Data to DorlaRen source control database...");
                DoSqlCommandsFromFile("index_data.sql", "\tAdding Data to DorlaRen indexing database...");
                DoSqlCommandsFromFile("notify_data.sql", "\tAdding Data to DorlaRen notification database...");

                Console.WriteLine();
                Console.WriteLine("\tNow add some stuff not in the script...");
                // Runs only after every script has succeeded; it shares the catch below, so its
                // failures also set ExitCode 402.
                AddSqlData();
            }
            catch (Exception e)
            {
                Console.WriteLine("CreateDatabase Error2: " + e.Message);
                Console.Out.Flush();
                // Any failure in the scripts or in AddSqlData gets this exit code before it is
                // rethrown.
                ExitCode = 402;
                throw e;
            }

            DateTime dateEnd = DateTime.UtcNow;
            // Reached only on success, because each failure above throws, so a failed creation
            // leaves no history row.
            UpdateUpgradeHistoryTable(dateStart, dateEnd);

            Console.WriteLine("Database created successfully!");
        }

        private string GetSchemaVersion(string strDbName,
            string strTableName)
        {
            // The existence check keeps the SELECT from running against a missing database; in
            // that case no row comes back and an empty string is returned. sysdatabases holds the
            // name without the brackets passed in.
            string strSql = string.Format("IF (EXISTS (SELECT * " +
                "FROM master..sysdatabases " +
                "WHERE LOWER(name) = LOWER(N'{2}'))) " +
                "SELECT schemaversion FROM {0}.{1}",
                strDbName, strTableName, strDbName.Trim('[', ']'));

            SqlCommand command = GetSqlCommand(strSql);
            string sRet = string.Empty;

            SqlDataReader sqlReader = null;
            try
            {
                // Only the first column of the first row is read. A missing database, no row or a
                // NULL value all leave the empty string. Errors are logged rather than thrown, so
                // the history insert still runs.
                sqlReader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SingleRow);
                if ((null != sqlReader) && (sqlReader.Read()) && (false == sqlReader.IsDBNull(0)))
                {
                    sRet = sqlReader.GetString(0);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("Error getting schema version for upgrade table {0}.{1}: {2}",
                    strDbName, strTableName, e.Message));
            }
            finally
            {
                // The reader is closed so the shared connection is free for the next command.
                if ((null != sqlReader) && (!sqlReader.IsClosed))
                {
                    sqlReader.Close();
                }
            }
            return sRet;
        }

        private void UpdateUpgradeHistoryTable(DateTime dateStart,
            DateTime dateEnd)
        {
            Console.WriteLine("Updating upgrade history table...");
            string strUserName = System.Environment.UserName;
            // The duration is later truncated to whole seconds; for example, 95.8 seconds is
            // stored as 95.
            TimeSpan duration = dateEnd.Subtract(dateStart);
            // Each database keeps its schema version in its own table; any that cannot be read are
            // recorded as empty.
            string strMasterSchemaVerison = GetSchemaVersion("[sgmaster]", "dbo.sgmastersettings");
            string strVaultSchemaVersion = GetSchemaVersion("[sgvault]", "dbo.tblschemaversions");
            string strIndexSchemaVersion = GetSchemaVersion("[sgvaultindex]", "dbo.schemaversion");
            string strNotifySchemaVersion = GetSchemaVersion("[sgnotify]", "dbo.schemaversion");
            // The text values go in as N'' literals, escaped by EscapeSqlLiteral. The elapsed
            // seconds go in unquoted as an integer.
            string sql = "INSERT INTO [sgmaster].dbo.upgradehistory " +
                        "( productdesc, sgmasterschemaversion, sgvaultschemaversion, " +
                        "  sgvaultindexschemaversion, sgnotifyschemaversion, " +
                        "  upgradedate, upgradeuser, elapsedtime ) " +
                        "VALUES (N'{0}',N'{1}',N'{2}',N'{3}',N'{4}',N'{5}',N'{6}',{7})";
            string command = string.Format(sql, EscapeSqlLiteral(_productVersion),
                EscapeSqlLiteral(strMasterSchemaVerison), EscapeSqlLiteral(strVaultSchemaVersion),
                EscapeSqlLiteral(strIndexSchemaVersion), EscapeSqlLiteral(strNotifySchemaVersion),
                dateEnd, EscapeSqlLiteral(strUserName), (int)duration.TotalSeconds);
            try
            {
                // A failed insert is only logged, so the install still counts as successful.
                ExecuteSqlCommand(command);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error updating upgrade table: " + ex.Message);
                
            }
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a SQL string literal.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            // Doubling quotes turns O'Brien into O''Brien. A null stays null, and string.Format
            // renders it as nothing, giving N''.
            return (null == value) ? null : value.Replace("'", "''");
        }

        private string ExecuteSQLStatementWhichReturnsAString(string sqlCommand)
        {
            // The command object is created once and then reused with new text for each call.
            if (null == _myCommand)
            {
                _myCommand = new SqlCommand(sqlCommand, _myConn);
            }
            else
            {
                _myCommand.CommandText = sqlCommand;
            }
            _myCommand.CommandTimeout = SQL_TIMEOUT;

            SqlDataReader sqlReader = null;
            string returnValue = null;
            try
            {
                sqlReader = _myCommand.ExecuteReader();
                // Returns the first column of the first row; no row, DBNull or an exception (which
                // is logged) all return null.
                if ((null != sqlReader) && (sqlReader.Read()) && (false == sqlReader.IsDBNull(0)))
                {
                    returnValue = sqlReader.GetString(0);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception executing SQL command: " + sqlCommand + "\r\n\tException: " + e.Message);
                Console.Out.Flush();
            }
            finally
            {
                // The reader is closed whether or not the read succeeded.
                if (null != sqlReader)
                {
                    sqlReader.Close();
                }
            }

            return returnValue;
        }

	    private void DropSQLDatabaseUser(string strDBName)
	    {
            // USE switches the connection's current database, which then stays in effect for later
            // commands on that connection. For an existing user, each batch removes it from
            // db_owner and then revokes its database access. The batch runs twice: once for the
            // fixed name in _SGVAULTUSER and once for the configured _vaultUser.
            string sql = string.Format(" USE {0}; " +
		        " IF ( EXISTS (SELECT sid FROM {0}..sysusers WHERE LOWER(name) = LOWER('{1}')) ) " +
		        " BEGIN EXEC sp_droprolemember N'db_owner', N'{1}'; EXEC sp_revokedbaccess N'{1}'; END; ",
                        strDBName, _SGVAULTUSER);
            ExecuteSqlCommand(sql);

            sql = string.Format(" USE {0}; " +
                " IF ( EXISTS (SELECT sid FROM {0}..sysusers WHERE LOWER(name) = LOWER('{1}')) ) " +
                " BEGIN EXEC sp_droprolemember N'db_owner', N'{1}'; EXEC sp_revokedbaccess N'{1}'; END; ",
                strDBName, EscapeSqlLiteral(_vaultUser));

            ExecuteSqlCommand(sql);
	    }

        /// <summary>
        /// Each ref flag is only ever set to true, never cleared, so a caller's false stays false
        /// when that option is already off.
        /// </summary>
        private void SetSQLDatabaseOptionsForInstall(string strDBName, ref bool bStatsAsync, ref bool bAutoClose, ref bool bStats)
        {
            // Check to see if auto update statistics asynchronously is set.
            // If so, set the flag and turn it off.
            string sql = string.Format("SELECT CONVERT(int, is_auto_update_stats_async_on) FROM sys.databases " +
                    "WHERE name = '{0}'", strDBName);
            SqlCommand command = GetSqlCommand(sql);
            // The asynchronous statistics setting is read from sys.databases, while the other two
            // options use DATABASEPROPERTYEX. In each case a value of 1 means the option is on.
            if ((int)command.ExecuteScalar() == 1)
            {
                ProgressText(false, "\tFound 'Auto Update Statistics Asynchronously' ON for {0} -- " +
                "setting it to OFF...", strDBName);
                bStatsAsync = true;
                sql = string.Format("ALTER DATABASE {0} SET AUTO_UPDATE_STATISTICS_ASYNC OFF", strDBName);
                command = GetSqlCommand(sql);
                ExecuteSqlCommand(sql);
                ProgressText(true, "OK");
            }

            // Check to see if the autoclose is set.  If so, set the flag and
            // turn it off.
            sql = string.Format("SELECT DATABASEPROPERTYEX('{0}', 'IsAutoClose')", strDBName);
            command = GetSqlCommand(sql);
            if ((int)command.ExecuteScalar() == 1)
            {
                ProgressText(false, "\tFound 'Auto Close' ON for {0} -- setting it to OFF...", strDBName);
                bAutoClose = true;
                sql = string.Format("ALTER DATABASE {0} SET AUTO_CLOSE OFF", strDBName);
                command = GetSqlCommand(sql);
                ExecuteSqlCommand(sql);
                ProgressText(true, "OK");
            }

            // Check to see if IsAutoUpdateStatistics is set.  If so, set the
            // flag and turn it off.
            sql = string.Format("SELECT DATABASEPROPERTYEX('{0}', 'IsAutoUpdateStatistics')", strDBName);
            command = GetSqlCommand(sql);
            if ((int)command.ExecuteScalar() == 1)
            {
                ProgressText(false, "\tFound 'Auto Update Statistics' ON for {0} -- setting it to OFF...", strDBName);
                bStats = true;
                sql = string.Format("ALTER DATABASE {0} SET AUTO_UPDATE_STATISTICS OFF", strDBName);
                command = GetSqlCommand(sql);
                ExecuteSqlCommand(sql);
                ProgressText(true, "OK");
            }
        }

        private void ResetSQLOptionsAfterInstall(string strDBName,
                    bool bStatsAsync,
                    bool bAutoClose,
                    bool bStats)
        {
            // Each option is switched back on only if its flag says it was turned off for the
            // install.
            string sql = null;

            // Turn 'Auto Update Statistics Asynchronously' back on
            // if we turned it off.
            if (bStatsAsync)
            {
                ProgressText(false, "\tResetting 'Auto Update Statistics Asynchronously' to ON for {0}...", strDBName);
                sql = string.Format("ALTER DATABASE {0} SET AUTO_UPDATE_STATISTICS_ASYNC ON", strDBName);
                GetSqlCommand(sql);
                ExecuteSqlCommand(sql);
                ProgressText(true, "OK");
            }

            // Turn 'Auto Close' back on if we turned it off.
            if (bAutoClose)
            {
                ProgressText(false, "\tResetting 'Auto Close' to ON for {0}...", strDBName);
                sql = string.Format("ALTER DATABASE {0} SET AUTO_CLOSE ON", strDBName);
                GetSqlCommand(sql);
                ExecuteSqlCommand(sql);
                ProgressText(true, "OK");
            }

            // Turn 'Auto Update Statistics' back on if we turned it off.
            if (bStats)
            {
                ProgressText(false, "\tResetting 'Auto Update Statistics' to ON for {0}...", strDBName);
                sql = string.Format("ALTER DATABASE {0} SET AUTO_UPDATE_STATISTICS ON", strDBName);
                GetSqlCommand(sql);
                ExecuteSqlCommand(sql);
                ProgressText(true, "OK");
            }
        }
    }
}
