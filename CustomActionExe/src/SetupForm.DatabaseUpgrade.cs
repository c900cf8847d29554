/*
 * Upgrades an existing set of installer-managed SQL Server databases in place, and runs SQL script
 * files against the shared connection _myConn. UpgradeExistingDatabases drives the process. It
 * checks which of five databases exist, refuses to continue if the dragnet database is present,
 * and reads the current schema version. It then puts sgvault in single-user mode, creates any
 * missing databases and rebuilds logins and grants. Next it runs the upgrade, stored-procedure and
 * data scripts in a fixed order, and finally restores multi-user mode and the saved database
 * options. DoSqlCommandsFromFile loads each script, patches collation or repository placeholders,
 * splits it on GO lines and runs each piece through ExecuteSqlCommand, which reuses one shared
 * command object.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Threading;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using System.Management;
// using VaultService; (VaultService is not referenced: EncryptVaultString is VaultServiceCrypt.Encrypt)

namespace CustomActionExe
{
	public partial class SetupForm : System.Windows.Forms.Form
	{
		#region DB Upgrade

		/// <summary>
		/// Either returns after a full upgrade or throws after logging and, for the version and
		/// share-check failures, setting ExitCode. bOverwriteUserInfo only controls whether the
		/// password of the user with id 1 is reset after the master stored procedures are
		/// installed.
		/// </summary>
		private void UpgradeExistingDatabases(bool bOverwriteUserInfo)
		{
			// Start time in UTC, paired with the completion time and written by
			// UpdateUpgradeHistoryTable at the end of the single-user section.
			DateTime dtUpgradeStart = DateTime.UtcNow;

			ProgressText(true, "Upgrading the existing source control database...");
			ProgressText(true, "This may take a long time. Do NOT stop this process!");

			PrepareForSqlCommands();

			string strSql = String.Empty;
			SqlCommand myCmd;

			// Index order is fixed for every parallel array below and for the reset calls at the
			// end: 0 master, 1 vault, 2 dragnet, 3 index, 4 notify.
			bool[] bExistingDbs = {
			                      	CheckForExistingDatabase(_SGMASTER_DB_NAME),
			                      	CheckForExistingDatabase(_SGVAULT_DB_NAME),
			                      	CheckForExistingDatabase(_SGDRAGNET_DB_NAME),
			                      	CheckForExistingDatabase(_SGVAULTINDEX_DB_NAME),
			                      	CheckForExistingDatabase(_SGNOTIFY_DB_NAME)
			                      };
			// Filled through ref by SetSQLDatabaseOptionsForInstall with each database's original
			// settings, then handed back to ResetSQLOptionsAfterInstall. A database that was
			// skipped keeps false in all three.
			bool[] bOriginalJobStateValues = {false, false, false, false, false};
			bool[] bOriginalEnableStateValues = {false, false, false, false, false};
			bool[] bOriginalTruncOutValues = {false, false, false, false, false};
			// Marks databases whose schema this run created from a DDL script. Entries 3 and 4
			// later decide whether seed-data scripts run.
			bool[] bDdlExecuted = {false, false, false, false, false};

			string strCurrentDatabase = null;
			try
			{
				// Remembers the connection's current database so the final USE can switch back to
				// it. If the query fails, the master database name is used instead.
				SqlCommand selectCmd = new SqlCommand("SELECT DB_NAME()", _myConn);
				strCurrentDatabase = (string) selectCmd.ExecuteScalar();
			}
			catch
			{
				strCurrentDatabase = MASTER_DB;
			}

			if (_nSQLServerMajorVer >= 9 && !bExistingDbs[2]) // an existing sgdragnet stops the upgrade below, before the options are reset
			{
				if (bExistingDbs[0])
					SetSQLDatabaseOptionsForInstall(_SGMASTER_DB_NAME, ref bOriginalJobStateValues[0], ref bOriginalEnableStateValues[0],
					                                ref bOriginalTruncOutValues[0]);
				if (bExistingDbs[1])
					SetSQLDatabaseOptionsForInstall(_SGVAULT_DB_NAME, ref bOriginalJobStateValues[1], ref bOriginalEnableStateValues[1],
					                                ref bOriginalTruncOutValues[1]);
				if (bExistingDbs[2])
					SetSQLDatabaseOptionsForInstall(_SGDRAGNET_DB_NAME, ref bOriginalJobStateValues[2], ref bOriginalEnableStateValues[2],
					                                ref bOriginalTruncOutValues[2]);
				if (bExistingDbs[3])
					SetSQLDatabaseOptionsForInstall(_SGVAULTINDEX_DB_NAME, ref bOriginalJobStateValues[3], ref bOriginalEnableStateValues[3],
					                                ref bOriginalTruncOutValues[3]);
				if (bExistingDbs[4])
					SetSQLDatabaseOptionsForInstall(_SGNOTIFY_DB_NAME, ref bOriginalJobStateValues[4], ref bOriginalEnableStateValues[4],
					                                ref bOriginalTruncOutValues[4]);
			}

			string strSchemaVersion = null;
			int nSchemaVersion = 0;

			// Both branches below throw, so reaching this block always ends the upgrade with
			// ExitCode 450. The schema version only chooses which message is shown.
			if (bExistingDbs[2]) // Dragnet database exists
			{
				strSql = String.Format(@"USE {0}", _SGDRAGNET_DB_NAME);
				ExecuteSqlCommand(strSql);

				ProgressText(false, "\tVerifying that the {0} database is not installed...", VaultLib.Brander.GetProductName(VaultLib.Brander.Mode.MODE_DRAGNET));

				strSql = @"SELECT schemaversion FROM dbo.dragnetsettings";

				myCmd = GetSqlCommand(strSql);

				try
				{
					strSchemaVersion = (string) myCmd.ExecuteScalar();
					// The version string has its dots removed and is parsed as an integer, e.g.
					// "1.5.2" becomes "152" and then 152. A null result or non-numeric text
					// throws, and the catch below reports it as a retrieval failure.
					nSchemaVersion = Convert.ToInt32(strSchemaVersion.Replace(".", ""));
				}
				catch (Exception Ex)
				{
					ProgressText(true, "Upgrade failed.");

					Console.WriteLine("UpgradeExistingDatabases (version retrieval) failed: \r\n\t{0}:{1}", Ex.Message, Ex.GetType().ToString());
					Console.Out.Flush();

					ExitCode = 450;
					throw Ex;
				}

				// Compared against the dot-stripped value, so "1.5.2" gives 152, falls below 2000
				// and takes the else branch.
				if (nSchemaVersion >= 2000)
				{
					string strDragnetError = String.Format("The installer has detected a {0} database.  You can't install the {1} server if a {0} database exists.", 
                                                                             VaultLib.Brander.GetProductName(VaultLib.Brander.Mode.MODE_DRAGNET),
                                                                             VaultLib.Brander.GetProductName(VaultLib.Brander.Mode.MODE_VAULT));
					ProgressText(true, strDragnetError);

					Console.WriteLine(strDragnetError);
					Console.Out.Flush();

					ExitCode = 450;
					throw new Exception(String.Format("Can't install {0} if a {1} database exists.", VaultLib.Brander.ShortProductName, VaultLib.Brander.GetProductName(VaultLib.Brander.Mode.MODE_DRAGNET)));

				}
				else
				{
					string strBugTrackingError = String.Format("The installer has detected a Dragnet database. Vault versions >= 4.0 do not integrate with Dragnet and the existence of a Dragnet database will cause unexpected behavior in Vault.  If you want bug tracking integration with Vault, please install {0}. ", VaultLib.Brander.GetProductName(VaultLib.Brander.Mode.MODE_DRAGNET));
					ProgressText(true, strBugTrackingError);

					Console.WriteLine(strBugTrackingError);
					Console.Out.Flush();

					ExitCode = 450;
					throw new Exception("Can't install if a Dragnet database exists");
				}
			}

			ProgressText("\tChecking the installed database version...");

			// The table name is fully qualified, so this read doesn't depend on which database the
			// connection is currently using.
			strSql = string.Format("SELECT schemaversion FROM {0}.dbo.tblschemaversions", _SGVAULT_DB_NAME);

			myCmd = GetSqlCommand(strSql);

			try
			{
				strSchemaVersion = (string)myCmd.ExecuteScalar();
				// Same dot-stripping parse as above. nSchemaVersion is reused later to decide
				// whether the share-check block runs.
				nSchemaVersion = Convert.ToInt32(strSchemaVersion.Replace(".", ""));
			}
			catch (Exception Ex)
			{
				ProgressText(true, "Upgrade failed.");

				Console.WriteLine("UpgradeExistingDatabases (version retrieval) failed: \r\n\t{0}:{1}", Ex.Message, Ex.GetType().ToString());
				Console.Out.Flush();

				ExitCode = 450;
				throw Ex;
			}

			Console.WriteLine(" {0}", strSchemaVersion);

			if (nSchemaVersion < DBVERSION_UPGRADE_3_5)
			{
				MessageBox.Show(this, @"Upgrading the database may take a very long time depending on the size of the database. Do not interrupt the database upgrade.", MSGBOXTITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

			ProgressText(true, "OK");
			// The version test needs both sgvault and sgmaster to already exist.
			if (bExistingDbs[1] && nSchemaVersion < DBVERSION_UPGRADE_4_0 && bExistingDbs[0])
			{
				/* 
				 * Special case:  We are upgrading an sgvault DB that did not include the sgmaster data (vault
				 * pre 4.0) but there is an existing sgmaster database on our SQL server that we should not use.  Move the 
				 * files out of the way and perform the changes as if we hadn't seen it in the first place.
				 */
				ProgressText(true, "\tFound existing sgvault database earlier than Vault 4/Fortress 1 and found existing sgmaster database");

				ProgressText("\tDetaching and renaming existing sgmaster database files...");

				MoveExtraneousSgmasterDB();

				// Clearing the flag makes the master DDL step below create a fresh master schema,
				// because the detached files no longer count as an existing database.
				bExistingDbs[0] = false;

				ProgressText(true, "OK");
			}

			// Touch the web.config, which will cause the source control app-domain to recycle.
			TouchWebConfig();

			Console.WriteLine("Putting sgvault database in single-user mode.");
			// ROLLBACK IMMEDIATE disconnects other sessions and rolls back their open work. Every
			// later failure path that rethrows should set MULTI_USER again first. The catch below,
			// the 3.1 share-check block and the normal end do this.
			ExecuteSqlCommand("ALTER DATABASE sgvault SET SINGLE_USER WITH ROLLBACK IMMEDIATE");
			// Everything from here through the history update runs with sgvault in single-user
			// mode. Any exception reaching the catch at the end restores MULTI_USER, touches
			// web.config and rethrows the same exception.
			try
			{

			// The collations are cached in fields and only looked up when no case-insensitive
			// collation is set yet. DoSqlCommandsFromFile reads both fields when it patches DDL
			// scripts.
			if (_strDbCaseInsensitiveCollation == null)
			{
				// - get the database collations and set variables so we can alter the DDL collation clauses to match what already exists
				Console.WriteLine("getting the collation of the current source control database");
				_strDbCaseInsensitiveCollation = ExecuteSQLStatementWhichReturnsAString("SELECT DATABASEPROPERTYEX('sgvault', 'Collation')");
				Console.WriteLine("the Vault database has the collation " + _strDbCaseInsensitiveCollation);

				_strDbCaseSensitiveCollation = ExecuteSQLStatementWhichReturnsAString("SELECT DATABASEPROPERTYEX('sgvaultindex', 'Collation')");

				if (String.IsNullOrEmpty(_strDbCaseSensitiveCollation))
				{
					// Derives a case-sensitive name when the index database lookup gives nothing,
					// e.g. "SQL_Latin1_General_CP1_CI_AS" becomes "SQL_Latin1_General_CP1_CS_AS".
					// DoSqlCommandsFromFile later checks that this name really exists on the
					// server.
					_strDbCaseSensitiveCollation = _strDbCaseInsensitiveCollation.Replace("_CI_", "_CS_");
				}
			}

			// Missing databases get their DDL first, so the upgrade scripts further down can run
			// against all of them. Only entries 3 and 4 of bDdlExecuted are read afterwards.
			if (!bExistingDbs[0])
			{
				DoSqlCommandsFromFile("master_ddl.sql", "\tCreating DorlaRen master database schema...");
				bDdlExecuted[0] = true;
			}

			if (!bExistingDbs[3])
			{
				DoSqlCommandsFromFile("index_ddl.sql", "\tCreating DorlaRen indexing database schema...");
				bDdlExecuted[3] = true;
			}

			if (!bExistingDbs[4])
			{
				DoSqlCommandsFromFile("notify_ddl.sql", "\tCreating DorlaRen notification schema...");
				bDdlExecuted[4] = true;
			}

			Console.WriteLine("Upgrading existing database user information with a new install.");

			// Existing database users are dropped before the logins and grants are rebuilt. Any
			// failure here is only logged and the upgrade continues.
			try
			{
				if (CheckForExistingDatabase(_SGVAULT_DB_NAME))
					DropSQLDatabaseUser(_SGVAULT_DB_NAME);

				if (CheckForExistingDatabase(_SGMASTER_DB_NAME))
					DropSQLDatabaseUser(_SGMASTER_DB_NAME);

				if (CheckForExistingDatabase(_SGDRAGNET_DB_NAME))
					DropSQLDatabaseUser(_SGDRAGNET_DB_NAME);

				if (CheckForExistingDatabase(_SGVAULTINDEX_DB_NAME))
					DropSQLDatabaseUser(_SGVAULTINDEX_DB_NAME);

				if (CheckForExistingDatabase(_SGNOTIFY_DB_NAME))
					DropSQLDatabaseUser(_SGNOTIFY_DB_NAME);
			}
			catch (Exception Ex)
			{
				Console.WriteLine("Non Fatal Error:  UpgradeExistingDatabases (revoke) failed for {0}: \r\n\t{3}\r\n\t{1}. {2}", _SGVAULTUSER, Ex.Message, Ex.StackTrace, strSql);
				Console.Out.Flush();
			}

			try
			{
				// Removes a login named sgvaultuser if one exists, compared case-insensitively. A
				// failure is logged as non-fatal.
				strSql = @"IF ( EXISTS (SELECT sid FROM master.dbo.syslogins WHERE LOWER(name) = LOWER('sgvaultuser')) ) ";
				strSql += "EXEC sp_droplogin N'sgvaultuser'";

				ExecuteSqlCommand(strSql);
			}
			catch (Exception Ex)
			{
				Console.WriteLine("Non Fatal Error:  UpgradeExistingDatabases (dropuser): \r\n\t{0}:{1}", Ex.Message, Ex.GetType().ToString());
				Console.Out.Flush();
			}

			if (!_bWindowsAuth)
			{
				ProgressText(true, "\tEnsuring that {0} has access to the database...", GetSqlString(_vaultUser));

				strSql = string.Format(@"IF ( EXISTS (SELECT sid FROM master.dbo.syslogins WHERE LOWER(name) = LOWER(N'{0}')) ) ", GetSqlString(_vaultUser));
				// The login name goes inside [] with ] doubled, and the password goes inside N''
				// with ' doubled. The IF checks for a login named _vaultUser, so an existing
				// login is altered and a missing one is created.
				strSql += string.Format(" ALTER LOGIN [{0}] WITH PASSWORD = N'{1}' ", _vaultUser.Replace("]", "]]"), GetSqlString(_adminPw));
				// CHECK_POLICY = OFF and the default database are set only when the login is newly
				// created. An existing login only gets its password changed.
				strSql += string.Format(" ELSE CREATE LOGIN [{0}] WITH PASSWORD = N'{1}', DEFAULT_DATABASE = {2}, CHECK_POLICY = OFF ", _vaultUser.Replace("]", "]]"), GetSqlString(_adminPw), _SGVAULT_DB_NAME);

				ExecuteSqlCommand(strSql);
			}
			else
			{
				GrantLogin();
			}

			ProgressText(false, "\tGrant database access to {0}...", _vaultUser);

			try
			{
				// Each grant sits in its own try, so a failure for one account is logged and the
				// remaining accounts are still processed.
				GrantExistingSqlLoginDBAccessAndAddRoleMember(GetSqlString(_vaultUser), new[] { _SGVAULT_DB_NAME, _SGMASTER_DB_NAME, _SGVAULTINDEX_DB_NAME, _SGNOTIFY_DB_NAME }, true);
			}
			catch (Exception Ex)
			{
				Console.WriteLine("The user, {0}, was not granted access to {1}, {2}, {3}, {4}.  Error: {5}", _vaultUser, _SGMASTER_DB_NAME, _SGVAULT_DB_NAME, _SGVAULTINDEX_DB_NAME, _SGNOTIFY_DB_NAME, Ex.Message);
			}

			// On IIS 7 or later, four more accounts get access. The index pool account gets only
			// the vault and index databases, and the notify pool account gets vault, master and
			// notify.
			if (Helpers.GetIISMajorVersion() >= 7)
			{
				// grant the network identity user and IIS Application Pool accounts rights

				string strIIS7User = Helpers.GetIIS7IUserName();

				try
				{
					GrantExistingSqlLoginDBAccessAndAddRoleMember(GetSqlString(strIIS7User), new[] { _SGVAULT_DB_NAME, _SGMASTER_DB_NAME, _SGVAULTINDEX_DB_NAME, _SGNOTIFY_DB_NAME }, false);
				}
				catch (Exception Ex)
				{
					Console.WriteLine("The user, {0}, was not granted access to {1}, {2}, {3}, {4}.  Error: {5}", strIIS7User, _SGMASTER_DB_NAME, _SGVAULT_DB_NAME, _SGVAULTINDEX_DB_NAME, _SGNOTIFY_DB_NAME, Ex.Message);
				}

				try
				{
					GrantExistingSqlLoginDBAccessAndAddRoleMember(GetSqlString(VAULT_APPPOOL_USER), new[] { _SGVAULT_DB_NAME, _SGMASTER_DB_NAME, _SGVAULTINDEX_DB_NAME, _SGNOTIFY_DB_NAME }, false);
				}
				catch (Exception Ex)
				{
					Console.WriteLine("The user, {0}, was not granted access to {1}, {2}, {3}, {4}.  Error: {5}", VAULT_APPPOOL_USER, _SGMASTER_DB_NAME, _SGVAULT_DB_NAME, _SGVAULTINDEX_DB_NAME, _SGNOTIFY_DB_NAME, Ex.Message);
				}

				try
				{
					GrantExistingSqlLoginDBAccessAndAddRoleMember(GetSqlString(INDEX_APPPOOL_USER), new[] { _SGVAULT_DB_NAME, _SGVAULTINDEX_DB_NAME }, false);
				}
				catch (Exception Ex)
				{
					Console.WriteLine("The user, {0}, was not granted access to {1}, {2}.  Error: {3}", INDEX_APPPOOL_USER, _SGVAULT_DB_NAME, _SGVAULTINDEX_DB_NAME, Ex.Message);
				}

				try
				{
					GrantExistingSqlLoginDBAccessAndAddRoleMember(GetSqlString(NOTIFY_APPPOOL_USER), new[] { _SGVAULT_DB_NAME, _SGMASTER_DB_NAME, _SGNOTIFY_DB_NAME }, false);
				}
				catch (Exception Ex)
				{
					Console.WriteLine("The user, {0}, was not granted access to {1}, {2}, {3}.  Error: {4}", NOTIFY_APPPOOL_USER, _SGMASTER_DB_NAME, _SGVAULT_DB_NAME, _SGNOTIFY_DB_NAME, Ex.Message);
				}
			}

			// The extra account is granted only when _vaultUser matches _netIdentityUserIIS6
			// ignoring case and the local machine has the _netIdentityUserIIS5 account. Errors are
			// swallowed after one console line.
			if (String.Compare(_vaultUser, _netIdentityUserIIS6, true) == 0 && Permissions.UserAccountExistsOnLocalMachine(_netIdentityUserIIS5))
			{
				try
				{
					Console.WriteLine("Adding role for ASPNET in addition to NET AUTHORITY user");
					GrantExistingSqlLoginDBAccessAndAddRoleMember(GetSqlString(_netIdentityUserIIS5), new[] { _SGVAULT_DB_NAME, _SGMASTER_DB_NAME, _SGVAULTINDEX_DB_NAME, _SGNOTIFY_DB_NAME }, true);
				}
				catch
				{
					Console.WriteLine("Unable to add extrea role for ASPNET");
				}
			}

			ProgressText(true, "OK");

			// The four upgrade scripts run in this order. The first failing statement in any of
			// them is rethrown and ends the upgrade through the outer catch.
			DoSqlCommandsFromFile("master_upgrade.sql", "\tUpgrading DorlaRen master database schema...");

			DoSqlCommandsFromFile("vault_upgrade.sql", "\tUpgrading DorlaRen source control database schema...");

			DoSqlCommandsFromFile("index_upgrade.sql", "\tUpgrading DorlaRen indexing database schema...");

			DoSqlCommandsFromFile("notify_upgrade.sql", "\tUpgrading DorlaRen notification database schema...");

			// With prior versions of SQL Server, the udfs and stored procedures will fail to compile if the database was
			// considered to be in use.  (the installer shuts down the web app before attempting changes, but the connection doesn't go away right away).
			// sleep here and wait until the database has only one "user" (which is probably the one running the installer)

			if (_nSQLServerMajorVer < SQL_SERVER_2008)
			{
				ProgressText("\tWaiting for upgrade connection to sgvault database to be released...");

				// Polls up to 121 times (nCtr 0 through 120), sleeping 500 ms after each check, so
				// the longest wait is about 60.5 seconds. The loop stops as soon as
				// CheckForConnToSgvaultDB returns 0. A still-active connection is only reported
				// and does not stop the upgrade.
				int nActive = 1;
				int nCtr;
				for (nCtr = 0; nActive > 0 && nCtr <= 120; nCtr++)
				{
					nActive = CheckForConnToSgvaultDB();
					Thread.Sleep(500); // sleep 500ms
				}

				if (nActive == 0)
				{
					ProgressText(true, "OK");
				}
				else
				{
					ProgressText(true, "Waited more than 1 minute, sgvault connection still active");
				}
			}

			DoSqlCommandsFromFile("master_sp.sql", "\tUpgrading DorlaRen master stored procedures...");

			if (bOverwriteUserInfo)
			{
				// The hashed admin password has single quotes doubled before it goes inside the
				// N'' literal passed to spchangepassword for user id 1.
				strSql = string.Format("EXEC [sgmaster].dbo.spchangepassword @userid=1, @password=N'{0}'", GetSqlString(_adminPwHashed));
				ExecuteSqlCommand(strSql);
			}

			#region check for shares and perform upgrade script
			// The block runs whenever the schema is below either constant, and then checks a
			// second time below whether the share scripts are needed.
			if ((nSchemaVersion < DBVERSION_UPGRADE_FIX_SHARES) ||
				(nSchemaVersion < DBVERSION_UPGRADE_3_1))
			{
				try
				{
					//First, check to see if the repid's are populated
					strSql = @"USE sgvault; IF EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[fixshares_3100]') and OBJECTPROPERTY(id, N'IsTable') = 1) SELECT repids FROM dbo.fixshares_3100";
					myCmd = GetSqlCommand(strSql);
					myCmd.CommandTimeout = SQL_TIMEOUT;
					
					// If the fixshares_3100 table doesn't exist, the IF returns no result set, so
					// ExecuteScalar returns null. Otherwise strRepIDs holds the repids text, which
					// is inserted unchanged into IN ( ) filters in the check scripts.
					string strRepIDs = (string)myCmd.ExecuteScalar();

					// When strRepIDs is null here, the check scripts get no filter text and run
					// against every repository.
					if (nSchemaVersion < DBVERSION_UPGRADE_FIX_SHARES || strRepIDs != null)
					{
						ExecuteSqlCommand(@"USE sgvault; IF EXISTS (SELECT * FROM dbo.sysobjects WHERE id = object_id(N'[dbo].[triginsfsobjectversions]') and OBJECTPROPERTY(id, N'IsTrigger') = 1) DROP TRIGGER [dbo].[triginsfsobjectversions]; IF EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[trigupdtrepositories]') and OBJECTPROPERTY(id, N'IsTrigger') = 1) DROP TRIGGER [dbo].[trigupdtrepositories]; IF EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[trigupdttransactions]') and OBJECTPROPERTY(id, N'IsTrigger') = 1) DROP TRIGGER [dbo].[trigupdttransactions]");
						// The _3100 insert trigger exists only while the two check scripts run. It
						// is dropped again before vault_upgrade.sql is run a second time.
						ExecuteSqlCommand(@"CREATE TRIGGER [triginsfsobjectversions_3100] ON [sgvault].[dbo].[tblfsobjectversions] AFTER INSERT AS BEGIN SET NOCOUNT ON; INSERT INTO tbltransactionfsobjectversions ( txid, objid, lastobjversion ) SELECT origintxid, objid, objversion FROM INSERTED; SET NOCOUNT OFF; END;");

						// We always check shares. Since triggers have been dropped, not doing this will cause shares to be wiped out on every new version commit
						DoSqlCommandsFromFile("check-shares.sql", "\tChecking Vault share information...", strRepIDs);
						DoSqlCommandsFromFile("check-folder-entries.sql", "\tChecking Vault folder entry information...", strRepIDs);

						ExecuteSqlCommand(@"USE sgvault; IF EXISTS (SELECT * FROM dbo.sysobjects WHERE id = object_id(N'[dbo].[triginsfsobjectversions_3100]') and OBJECTPROPERTY(id, N'IsTrigger') = 1) DROP TRIGGER [dbo].[triginsfsobjectversions_3100]");

						//Then repeat the original vault upgrade commands
						DoSqlCommandsFromFile("vault_upgrade.sql", "\tRunning upgrade DorlaRen source control database schema after checking shares and folder entries...");

						//Then check to see if there was a problem and send a message back indicating that
						myCmd.CommandTimeout = SQL_TIMEOUT;
						// Reruns the same fixshares_3100 query. Any non-null repids remaining
						// after the checks is treated as a failure with ExitCode 453.
						strRepIDs = (string)myCmd.ExecuteScalar();
						if (strRepIDs != null)
						{
							strRepIDs = "UpgradeExistingDatabases (Vault 3.1 Upgrade) failed: \r\n\tThere was a problem encountered while checking shared items.  Please contact DorlaRen Technical Support.";

							Console.WriteLine(strRepIDs);
							Console.Out.Flush();

							Console.WriteLine("Putting sgvault database in back in multi-user mode.");
							ExecuteSqlCommand("ALTER DATABASE sgvault SET MULTI_USER");
							TouchWebConfig();

							ExitCode = 453;

							// This exception is caught just below and then again by the outer
							// catch, so MULTI_USER and TouchWebConfig run three times on this path
							// before the exception leaves the method.
							throw new Exception(strRepIDs);
						}
					}
				}
				catch (Exception Ex)
				{
					Console.WriteLine("UpgradeExistingDatabases (Vault 3.1 Upgrade) failed: \r\n\t{0}:{1}", Ex.Message, Ex.GetType().ToString());
					Console.Out.Flush();

					Console.WriteLine("Putting sgvault database in back in multi-user mode.");
					ExecuteSqlCommand("ALTER DATABASE sgvault SET MULTI_USER");
					TouchWebConfig();

					ExitCode = 453;

					// Every failure inside the share-check block, including SQL errors from the
					// check scripts, ends here with ExitCode 453.
					throw Ex;
				}
			}
			#endregion

			// Same bounded wait of about 60.5 seconds as before the master procedures, repeated
			// before the vault stored procedures are recompiled.
			if (_nSQLServerMajorVer < SQL_SERVER_2008)
			{
				// Wait again until nobody else is accessing the DB before the stored procedures are recompiled.
				ProgressText("\tWaiting again for upgrade connection to sgvault database to be released...");

				int nActive = 1;
				int nCtr;
				for (nCtr = 0; nActive > 0 && nCtr <= 120; nCtr++)
				{
					nActive = CheckForConnToSgvaultDB();
					Thread.Sleep(500); // sleep 500ms
				}

				if (nActive == 0)
				{
					ProgressText(true, "OK");
				}
				else
				{
					ProgressText(true, "Waited more than 1 minute, sgvault connection still active");
				}
			}

			DoSqlCommandsFromFile("vault_sp.sql", "\tUpgrading DorlaRen source control stored procedures...");

			DoSqlCommandsFromFile("index_sp.sql", "\tUpgrading the DorlaRen indexing stored procedures...");
			// Seed data is loaded only into index and notify databases whose schema this run
			// created. Existing databases keep their rows.
			if (bDdlExecuted[3])
			{
				DoSqlCommandsFromFile("index_data.sql", "\tAdding Data to DorlaRen indexing database...");
			}


			DoSqlCommandsFromFile("notify_sp.sql", "\tUpgrading the DorlaRen notification stored procedures...");
			if (bDdlExecuted[4])
			{
				DoSqlCommandsFromFile("notify_data.sql", "\tAdding Data to DorlaRen notification database...");
			}

			DateTime dtUpgradeCompleted = DateTime.UtcNow;

			// Runs inside the single-user section, so a failure here also goes through the catch
			// that restores MULTI_USER.
			UpdateUpgradeHistoryTable(dtUpgradeStart, dtUpgradeCompleted);
			}
			catch
			{
				Console.WriteLine("Putting sgvault database in back in multi-user mode.");
				ExecuteSqlCommand("ALTER DATABASE sgvault SET MULTI_USER");
				TouchWebConfig();
				throw;
			}

			// Normal completion path. The catch above covers only failures, so multi-user mode is
			// restored here as well.
			Console.WriteLine("Putting sgvault database in back in multi-user mode.");
			ExecuteSqlCommand("ALTER DATABASE sgvault SET MULTI_USER");
			TouchWebConfig();

			try
			{
				// reset master database context in case we are installing NT user identity
				SqlCommand resetMasterCmd = new SqlCommand(String.Format("USE {0};", strCurrentDatabase), _myConn);
				resetMasterCmd.ExecuteNonQuery();
			}
			catch
			{
			}

			// Options are only changed when the major version is 9 or higher, and they are
			// restored under the same condition. For databases that didn't exist, this restores the default false values.
			if (_nSQLServerMajorVer >= 9)
			{
				ResetSQLOptionsAfterInstall(_SGMASTER_DB_NAME, bOriginalJobStateValues[0], bOriginalEnableStateValues[0], bOriginalTruncOutValues[0]);
				ResetSQLOptionsAfterInstall(_SGVAULT_DB_NAME, bOriginalJobStateValues[1], bOriginalEnableStateValues[1], bOriginalTruncOutValues[1]);
				ResetSQLOptionsAfterInstall(_SGDRAGNET_DB_NAME, bOriginalJobStateValues[2], bOriginalEnableStateValues[2], bOriginalTruncOutValues[2]);
				ResetSQLOptionsAfterInstall(_SGVAULTINDEX_DB_NAME, bOriginalJobStateValues[3], bOriginalEnableStateValues[3], bOriginalTruncOutValues[3]);
				ResetSQLOptionsAfterInstall(_SGNOTIFY_DB_NAME, bOriginalJobStateValues[4], bOriginalEnableStateValues[4], bOriginalTruncOutValues[4]);
			}

			ProgressText(true, "Database upgrade succeeded!");
		}

		#endregion

		#region SCRIPT EXECUTION

		/// <summary>
		/// Loads a named script, patches it, splits it into GO-separated batches and runs them one
		/// by one, advancing progressBar1 after each batch. strMisc is only used for
		/// check-shares.sql and check-folder-entries.sql, where it becomes the contents of a repid
		/// IN ( ) filter.
		/// </summary>
		private void DoSqlCommandsFromFile(string filename, string label, string strMisc)
		{
			Console.WriteLine("Executing commands in " + filename);

			StringBuilder contents = new StringBuilder();

			contents.Append(GetFile(filename));

			// alter collations
			if (String.Compare(filename, "vault_ddl.sql", true) == 0 || String.Compare(filename, "master_ddl.sql", true) == 0 || String.Compare(filename, "dragnet_ddl.sql", true) == 0 || String.Compare(filename, "notify_ddl.sql", true) == 0)
			{
				if (!String.IsNullOrEmpty(_strDbCaseInsensitiveCollation))
				{
					Console.WriteLine(" substituting collation for {0} with collation {1}", filename, _strDbCaseInsensitiveCollation);
					contents.Replace("--INSTALL_USE CCCCCCCC", String.Format(" COLLATE {0}", _strDbCaseInsensitiveCollation));
				}
			}
			else if (String.Compare(filename, "index_ddl.sql", true) == 0)
			{
				// special case for indexing database

				string strCaseSensitiveCollationPickedForVaultIndexDb = null;

				// Looks up the case-sensitive name among the server's collations. A null name is
				// sent as DBNull, which matches no row and returns null.
				SqlCommand sqlCmd = new SqlCommand("SELECT name FROM ::fn_helpcollations() WHERE name = @name", _myConn);
				sqlCmd.Parameters.AddWithValue("@name", (object)_strDbCaseSensitiveCollation ?? DBNull.Value);
				try
				{
					strCaseSensitiveCollationPickedForVaultIndexDb = (string) sqlCmd.ExecuteScalar();
				}
				catch (Exception)
				{
					strCaseSensitiveCollationPickedForVaultIndexDb = null;
					Console.WriteLine(" Could not ascertain validity of collation {0}.  Using {1} (case insensitive) collation instead.", _strDbCaseSensitiveCollation, _strDbCaseInsensitiveCollation);
				}

				// A collation that is missing or can't be checked falls back to the
				// case-insensitive one, e.g. a lookup returning null picks
				// _strDbCaseInsensitiveCollation. If both are empty, the placeholder is left as a
				// comment.
				strCaseSensitiveCollationPickedForVaultIndexDb = String.IsNullOrEmpty(strCaseSensitiveCollationPickedForVaultIndexDb) ? _strDbCaseInsensitiveCollation : _strDbCaseSensitiveCollation;

				if (!String.IsNullOrEmpty(strCaseSensitiveCollationPickedForVaultIndexDb))
				{
					Console.WriteLine(" substituting collation for {0} with collation {1}", filename, strCaseSensitiveCollationPickedForVaultIndexDb);
					contents.Replace("--INSTALL_USE CCCCCCCC", String.Format(" COLLATE {0}", strCaseSensitiveCollationPickedForVaultIndexDb));
				}
			}
			else if (strMisc != null && strMisc.Length > 0)
			{
				// special case for upgrading Vault
				if (String.Compare(filename, "check-shares.sql", true) == 0)
				{
					// Replace only takes effect if the script contains the marker line character
					// for character. A script without it runs unfiltered.
					contents.Replace(
					  "/*FILTER_REPOSITORIES*/ SELECT r.repid, r.currenttxid FROM tblrepositories r",
					  "/*FILTER_REPOSITORIES*/ SELECT r.repid, r.currenttxid FROM tblrepositories r WHERE r.repid IN (" + strMisc + ")");
					contents.Replace(
					  "/*FILTER_REPOSITORIES*/ DELETE FROM s FROM dbo.tblfsobjectshares s INNER JOIN dbo.tblfsobjects r ON (r.objid = s.objid)",
					  "/*FILTER_REPOSITORIES*/ DELETE FROM s FROM dbo.tblfsobjectshares s INNER JOIN dbo.tblfsobjects r ON (r.objid = s.objid) WHERE r.repid IN (" + strMisc + ")");
				}
				else if (String.Compare(filename, "check-folder-entries.sql", true) == 0)
				{
					contents.Replace(
					  "/*FILTER_REPOSITORIES*/ SELECT r.repid FROM tblrepositories r",
					  "/*FILTER_REPOSITORIES*/ SELECT r.repid FROM tblrepositories r WHERE r.repid IN (" + strMisc + ")");
				}
			}

			string strSQL = contents.ToString();

			// Execute the commands separately (so we can back out on errors).  
			ArrayList al = GetSqlCommandsFromFile(strSQL);

			// The bar is sized to the number of batches. A script with no GO-terminated batch
			// leaves Maximum at 0 and runs nothing.
			progressBar1.Maximum = al.Count;
			progressBar1.Value = 0;

			ProgressText(label);
			
			foreach (string strCmd in al)
			{
				try
				{
					ExecuteSqlCommand(strCmd);
				}
				catch (Exception Ex)
				{
					Console.WriteLine("Error executing SQL command in " + filename + "-------\r\n " + strCmd + " \r\n--------");
					Console.WriteLine(Ex.Message);
					// Logs the failing batch text and rethrows the original exception. Batches
					// already executed are not undone here.
					throw;
				}

				// Update the progress.
				this.progressBar1.Value += 1;
				// Refreshes the text box after every batch so progress stays visible during long
				// scripts running on the UI thread.
				this.textBoxProgress.Update();
			}

			ProgressText(true, "OK");
			
			Console.WriteLine("DoSqlCommandsFromFile completed successfully.");
		}
		
		private void DoSqlCommandsFromFile(string filename, string label)
		{
			DoSqlCommandsFromFile(filename, label, string.Empty);
		}

		/// <summary>
		/// Only text followed by "\r\nGO" becomes a command, e.g. "A\r\nGO\r\nB\r\nGO" yields "A"
		/// and "B". "A\r\nGO\r\nB" yields only "A" because the text after the last separator is
		/// never added.
		/// </summary>
		private ArrayList GetSqlCommandsFromFile(string strSQL)
		{
			ArrayList alRet = new ArrayList();

			int GoLoc = strSQL.IndexOf("\r\nGO");

			while (GoLoc != -1)
			{
				string strSqlCmd = strSQL.Substring(0, GoLoc).Trim();

				if (strSqlCmd.Length != 0)
				{
					alRet.Add(strSqlCmd);
				}

				// TrimStart drops the line break after GO and any blank lines, so the next search
				// finds the next separator. Empty batches between consecutive GO lines are skipped
				// by the length check.
				strSQL = strSQL.Substring(GoLoc + "\r\nGO".Length).TrimStart();

				GoLoc = strSQL.IndexOf("\r\nGO");
			}

			return alRet;
		}

		/// <summary>
		/// Creates a new command for each call, so its text and timeout are not shared with the
		/// _myCommand field used by ExecuteSqlCommand.
		/// </summary>
		private SqlCommand GetSqlCommand(string strSql)
		{
			SqlCommand myCmd = new SqlCommand(strSql, _myConn);
			myCmd.CommandTimeout = SQL_TIMEOUT;
			return myCmd;
		}

		/// <summary>
		/// Reuses the single _myCommand field for every statement, replacing its text each time.
		/// The timeout is set on every call, so any change made to the shared command elsewhere is
		/// overridden.
		/// </summary>
		private void ExecuteSqlCommand(string cmd)
		{	
			if (_myCommand == null) {
				_myCommand = new SqlCommand(cmd, _myConn);
			} else {
				_myCommand.CommandText = cmd;
			}

			_myCommand.CommandTimeout = SQL_TIMEOUT;
			_myCommand.ExecuteNonQuery();
		}

		#endregion

		#region New Identity and remote database assistance

		private string GetSqlString(string str)
		{
			// The only bad edge case of using the single quote method to prevent SQL injection
			// is when you put a variable in front of a LIKE-pattern match for characters.  We don't
			// do that, and don't need to.
			return str.Replace("'", "''");
		}

		#endregion
	}
}
