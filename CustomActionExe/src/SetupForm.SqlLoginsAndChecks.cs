using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;					// For the StringBuilder
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Security.Permissions;
using System.Security;
using System.Security.Principal;
using VaultLib;
using System.Management;

namespace CustomActionExe
{
	public partial class SetupForm : Form , IDisposable
	{
        private void AddTempASPPerms(int nIISVersion, Permissions perms, string strTempaAspDir, bool bCreateDir )
		{
			//[1/29/5] Issue 3424: The user need to be granted NTFS permission of Dynamic Cache Folder. 
			//We need to check the existance of it and grant the permission if it exists. to the identity/IUSR_/IWAM_ etc
			bool dirExists = Directory.Exists(strTempaAspDir);

			//Create the directory if dictated
			if (!dirExists)
			{
				// Without bCreateDir, a missing folder gets no permissions at all.
				if (bCreateDir)
				{
					Directory.CreateDirectory(strTempaAspDir);
					dirExists = true;
				}		
			}

			//Grant permissions if the directory exists 
			if (dirExists)
			{
				// Add permissions for IIS 6 in IIS 5 isolation mode if applicable
				if (nIISVersion == 6 && _netIdentityUser == _netIdentityUserIIS6
					&& Permissions.UserAccountExistsOnLocalMachine(_netIdentityUserIIS5)
					)
				{
					// Each grant has its own try so one failing account does not stop the rest.
					try
					{
						perms.AddDirectoryPermission( strTempaAspDir, _netIdentityUserIIS5 ); 
					}
					catch ( Exception exc )
					{
						System.Console.WriteLine( "Unable to add permissions for user {0} to directory: {1}.  Exception {2}", _netIdentityUserIIS5, strTempaAspDir, exc.Message );
					}
				}
				else if (nIISVersion >= 7)
				{
                    // Grant full control to IIS 7 user and app pools.

                    string iis7User = Helpers.GetIIS7IUserName();

                    // These IIS 7 grants have no try, so a failure here propagates to the caller
                    // and the remaining grants are skipped.
                    perms.AddDirectoryPermission(strTempaAspDir, iis7User);
                    perms.AddDirectoryPermission(strTempaAspDir, VAULT_APPPOOL_USER);
                    perms.AddDirectoryPermission(strTempaAspDir, SHADOW_APPPOOL_USER);
                    perms.AddDirectoryPermission(strTempaAspDir, INDEX_APPPOOL_USER);
                    perms.AddDirectoryPermission(strTempaAspDir, NOTIFY_APPPOOL_USER);
                    perms.AddDirectoryPermission(strTempaAspDir, TELRARA_APPPOOL_USER);
				}

				// Add permissions for identity user
				try
				{
					perms.AddDirectoryPermission( strTempaAspDir, _netIdentityUser ); 
				}
				catch ( Exception ex )
				{
					System.Console.WriteLine( "Unable to add permissions for user {0} to directory: {1}.  Exception: {2}", _netIdentityUser, strTempaAspDir, ex.Message );
				}

				// Add permission for Windows identity accounts that run IIS worker processes (IWAM and IUSR).
				// If _netIdentityUser is either IWAM_<machine name> or IUSR_<machine name>, this will be a 
				// no-op, because Windows user account names are case-insensitive.
				string iwamAcct = string.Empty;
				try
				{
					iwamAcct = string.Format( "IWAM_{0}", Environment.MachineName );
					
					// If _netIdentifyUser == IWAM_<machine name> then modify the iwaAcct to have a domain
					// name prefix, otherwise the Permissions.AddDirectoryPermission call will fail while
					// setting the permission for the local computer, because it detects the presence of
					// a qualifying domain name in the account name.
					if ( string.Compare( _netIdentityUser, iwamAcct, true ) == 0 )
					{
						// The account is qualified with the domain name so the permission call
						// does not fail on an unqualified local name that matches the identity
						// user.
						iwamAcct = string.Format( "{0}\\{1}", Environment.UserDomainName, iwamAcct );
	                perms.AddDirectoryPermission(strTempaAspDir,  iwamAcct ); 
					}
				}
				catch( Exception exc )
				{
					System.Console.WriteLine( "Unable to add permissions for user {0} to directory: {1}. Exception: {2}", iwamAcct, strTempaAspDir, exc.Message );
				}
        
				// Add permission for IWAM_<machine name> if the account exists

				// Construct a qualified name for the local machine
				string qualifiedIWAMName = string.Format( "{0}\\IWAM_{0}", Environment.MachineName );

				if ( Permissions.UserAccountExistsOnLocalMachine( qualifiedIWAMName ) )
				{
					try
					{
						perms.AddDirectoryPermission( strTempaAspDir, qualifiedIWAMName ); 
					}
					catch ( Exception exc )
					{
						System.Console.WriteLine( "Unable to add permissions for user {0} to directory: {1}. Exception: {2}", qualifiedIWAMName, strTempaAspDir, exc.Message );
					}

				}
        
				// Add permission for IUSR_<machine name> if the account exists.

				// Construct a qualified name for the local machine
				string qualifiedIUSRName = string.Format( "{0}\\IUSR_{0}", Environment.MachineName );

				if ( Permissions.UserAccountExistsOnLocalMachine( qualifiedIUSRName ) )
				{
					try
					{
						perms.AddDirectoryPermission( strTempaAspDir, qualifiedIUSRName ); 
					}
					catch ( Exception exc )
					{
						System.Console.WriteLine( "Unable to add permissions for user {0} to directory: {1}. Excpetion: {2}", qualifiedIUSRName, strTempaAspDir, exc.Message );
					}
				}
			}
		}

        private void AddTempASPPerms( int nIISVersion, Permissions perms, string strTempaAspDir )
		{
			// This overload always creates the folder if it is missing.
			this.AddTempASPPerms( nIISVersion, perms, strTempaAspDir, true );
		}

		/// <summary>
		/// Will grant the means to add/remove files/folders to the shadow folder cache
		/// for the shadow appPool, identity user, iis5 user, etc.
		///
		/// This is done for all users if we are 
		/// 
		/// a) Not the global cache location and
		/// b) Not using the existing Vault Shadow Folder's directory (strVaultShadowFolderDir)
		///
		/// </summary>
		/// <param name="strDir"></param>
		private void GrantPermissionsToShadowFolderCacheDirectory( string strDir )
		{
			if ( string.IsNullOrEmpty( strDir ) ) return;
			// If the the cache folder and the Vault Shadow Folder Directory (strDir)
			// do not share the same folder and do not match. . . 
			//
			// Our mission statement is to grant permissions on the 
			// shadow folder cache location to every shadow
			// account
			char sep = Path.DirectorySeparatorChar;
			string sepStr = sep.ToString();
			
			if ( strDir.EndsWith( sepStr ) )
			{
				// One trailing separator is removed so the paths compare the same with or without
				// it. For example, "C:\Cache\" becomes "C:\Cache".
				strDir = strDir.Substring( 0, strDir.Length - 1 );
			}
			
			string expandedShadowDir = Environment.ExpandEnvironmentVariables( strDir );
			
			if ( Directory.Exists( expandedShadowDir ) == false )
			{
				return;
			}
			
			ProgressText( false, "Checking permissions for shadow folder cache location, {0}...", expandedShadowDir );
			// Get the expanded directory in upper case
			string globalFolderMod = expandedShadowDir.ToUpper();
			
			// Get the global shadow folder cache directory minus the trailing '\'
			string shadCacDir = ( SHADOWFOLDER_CACHE_DIRECTORY.EndsWith( sepStr ) ) ? SHADOWFOLDER_CACHE_DIRECTORY.Substring( 0, SHADOWFOLDER_CACHE_DIRECTORY.Length - 1 ).ToUpper() : ( SHADOWFOLDER_CACHE_DIRECTORY.ToUpper() );
			// Both sides are expanded and uppercased so environment-variable forms and case
			// differences still match.
			string shadCacDirMod = Environment.ExpandEnvironmentVariables( shadCacDir ).ToUpper();
			
			// set the Local shadow folder path to the same stuff
			string vsfDir = ( string.IsNullOrEmpty( _strVaultShadowFolderDir ) == false ) ? ( ( _strVaultShadowFolderDir.EndsWith( sepStr ) ) ? _strVaultShadowFolderDir.Substring( 0, _strVaultShadowFolderDir.Length - 1 ).ToUpper() : (_strVaultShadowFolderDir.ToUpper() ) ) : ( string.Empty );
			
			// set the expanded shadow folder cache var to the expanded directory (envvars)
			string vsfDirMod = Environment.ExpandEnvironmentVariables( vsfDir ).ToUpper();
			
			// If the global shadow folder directory doesn't match the vault's shadow folder directory then split
			// what directory gets what : default | vaultshadowfolderdirectory
			// [ sgshadowfolder\cache -----> vaultshadowfolderdirectory ]
			if ( string.Compare( globalFolderMod, shadCacDirMod ) != 0 &&
			     !globalFolderMod.StartsWith( shadCacDirMod + System.IO.Path.DirectorySeparatorChar ) &&
			     string.Compare( globalFolderMod, vsfDirMod ) != 0 &&
			     !globalFolderMod.StartsWith( vsfDirMod + System.IO.Path.DirectorySeparatorChar ) )
			{
				Permissions perms = null;
				try
				{
					perms = new Permissions();
				}
				catch ( Exception ptXc )
				{
					System.Console.WriteLine( string.Format( "Unable to create a permissions interface for {0}. Exception: {1}", expandedShadowDir, ptXc.Message ) );
				}

				// If the Permissions object could not be created, no grants are attempted and the
				// method still reports Done.
				if ( perms != null )
				{
					// Add the identity user is _netIdentityUser to it
					try
					{
						perms.AddDirectoryPermission( expandedShadowDir, _netIdentityUser );
					}
					catch ( Exception iIdnXc )
					{
						System.Console.WriteLine( string.Format( "Unable to add permission to {0} for {1}. Exception: {2}", expandedShadowDir, _netIdentityUser, iIdnXc.Message ) );
					}

					// If IIS 7 then add in the IIS 7 user
					int iMajVer = Helpers.GetIISMajorVersion();
					// For IIS 7 and later both accounts share one try, so if the first grant fails
					// the app-pool grant is skipped.
					if ( iMajVer >= 7 )
					{
						try
						{
							string iis7User = Helpers.GetIIS7IUserName();
							
							perms.AddDirectoryPermission( expandedShadowDir, iis7User );
                            perms.AddDirectoryPermission(expandedShadowDir, SHADOW_APPPOOL_USER);
						}
						catch ( Exception ex )
						{
							System.Console.WriteLine( "Unable to add permissions to {0} for IIS 7 user/app pool . Exception: {1}", expandedShadowDir, ex.Message );
						}
					}

					// if IIS 6 add the IIS 6 in IIS 5 isolation mode user
					if ( iMajVer == 6 && _netIdentityUser == _netIdentityUserIIS6 && Permissions.UserAccountExistsOnLocalMachine( _netIdentityUserIIS5 ) )
					{
						try
						{
							perms.AddDirectoryPermission( expandedShadowDir, _netIdentityUserIIS5 );
						}
						catch ( Exception iisSixXc )
						{
							System.Console.WriteLine( string.Format( "Unable to add permissions to {0} for {1} on IIS 6 or IIS 6 in 'IIS 5 isolation mode'. Exception: {2}", expandedShadowDir, _netIdentityUserIIS5, iisSixXc.Message ) );
						}
					}
					
					// Add Permission for iwam user
					try
					{
						string iwamAcct = string.Format( "IWAM_{0}", Environment.MachineName );

						// If _netIdentifyUser == IWAM_<machine name> then modify the iwaAcct to have a domain
						// name prefix, otherwise the Permissions.AddDirectoryPermission call will fail while
						// setting the permission for the local computer, because it detects the presence of
						// a qualifying domain name in the account name.
						if ( string.Compare( _netIdentityUser, iwamAcct, true ) == 0 )
						{
							iwamAcct = string.Format( "{0}\\{1}", Environment.UserDomainName, iwamAcct );
							perms.AddDirectoryPermission( expandedShadowDir, iwamAcct ); 
						}
					}
					catch ( Exception iwamXc )
					{
						System.Console.WriteLine( string.Format( "Unable to add Permission to {0} for {1}. Exception: {2}", expandedShadowDir, Environment.UserDomainName + "\\IWAM_" + Environment.MachineName, iwamXc.Message ) );
					}
					
					// Add permission for iwam and iusr users
					// open .NET iwam user
					try
					{
						// The name is qualified with the machine name on both sides. On a machine
						// called WEB1 this gives "WEB1\IWAM_WEB1".
						string openDotNetIWAMUser = string.Format( "{0}\\IWAM_{0}", Environment.MachineName );
						if ( Permissions.UserAccountExistsOnLocalMachine( openDotNetIWAMUser ) )
						{
							perms.AddDirectoryPermission( expandedShadowDir, openDotNetIWAMUser );
						}
					}
					catch ( Exception oDNIXc )
					{
						System.Console.WriteLine( string.Format( "Unable to add permissions to {0} for IWAM_{1}. Exception: {2}", expandedShadowDir, Environment.MachineName, oDNIXc.Message ) );
					}

					// open .NET iusr user
					try
					{
						string openDotNetIUSRUser = string.Format( "{0}\\IUSR_{0}", Environment.MachineName );
						if ( Permissions.UserAccountExistsOnLocalMachine( openDotNetIUSRUser ) )
						{
							perms.AddDirectoryPermission( expandedShadowDir, openDotNetIUSRUser );
						}
					}
					catch ( Exception ex )
					{
						System.Console.WriteLine( string.Format( "Unable to add permissions to {0} for IUSR_{1}. Exception: {2}", expandedShadowDir, Environment.MachineName, ex.Message ) );
					}
				}
			}
			ProgressText( true, "Done" );
		}

		//
		// Grant the login any account to access the sgvault database in SQL server's database
		//
		// @return : True if granted; false otherwise
		//
		private bool GrantLogin()
		{
			// To grant the login to sql server
			string loginSQL = _vaultUser;
			
			System.Console.WriteLine("\tLogin used is: " + loginSQL);
			bool bWinLogin = GrantLoginInSQL( loginSQL, false );

			// If we're installing on IIS6 in "IIS 5 isolation mode", we also need to grant 
			// the ASPNET account access to the sgvault database server.
			if ( _bIsIIS6OrLater )
			{
				// To grant the login to sql server
				string logn = _netIdentityUserIIS5;

				System.Console.WriteLine("Granting login to '{0}'", logn);
				// This is passed as an extra login, because the account may not exist on this
				// system.
				GrantLoginInSQL( logn, true );
			}

			// Issue 4368
			if (Helpers.GetIISMajorVersion() >= 7)
			{
				string logn = Helpers.GetIIS7IUserName();
				GrantLoginInSQL( logn, true );
                GrantLoginInSQL( VAULT_APPPOOL_USER, true );
                GrantLoginInSQL(INDEX_APPPOOL_USER, true);
                GrantLoginInSQL(NOTIFY_APPPOOL_USER, true);
			}
			// Only the primary login's result is returned. The results of the extra logins are
			// ignored.
			return bWinLogin;
		}

		// Issue 3157: Did not grant the login to SQL server
		// @return True if login is granted; false otherwise.
		private bool GrantLoginInSQL( string strLogin, bool bExtraLogin )
		{
			bool bInSQL = false;
			bool bAdded = false;

			// Check whether the account exists in SQL server's syslogins.
			
			// The reason to do another query to check the existence is because the user may grant access to another server
			// account in silent installation.
			SqlCommand exists = new SqlCommand( "SELECT count(sid) FROM master.dbo.syslogins WHERE LOWER(name)=@name", _myConn );
			exists.Parameters.AddWithValue( "@name", strLogin.ToLower() );

			try
			{
				object objVal = exists.ExecuteScalar();
				// count() comes back as an int, so the direct cast holds. A nonzero count means
				// the login already exists and needs no grant. Names are compared lowercased on
				// both sides.
				bAdded = bInSQL = ( ( objVal != null ) && ( ( int )objVal != 0 ) );
			}
			catch(Exception exc)
			{
				// Failures for extra logins are only tolerated silently. Only the primary login
				// sets ExitCode.
				if (bExtraLogin == false)
				{
					System.Console.WriteLine("Error in GrantLogin: {0}", exc.Message);
					System.Console.Out.Flush();
					ExitCode = 900;
				}
			}

			if(!bInSQL)
			{
				// Issue 3157: Unable to install with login to SQL server
				// Grant the Windows account to access SQL server
				SqlParameter sp					= new SqlParameter();
				sp.ParameterName				= "@RETURN_VALUE";
				sp.Direction					= ParameterDirection.ReturnValue;
				sp.SqlDbType					= SqlDbType.Int;
				SqlCommand grantLogin			= new SqlCommand( "sp_grantlogin", _myConn );
				grantLogin.CommandType			= CommandType.StoredProcedure;
				grantLogin.Parameters.AddWithValue( "@loginame", strLogin );

				//grantLogin stored procedure returns 0 on success, 1 otherwise.
				grantLogin.Parameters.Add(sp);
				
				try
				{
					grantLogin.ExecuteNonQuery();
					// The procedure's return value is read from the ReturnValue parameter after
					// execution. Only 0 counts as success, and DBNull is treated as failure.
					if(sp.Value != DBNull.Value && (int)sp.Value == 0)
					{
						bAdded = true;
					}
				}
				catch(Exception excGrantLogin)
				{
					if (bExtraLogin == false) // We're trying to grant an account that may not be valid on this system.
					{
						System.Console.WriteLine("The stored procedure to grant a Windows Login database access failed.  {0}", excGrantLogin.Message);
						System.Console.Out.Flush();
                        ExitCode = 901;
					}
				}
			}
			else
			{
				System.Console.WriteLine("\t{0} exists. Nothing to do.", strLogin);
			}

			// A primary login that could not be added is fatal. The user is shown the error,
			// ExitCode becomes 902, and the exception stops the install. Extra logins only log a
			// hint.
			if( !bAdded )
			{
				if (bExtraLogin == false) // We're trying to grant an account that may not be valid on this system.
				{
					// A fatal error
					string strError = string.Format("The user, {0}, could not be added as a SQL Server login.  Please verify the windows account exists on this machine. \n\nNote, on some database collations check the case of the user's name.", 
													strLogin);
					System.Console.WriteLine(strError);
					MessageBox.Show(this, strError, MSGBOXTITLE);
                    ExitCode = 902;
					throw new Exception( strError );
				}
				else
				{
					string strError = string.Format("The user, {0}, could not be added as a SQL Server login.  If you are running IIS6 in IIS5 isolation mode you must manually grant the {1} user access to sgvault database as _dbOwner. \n\nNote, on some database collations check the case of the user's name.", 
													strLogin, strLogin);
					System.Console.WriteLine(strError);
				}
			}
			else
			{
				System.Console.WriteLine("GrantLogin completed successfully.");
			}
			return (bAdded);
		}
		//
		// Prepare for executing SQL commands
		//
		private void PrepareForSqlCommands()
		{
			_myCommand					= new SqlCommand();
			_myCommand.Connection		= _myConn;
			// Every later command built on _myCommand shares this connection and timeout.
			_myCommand.CommandTimeout	= SQL_TIMEOUT;
		}

		//
		// Get hashed pw from db. Useful in upgrade.
		//
		private string GetHashedPwFromDb()
		{
			string returnStr = null;
			System.Console.WriteLine("Trying to get the hashed pw from the db.");

			string sqlCommand = string.Format("select password from {0}.dbo.users where userid=1", _SGMASTER_DB_NAME);
			SqlCommand getPw = GetSqlCommand( sqlCommand );
			try
			{
				// The first attempt reads users in the master database. On any error the code
				// falls back to tblusers in the vault database. Null is returned if both fail.
				returnStr = (string)getPw.ExecuteScalar();
				System.Console.WriteLine("Successfully got existing pw.");
			}
			catch(Exception exc)
			{
				System.Console.WriteLine("Error getting hashed pw from the db: {0}  Trying again with tblusers", exc.Message);
				sqlCommand = string.Format("select password from {0}.dbo.tblusers where userid=1", _SGVAULT_DB_NAME);
				getPw = GetSqlCommand( sqlCommand );
				returnStr = null;
				try
				{
					returnStr = (string)getPw.ExecuteScalar();
					System.Console.WriteLine("Successfully got existing pw.");
				}
				catch(Exception exc2)
				{
					System.Console.WriteLine("Error getting hashed pw from the db: {0}", exc2.Message);
					returnStr = null;
				}
			}
			return returnStr;
		}

		///continue installation or skip?
		///2: createnew
		///3: dropold
		///4: upgradeold
		///-1:cancel
		///
		private int CheckDatabaseFate()
		{
			// Initialize as -1
			int nFate = -1;

			ProgressText("Checking for existing databases...");

			// The databases we'll check for
			string[] arDbNames = new string[]{ _SGVAULT_DB_NAME, _SGDRAGNET_DB_NAME, _SGMASTER_DB_NAME };
			
			// Do the databases exist?
			bool dbsExist = CheckForExistingDatabases( arDbNames, false );
		
			// if the databases don't exist we don't need to drop or keep the existing
			if(!dbsExist)
			{
				ProgressText(true, "Not found.");
				nFate = 2;
			}
			else
			{
				ProgressText(true, "Found.");
				ProgressText("Asking for database's fate...");
				// Dialog user to see if they should drop db or upgrade db
				// Check the entries
				if(!_bSilent)
				{
					// Yes keeps the database (4). No asks for confirmation, and Cancel stops the
					// install with ExitCode -150.
					DialogResult result = MessageBox.Show(this, "You already have a database at this server. Do you want to keep this database?", MSGBOXTITLE,
						MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1 );
					if(result == DialogResult.Yes)
					{
						ProgressText(true, "Keep existing.");
						nFate = 4;
					}
					else if(result == DialogResult.No)
					{
						System.Console.WriteLine("\tUser said to drop it and create a new one. Asking for confirmation.");
						// Confirm the dropping
						string strMsg = "Are you sure you want to drop your database? \nChoosing 'Yes' will permanently remove the database; 'No' will keep the existing database, and 'Cancel' will cancel the install.";

						// The confirmation defaults to the second button (No), which keeps the
						// database, so dropping needs an explicit Yes.
						result = MessageBox.Show(this, strMsg, MSGBOXTITLE,
							MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2 );

						if(result == DialogResult.Yes)
						{
							ProgressText(true, "Dropping database");
							nFate = 3;
						}
						else if(result == DialogResult.Cancel)
						{
							ProgressText(true, "Cancelling install.");
							nFate = -1;
							ExitCode = -150;
						}
						else
						{
							ProgressText(true, "Keep existing.");
							nFate = 4;
						}
					}
					else
					{
						ProgressText(true, "Cancelling install without dropping the database.");
						nFate = -1;
						ExitCode = -150;

					}
				}
				else
				{
					// In silent mode, the _bDropDb flag alone decides between keep (4) and drop
					// (3).
					if(!_bDropDb)
					{
						ProgressText(true, "Keep existing.");
						nFate = 4;
					}
					else if(_bDropDb)
					{
						ProgressText(true, "Dropping database.");
						nFate = 3;
					}
				}
			}
			return nFate;
		}

		//
		// Check the SQL server requirements.
		//
		// Returns -1 if check failed in database errors;
		//          0 if check failed in SQL server version incompatibility;
		//          1 otherwise.
		//
		private int CheckSQLRequirements( out int nSQLServerMajorVer )
		{
			int nSQLValid = -1; // Mean check failed in database errors.
			nSQLServerMajorVer = -1;

			ProgressText("Verifying the SQL Server requirements...");

			// Version requirement
			try
			{
				// Retrieve the version
				SqlCommand sqlCommand = null;
			
				// Execute query
				sqlCommand = new SqlCommand( "SELECT CAST(SERVERPROPERTY('ProductVersion') AS [nvarchar](64))", _myConn );

				// Determine the server version
				string sqlExecVersion = (string)sqlCommand.ExecuteScalar();
				System.Console.WriteLine("\tUser is trying to install to Microsoft SQL version " + sqlExecVersion);

				// Determine the SQL version
				int nDot = sqlExecVersion.IndexOf(".");
				if( nDot > 0 )
				{
					// The major version is the text before the first dot, so "10.50.1600.1" gives
					// 10. If there is no dot, the version stays -1 and is treated as incompatible.
					nSQLServerMajorVer = int.Parse( sqlExecVersion.Substring( 0, nDot ) );
				}

				// Any major version below 9 is rejected.
				if( nSQLServerMajorVer < 9)	// Version 8 is SQL Server 2000; version 9 is SQL Server 2005
				{
					ProgressText(true, "Incompatible SQL version found!");

					MessageBox.Show(this,
									string.Format( "You have version {0} of SQL Server, but {1} or better is required.", sqlExecVersion, MIN_SQL_SERVER_VERSION ),
									MSGBOXTITLE );
					nSQLValid = 0;	// Mean check failed in SQL version incompatibility;
				}
				else
				{
					ProgressText(true, "OK");
					nSQLValid = 1;
				}
			}
			catch(Exception exc)
			{
				ExitCode = 250;

				ProgressText(true, "Failed.");
				System.Console.WriteLine("CheckSQLRequirements() failed: {0}", exc.Message);

				// The connection is closed before rethrowing, so a failed check leaves no open
				// session.
				if(DatabaseConnected == true)
					_myConn.Close();

				throw exc;
			}

			if(nSQLValid == -1 || nSQLValid == 0)
			{
				// An incompatible version also closes the connection, so callers must reconnect
				// before issuing further commands.
				if(DatabaseConnected == true)
					_myConn.Close();
			}
			return (nSQLValid);
		}

		//
		// ConnectToDatabase() -- connect to datebase for later operations (unattended)
		//
		// Returns True on success, false otherwise (ex. if the connection failed,
		// or the user cancelled the operation)
		//
		private bool ConnectToDatabase()
		{
			return ( ConnectToDatabase( null, false ) );
		}

		private bool ConnectToDatabase( string server, bool bWindowsAuth )
		{
			bool b_return = false;

			ProgressText("Connecting to the SQL Server...");
			//
			// Use silent installation or not.
			//
			if(_bSilent)
			{
				//[1/18/05] Issue 3390: Usability - Checkbox is required - SQL database: Data source is required. SqlServer field is required. 
				//If the radio button Windows Authentication mode is down, you should not need to select
				//check box. 
				if(_sqlServer == null || _sqlServer == "")
				{
					// In silent mode an empty server name defaults to the local instance.
					_sqlServer = "(local)";
				}

				try
				{
					string connectionString = null;

					if(_bWindowsAuth)
					{
						// With Windows authentication, the account later granted SQL access is the
						// identity user.
						_vaultUser = _netIdentityUser;

						connectionString = string.Format( "Application Name='{0} Server Installation'; Server={1}; Integrated Security='true'", Brander.CompanyWithProductName, _sqlServer );
						_myConn = new SqlConnection( connectionString );
					}
					else
					{
						connectionString = string.Format( "Application Name='{0} Server Installation'; Server={1}; Database={2}; UID={3}; PWD={4}", Brander.CompanyWithProductName, _sqlServer, MASTER_DB, _sqlLogin, _sqlPw );
						_myConn = new SqlConnection( connectionString );
					}
					
					_myConn.Open();

					System.Console.WriteLine("ConnectToDatabase() completed successfully.");

					b_return		= true;
				}
				catch( Exception exc)
				{
					System.Console.WriteLine("ConnectToDatabase() failed: {0}", exc.Message);
                    System.Console.Out.Flush();
				}
				ProgressText(true, "OK");	
				return (b_return);
			}
			else // We need to ask user to input necessary database information.
			{
				FormSQLConnection formSQL = null;
				if(server == null)
				{
					formSQL = new FormSQLConnection();
				}
				else
				{
					// The dialog is prefilled with the given server, and _nAuthType 2 is passed as
					// its third flag.
					formSQL = new FormSQLConnection( server, _bWindowsAuth, (_nAuthType == 2), _bUninstall);
				}

				DialogResult result = formSQL.ShowDialog( this );
				System.Console.WriteLine("dialog result for uninstall is: {0}", result.ToString());
				try
				{
					if(result == DialogResult.OK)
					{
						// Retrieve the data associated with the dialog
						_sqlServer = formSQL.Server;
						_bWindowsAuth = formSQL.WindowsAuthMode;

						if(!_bWindowsAuth)
						{
							_sqlLogin = formSQL.Login;
							_sqlPw = formSQL.Password;
						}
						else
						{
							_vaultUser = _netIdentityUser;
						}
						ProgressText(true, "OK");
						_myConn = formSQL.Connection;
						b_return = true;
					}
					else
					{
						// Only Cancel is handled. Any other non-OK result returns false with no
						// ExitCode set.
						if (result == DialogResult.Cancel)
						{
							ProgressText( true, "Cancelled." );

							// If this is a regular server uninstall, ask is the users sure to drop off?
							if (_bRegularUninstall)
							{
								// For a regular uninstall, answering Yes continues the uninstall
								// without a database. No sets ExitCode -150 and ends.
								DialogResult c_result = MessageBox.Show(this, string.Format("The database connection cancelled. Do you want to continue Uninstalling the Server?"), 
																		 string.Format("{0} Uninstall", Brander.CompanyWithProductName), MessageBoxButtons.YesNo);
								if (c_result == DialogResult.No)
								{
									ProgressText( true, "Cancelling the Server Uninstall as per your request!" );
									ExitCode = -150;
									_bDone		= true;
									buttonCancel.Text = "OK";
								}

								b_return = false;
							}
							else
							{
								ProgressText( true, "Cancelling Server Configuration per your request!" );
								ExitCode = -100;
								_bDone		= true;
								buttonCancel.Text = "OK";

								b_return = false;
							}
						}

					}
				}
				catch( Exception exc )
				{
                    ExitCode = 200;

					ProgressText( true, "Failed" );

					System.Console.WriteLine("ConnectToDatabase() failed: {0}", exc.Message);
					System.Console.Out.Flush();

					throw exc;
				}
				finally
				{
					// The dialog is disposed on every path, but the connection it produced is kept
					// in _myConn.
					formSQL.Dispose();
				}
			}
			return b_return;
		}

		// Did we connect to the sql database?
		private bool DatabaseConnected
		{
			get
			{
				// The connection counts as connected only when it exists and is open. A closed or
				// broken connection counts as not connected.
				return _myConn != null && _myConn.State == ConnectionState.Open;
			}
		}

		//
		// Drop the existing database
		//
		private bool DropExistingDatabases()
		{
			bool b_return = false;

			ProgressText("Dropping Existing databases...");
			StringBuilder sqlCommand = new StringBuilder();

			bool masterDbExists = CheckForExistingDatabase( _SGMASTER_DB_NAME );
			bool vaultDbExists = CheckForExistingDatabase( _SGVAULT_DB_NAME );
			CheckForExistingDatabase( _SGDRAGNET_DB_NAME );
			bool vIndexDbExists = CheckForExistingDatabase( _SGVAULTINDEX_DB_NAME );
			bool nfDbExists = CheckForExistingDatabase( _SGNOTIFY_DB_NAME );

			string user = GetSqlString( _vaultUser );

			// The slots follow the order master, vault, dragnet, index, notify. Slot 2 is never
			// filled, so nothing is appended for it.
			string[] arDbSpecificCmds = new string[]{ string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };

			// if not the windows login, remove the lines about dropping sql server's login
			if(!_bWindowsAuth)
			{
				// Drop that login from any database context first
				arDbSpecificCmds[0] = string.Format("IF (EXISTS (SELECT uid FROM {0}..sysusers WHERE name = N'{1}')) EXEC {0}.dbo.sp_dropuser N'{1}'; ", _SGMASTER_DB_NAME, user);
				arDbSpecificCmds[1] = string.Format("IF (EXISTS (SELECT uid FROM {0}..sysusers WHERE name = N'{1}')) EXEC {0}.dbo.sp_dropuser N'{1}'; ", _SGVAULT_DB_NAME, user);
				arDbSpecificCmds[3] = string.Format("IF (EXISTS (SELECT uid FROM {0}..sysusers WHERE name = N'{1}')) EXEC {0}.dbo.sp_dropuser N'{1}'; ", _SGVAULTINDEX_DB_NAME, user);
				arDbSpecificCmds[4] = string.Format("IF (EXISTS (SELECT uid FROM {0}..sysusers WHERE name = N'{1}')) EXEC {0}.dbo.sp_dropuser N'{1}'; ", _SGNOTIFY_DB_NAME, user);
			}

			if(masterDbExists)
			{
				// SINGLE_USER WITH ROLLBACK IMMEDIATE disconnects other sessions so the DROP is
				// not blocked. The following USE switches into the database so the sp_dropuser
				// text appended next runs there.
				sqlCommand.AppendFormat("{0}; ALTER DATABASE {1} SET SINGLE_USER WITH ROLLBACK IMMEDIATE; USE {1}; ", USE_MASTER_DB, _SGMASTER_DB_NAME);
				sqlCommand.Append(arDbSpecificCmds[0]);
				// The script switches back to master before dropping, because a database cannot be
				// dropped while it is the current context. db_id guards against the database
				// having vanished since the existence check.
				sqlCommand.AppendFormat("{0}; IF (db_id('{1}') IS NOT NULL) DROP DATABASE {1};", USE_MASTER_DB, _SGMASTER_DB_NAME);
			}
			if(vaultDbExists)
			{
				sqlCommand.AppendFormat("{0}; ALTER DATABASE {1} SET SINGLE_USER WITH ROLLBACK IMMEDIATE; USE {1}; ", USE_MASTER_DB, _SGVAULT_DB_NAME);
				sqlCommand.Append(arDbSpecificCmds[1]);
				sqlCommand.AppendFormat("{0}; IF (db_id('{1}') IS NOT NULL) DROP DATABASE {1}; ", USE_MASTER_DB, _SGVAULT_DB_NAME);
			}
			if(vIndexDbExists)
			{
				sqlCommand.AppendFormat("{0}; ALTER DATABASE {1} SET SINGLE_USER WITH ROLLBACK IMMEDIATE; USE {1}; ", USE_MASTER_DB, _SGVAULTINDEX_DB_NAME);
				sqlCommand.Append(arDbSpecificCmds[3]);
				sqlCommand.AppendFormat("{0}; IF (db_id('{1}') IS NOT NULL) DROP DATABASE {1}; ", USE_MASTER_DB, _SGVAULTINDEX_DB_NAME);
			}
			if(nfDbExists)
			{
				sqlCommand.AppendFormat("{0}; ALTER DATABASE {1} SET SINGLE_USER WITH ROLLBACK IMMEDIATE; USE {1}; ", USE_MASTER_DB, _SGNOTIFY_DB_NAME);
				sqlCommand.Append(arDbSpecificCmds[4]);
				sqlCommand.AppendFormat("{0}; IF (db_id('{1}') IS NOT NULL) DROP DATABASE {1}; ", USE_MASTER_DB, _SGNOTIFY_DB_NAME);
			}

			// Drop databases and logons from master database context
			if(!_bWindowsAuth)
			{
				// The server login is dropped only after the database users mapped to it have been
				// removed in the blocks above. With Windows authentication the login is left in
				// place.
				sqlCommand.AppendFormat( "IF (EXISTS (SELECT * FROM master..syslogins WHERE name = N'{0}')) EXEC sp_droplogin N'{0}'; ", user );
			}

			// Put command initialization here
			SqlCommand removeDbs			= new SqlCommand( sqlCommand.ToString(), _myConn );
			// The drop script can take long on large databases, so it uses the setup timeout
			// instead of the default.
			removeDbs.CommandTimeout		= SQL_TIMEOUT;

			try
			{
				// Execute sql command
				removeDbs.ExecuteNonQuery();
				ProgressText(true,"OK");
				b_return = true;
			}
			catch(Exception exc)
			{
				ProgressText(true, "Failed.");
				System.Console.WriteLine(string.Format("Error dropping {0} database.  Make sure all connections to the {1} database are closed.  {2}", _SGVAULT_DB_NAME, _SGVAULT_DB_NAME, exc.Message));
                System.Console.Out.Flush();
                
                // Uninstall will not fail if it we don't drop the database. In an uninstall we just
                // leave the db behind in that case.
		
		        if ( _bUninstall == false && _bRegularUninstall == false )
                {
                    ExitCode = 275;
                
                    b_return = false;
                    throw exc;
                }
			}
			
			return b_return;
		}

		/// <summary>
		/// Check existance of databases on the database server
		/// </summary>
		/// <param name="arDatabases">The database names to check for.</param>
		/// <param name="bAllDBsMustExist">Must all of the supplied databases exist? If this value is false, then only one of the supplied databases need to exist.</param>
		/// <returns>True if the existing database were found; false otherwise.</returns>
		private bool CheckForExistingDatabases( string[] arDatabases, bool bAllDBsMustExist )
		{
			bool bFound = false;
			
			if ( arDatabases == null || arDatabases.Length == 0 )
            {
				return ( bFound );
            }

            // Use a dictionary for easy lookup.
			Dictionary<string, int> dbTmp = new Dictionary<string, int>( arDatabases.Length, StringComparer.InvariantCultureIgnoreCase );

			// Stash all the non-empty database names in the dictionary; throw out any duplicates 
			// (at present, the SW values are all stored lowercase, but use a case-insensitive comparison 
			// for safety).
			for ( int iIndex = 0; iIndex < arDatabases.Length; ++iIndex )
			{
				string strDb = arDatabases[ iIndex ];

				// Null or empty names are skipped, and names that differ only by case are stored
				// once, because the dictionary compares case-insensitively.
				if ( !string.IsNullOrEmpty( strDb ) && !dbTmp.ContainsKey( strDb ) )
				{
					dbTmp[ strDb ] = 1;
				}
			}

			// If our dictionary is not empty, then construct the query and execute it
			if ( dbTmp.Count > 0 )
			{
				SqlDataReader reader = null;

				try
				{
					StringBuilder sqlCommand = new StringBuilder( "SELECT DISTINCT name FROM master..sysdatabases WHERE LOWER(name) IN ( " );
					
					foreach ( KeyValuePair<string, int> kvp in dbTmp )
					{
						sqlCommand.AppendFormat( " LOWER(N'{0}'), ", GetSqlString( kvp.Key ) );
					}

					// Remove the last comma
					sqlCommand.Length -= 2;		

					// Append the closing delimiter
					sqlCommand.AppendFormat( ")", 0 );

					// Put command initialization here
					SqlCommand checkDbExistence = new SqlCommand( sqlCommand.ToString(), _myConn );

					reader = checkDbExistence.ExecuteReader( CommandBehavior.SingleResult );
				
					if ( reader != null )
					{
						while ( reader.Read() )
						{
							string strName = reader.GetString( 0 );

							// If we have the database name as a desired result, remove
							// it from the dictionary.
							if ( dbTmp.ContainsKey( strName ) )
							{
								dbTmp.Remove( strName );
							}

							// If not all databases must exist, then exit as soon as we 
							// find one.
							if ( !bAllDBsMustExist )
							{
								// When any one database is enough, the first returned row decides
								// the result, so the reader stops there.
								break;
							}
						}
					}

					// If all databases must exist, then the dictionary will be empty at this point
					if ( bAllDBsMustExist )
					{
						// In all-must-exist mode every requested name must have been removed, so
						// an empty dictionary means all were found.
						bFound = ( dbTmp.Count == 0 );
					}
					else
					{
						// Otherwise, at least one member is found not found in the dictionary; the search is successful
						bFound = ( dbTmp.Count < arDatabases.Length );
					}
				}
				catch ( Exception exc )
				{
					// A query failure is logged and not rethrown, so the caller sees false, the
					// same as "not found".
					System.Console.Out.WriteLine( "An error occurred checking for the existence " + ( ( arDatabases.Length == 1 ) ? "for the database, " + arDatabases[ 0 ] : "of multiple databases" ) + ". " + exc.Message );
					System.Console.Out.Flush();
				}
				finally
				{
					if ( reader != null && !reader.IsClosed )
					{
						reader.Close();
					}
				}
			}

            return ( bFound );
		}
		
		/// <summary>
		/// Check existance of a single database.
		/// </summary>
		/// <param name="strDatabase">The database to check for.</param>
		/// <returns>True if the database exists; false otherwise.</returns>
		private bool CheckForExistingDatabase( string strDatabase )
		{
			bool dbFound					= false;
			
			if ( !String.IsNullOrEmpty( strDatabase ) )
			{
				// Create an array of the one item, then pass call it.
				string[] arDatabases = new string[]{ strDatabase };
				// A single name is checked in all-must-exist mode, so true means exactly this
				// database exists.
				dbFound = CheckForExistingDatabases( arDatabases, true );
			}

			return dbFound;
		}


		/// <summary>
		/// Method used to grant dbaccess and add db_owner role membership to a SQL Login/Windows Account.
		/// This method will throw a ApplicationException if data validation fails and the bThrowOnError
		/// parameter is passed as true.  Also, if the bThrowOnError parameter is passed as true any database
		/// errors will result in the exception bubbling up.  Alternatively, if bThrowOnError is passed as
		/// false the method will return false in the case of invalid data validation or database errors;
		/// otherwise, the method will return true indicating success in granting dbaccess and adding the role
		/// membership for the supplied database and login.  If the data validation is overlooked and
		/// the database is not found, the application will continue to operate normally, but future operations
		/// may be affected because the database may not exist or the login/account in question may not
		/// have the required permissions on the database.
		/// </summary>
		/// <param name="strDatabase">The database name (case-insensitive).</param>
		/// <param name="strLogin">The SQL Login/Windows Account name (case-insensitive).</param>
		/// <param name="bThrowOnError">True if an exception should be thrown in the event of SQL and data validation errors.</param>
		/// <returns>True if dbaccess was granted, false otherwise (see method summary for exception behavior).</returns>
		private bool GrantDBAccessAndAddRoleMember( string strDatabase, string strLogin, bool bThrowOnError )
		{
			bool bSuccess = false;

			/// First check the supplied database.
			if ( !CheckForExistingDatabase( strDatabase ) )
			{
				System.Console.WriteLine( "An exception was encountered checking the existence of a database, " + strDatabase + " for the Login/Account of " + strLogin + " during the operation of granting database access and role membership." );

				if ( bThrowOnError )
				{
					// With bThrowOnError, a missing database becomes an ApplicationException.
					// Otherwise the method returns false.
					throw new ApplicationException( "The database " + strDatabase + " could not be found for user " + strLogin + ".  [Error: Invalid Database context on SetupForm::GrantDBAccessAndAddRoleMember()]." );
				}					

				return ( bSuccess );
			}

			// Detect any context switch for reverting to the original upon method exit.
			string strContext		= null;
			bool bSwitchContext		= false;

			try
			{
				// Get the current database context.
				SqlCommand grantDBAccess = new SqlCommand( "SELECT DB_NAME()", _myConn );
				strContext = ( string ) grantDBAccess.ExecuteScalar();

				// If the current database context and the supplied database name differ, then perform the context switch.
				if ( string.Compare( strContext, strDatabase, true ) != 0 )
				{
					bSwitchContext = true;
				}

				// Ready the command string.
				string strSqlLogin = GetSqlString( strLogin );
				// USE is prefixed only when the current database differs. The finally block below
				// switches back to the saved context so later commands on this shared connection
				// run where they did before.
				string strCmd = ( bSwitchContext ? "USE " + strDatabase + "; " : "" ) + 
								"EXEC sp_grantdbaccess N'" + strSqlLogin + "'; " + 
								"EXEC sp_addrolemember N'db_owner', N'" + strSqlLogin + "';";

				// Execute the command.
				ExecuteSqlCommand( strCmd );
				bSuccess = true;
			}
			catch ( Exception exc )
			{
				System.Console.WriteLine( "An exception was encountered granting DB Access on " + strDatabase + " to the SQL Login, " + strLogin + ".  " + exc.Message );

				if ( bThrowOnError )
				{
					throw;
				}
			}
			finally
			{
				if ( bSwitchContext )
				{
					try
					{
						// Restoring the context is best effort. A failure here must not hide the
						// outcome of the grant.
						ExecuteSqlCommand( "USE " + strContext );
					}
					catch
					{
						// Be quiet, best effort.
					}
				}	// if ( bSwitchContext )
			}		// finally

			return ( bSuccess );
		}

		/// <summary>
		/// Method used to grant dbaccess and add db_owner role membership to a SQL Login/Windows Account.
		/// This is just a convenience wrapper to call the ovderload which allows more fine-grained control
		/// of the parameters by substituting a default value for the bThrowOnError parameter.
		/// </summary>
		/// <param name="strDatabase">The database name (case-insensitive).</param>
		/// <param name="strLogin">The SQL Login/Windows Account name (case-insensitive).</param>
		/// <returns>True if dbaccess was granted, false otherwise (see method summary for exception behavior).</returns>
		private bool GrantDBAccessAndAddRoleMember( string strDatabase, string strLogin )
		{
			// This overload always throws on errors.
			return GrantDBAccessAndAddRoleMember( strDatabase, strLogin, true );
		}
	}
}
