/*
 * Handles saving a repository tree, licence checks, login and session teardown, plus read queries
 * for repositories, object version lists, branch points, tree deltas and users. Most public
 * methods open a VaultSqlConn through VaultServiceAPISystem.GetOpenSqlConn, hand the work to
 * VaultSqlSCC or VaultSqlSystem, then close the connection, and close it before rethrowing a
 * VaultDbException. Status travels as int codes compared with VaultServiceCodes.ALLOK, and each
 * later step runs only while the code is still ALLOK, so the first failing step decides the
 * result. Login runs LicenseCheck, then AuthenticateAndLogin inside one transaction, and builds
 * the session token. The token-checked GetRepositoryTreeDelta overload shares a static,
 * lock-guarded counter of invalid tokens.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Services.Description;
using System.Security.Principal;
using System.Management;


using VaultLib;
using VCDiff;
using VaultServiceBase;
using VaultServiceSQL;
using VaultPluginLib;
using GalviLio;

namespace VaultServiceAPILib
{
	public partial class VaultServiceAPI 
	{
		/// <summary>
		/// Writes a saved tree inside the caller's transaction in four steps: bubbled folders,
		/// history items, folder-entry deltas, then the tree skeleton. Each step runs only if the
		/// one before returned ALLOK. The method returns 1008 without touching the database when
		/// either tree is null or when repNew reports no bubbled folders.
		/// </summary>
		public static int SaveRepository(VaultTransactionContainer txContainer, VaultRepository repOld, VaultRepository repNew)
		{
			int nRet = 1008;
			if(repNew == null || repOld == null)
				return nRet;

    		StringBuilder sb = null;
			string strXmlOpenRoot = VaultServiceAPISystem.GetResourceString("SqlXmlOpenRoot");		
			string strXmlCloseRoot = VaultServiceAPISystem.GetResourceString("SqlXmlCloseRoot");
			string strSqlXmlBubbleFolders = null;

			nRet = 1;

			VaultFolders vBubResult = null;
			// Fills vBubResult with the folders repNew reports as bubbled; an empty result skips
			// every database write below and ends with 1008.
			repNew.ScanForBubbledFolders(out vBubResult);
			if(vBubResult.Count > 0)
			{
				strSqlXmlBubbleFolders = VaultServiceAPISystem.GetResourceString("SqlXmlBubbleFolders");
				// Builds one XML string: the open root, one formatted element per folder with its
				// ID and ObjVerID filled in, then the close root. For example, two folders give
				// open root, two elements, close root, sent in a single call.
				sb = new StringBuilder();
				sb.Append(strXmlOpenRoot);
				foreach(VaultFolder fld in vBubResult)
				{		
					sb.AppendFormat(strSqlXmlBubbleFolders, fld.ID, fld.ObjVerID);
				}
				sb.Append(strXmlCloseRoot);
				
				HybridDictionary nidMap = null;
				try
				{
					// On success nidMap maps each folder ID to a long array; entries 1, 2 and 3
					// are copied back below as the new ObjVerID, the Version and the value passed
					// to VaultDateTime for ModifiedDate.
					nRet = VaultSqlSCC.CreateBubbleFolders(txContainer.SQLConn, repNew.RepID, txContainer.TxID, sb.ToString(), out nidMap);

					if(nRet == VaultServiceCodes.ALLOK)
					{
						long [] nidEntry = null;
						foreach(VaultFolder fld in vBubResult)
						{
							// A folder with no map entry ends the loop with
							// VAULT_ERR_BUBBLE_FOLDER_CREATE_FAILURE. Folders handled earlier in
							// the loop keep their updated values.
							nidEntry = (long [])nidMap[ fld.ID ];
							if(nidEntry != null)
							{ 
								fld.ObjVerID = nidEntry[1];		
								fld.Version = nidEntry[2];
								fld.ModifiedDate = new VaultDateTime(nidEntry[3]);

								// Every bubbled folder gets the transaction's begin time, so all
								// of them share one TxDate.
								fld.TxDate = txContainer.dtBeginTx;

								// propagate pinned stuff
								if(fld.FolderEntries != null)
								{								
									foreach(VaultFSObject fld2 in fld.FolderEntries.Values)
									{		
										// Only child entries still marked -1 receive the folder's
										// new ObjVerID through PropagatePinnedParentObjVerID;
										// other entries keep their value.
										if(fld2.PinnedParentObjVerID == -1 )
										{						
											fld2.PropagatePinnedParentObjVerID(-1, fld.ObjVerID);
										}
									}
									
								}
							}
							else 
							{

								nRet = VaultServiceCodes.VAULT_ERR_BUBBLE_FOLDER_CREATE_FAILURE;	
								txContainer.SQLConn.LogMessage(VaultLogEntryType.ERROR, "Failed to bubble folder name: " + fld.Name + " ID:" + fld.ID 
									+ " version: " + fld.Version + " objverid: " + fld.ObjVerID);
									
								break;  // totally blew out
							}
						}
					}
				}
				catch(Exception ex)
				{
					// Any exception from creation or from reading nidMap is logged with its stack
					// trace and becomes 1103, which skips every later step.
					txContainer.SQLConn.LogMessage(VaultLogEntryType.ERROR, "Could not create bubble folders: " + ex.Message + ex.StackTrace);
					nRet = 1103;
				}
			}		
			else
				nRet = 1008;
					
			if(nRet == VaultServiceCodes.ALLOK)
			{
				// Find items that require packaging up for the history tables
				ScanTreeSaveData scanData = ScanTreesForSaveData(txContainer.TxID, txContainer.NewParentPaths, repOld.Root, repNew.Root, strXmlOpenRoot, strXmlCloseRoot);
				
				// Policy: Just log the failure and keep on truckin'
				// It's just history and we now have the ability to recreate this from scratch if necessary.
				try
				{
					// The scanData filled in just above, by comparing repOld.Root with
					// repNew.Root, supplies the three XML payloads used here and below. A failure
					// in this call sets nRet to 1103 and skips the folder-entry and tree saves.
					nRet = VaultSqlSCC.CreateHistoryItems(txContainer.SQLConn, txContainer.TxID,  scanData.HistoryXml);
				}
				catch(Exception ex)
				{
					txContainer.SQLConn.LogMessage(VaultLogEntryType.ERROR, "Could not create history items: " + ex.Message);
					nRet = 1103;
				}		

				if(nRet == VaultServiceCodes.ALLOK)
				{					
					try
					{
						nRet = VaultSqlSCC.SaveFoldersEntryDeltas(txContainer.SQLConn, scanData.FolderEntryDiffXml);
					}
					catch(Exception ex)
					{
						txContainer.SQLConn.LogMessage(VaultLogEntryType.ERROR, "Could not save folder entries: " + ex.Message);
						nRet = 1103;
					}					
				}

				// Let any error with this cause something drastic, this is expensive, this needs lots of DB space
				if(nRet == VaultServiceCodes.ALLOK)
				{	
					try
					{
						// A full tree is saved when RootVersion - 1 is a multiple of the interval,
						// and only a diff otherwise. With interval 10, RootVersion 11 gives 10 %
						// 10 = 0, so the full tree is saved; RootVersion 12 gives 1, so only the
						// diff. An interval of zero throws DivideByZeroException, which the catch
						// turns into VAULT_ERR_SAVE_TREE_FOLDERS.
						bool bOnlySaveDiffTree = ((repNew.RootVersion - 1) % VaultServiceAPISystem.GetSaveFullTreeInterval() != 0);				
						nRet = VaultSqlSCC.SaveCurrentTreeFolders(txContainer.SQLConn, repNew.RepID, txContainer.TxID, repOld.RevID, bOnlySaveDiffTree, scanData.TreeRevFolderDiffXml);

						if(nRet == VaultServiceCodes.ALLOK)
						{
							// set the new rev id on the tree
							repNew.RevID = txContainer.TxID;
							// After a successful save the new tree carries this transaction's ID
							// as RevID, and RepInfo mirrors the root version, so the next save has
							// the right base.
							repNew.RepInfo.RootVersion = repNew.Root.Version;
						}
					}
					catch(Exception ex)
					{
						txContainer.SQLConn.LogMessage(VaultLogEntryType.ERROR, "Could not save folder skeleton: " + ex.Message);
						nRet = VaultServiceCodes.VAULT_ERR_SAVE_TREE_FOLDERS;
					}
				} 
			}
			
			return nRet;
		}//end saveRepository
		/// <summary>
		/// Returns 0 when the licence is fine, a warning code for limits or expiry, or
		/// ERROR_SQLACCESS on any exception. The login "admin", compared case-insensitively, skips
		/// all checks and always gets 0. Normal users are checked before server users, and only the
		/// first limit exceeded is reported.
		/// </summary>
		public static int LicenseCheck(VaultSqlConn conn, string strLogin)
		{
			int nRet = 0;
           
			if (strLogin.ToLower() != "admin")
			{
		
				try
				{
					// The expiry date starts at MinValue and is passed by ref to countem, which
					// may set it. If it is still MinValue afterwards, no expiry date is known and
					// the date checks below are skipped.
					VaultDateTime vdtLicenseExpirationDate = VaultDateTime.MinValue;
					DateTime dtLicenseDate = vdtLicenseExpirationDate.GetDateTime(); ;


					int nNormalUsers = VaultSqlSystem.CountActiveUsers(conn, false);

					int nNormalMax = VaultServiceMisc.countem(ref dtLicenseDate);
				
					int nServerUsers = VaultSqlSystem.CountActiveUsers(conn, true);

					int nServerMax = VaultServiceMisc.countem(true, ref dtLicenseDate);

					vdtLicenseExpirationDate = new VaultDateTime(dtLicenseDate, VaultDateTime.LocalKind);
			
					// min value implies we don't know
					if(nNormalUsers > nNormalMax) 
					{
						nRet = VaultServiceCodes.WARNING_OVERLIMIT;
					}
					else if(nServerUsers > nServerMax)
					{
						nRet = VaultServiceCodes.WARNING_OVERLIMIT_SERVER;
					}
			
					// Within limits, fewer than 5 days left gives WARNING_ABOUTTOEXPIRE; 3.5 days
					// left gives the warning, and so does a date already passed, because TotalDays
					// is then negative. Over a limit with the date passed, the over-limit code
					// becomes WARNING_EXPIRED.
					if(vdtLicenseExpirationDate != VaultDateTime.MinValue)
					{
						if(nRet == 0)
						{
							TimeSpan ts = vdtLicenseExpirationDate.Subtract(VaultDateTime.Now);
							if(ts.TotalDays < 5)
							{						
								nRet = VaultServiceCodes.WARNING_ABOUTTOEXPIRE;
							}
						}
						else if(nRet == VaultServiceCodes.WARNING_OVERLIMIT || nRet == VaultServiceCodes.WARNING_OVERLIMIT_SERVER)
						{						
							if(vdtLicenseExpirationDate < VaultDateTime.Now)
							{
								nRet = VaultServiceCodes.WARNING_EXPIRED;
							}
						}
					}
				}
				catch(Exception ex)
				{
					conn.LogException(ex);
					nRet = VaultServiceCodes.ERROR_SQLACCESS;
				}
			}

			return nRet;
		}

		/// <summary>
		/// Checks the credentials against the data GetLoginInfo loads into vu and the stored hash,
		/// and on success records the login through VaultSqlSystem.LoginUser, which receives
		/// gSessionGUID by ref. Login calls this with a transaction already open on conn, so the
		/// lookups and the login record are committed or rolled back together.
		/// </summary>
		public static int AuthenticateAndLogin(VaultSqlConn conn, bool bAllowWebOnly, string strLogin, string strDecryptedPassword, string strHostname, string strSessionID, VaultUser vu, string strDomain, ref Guid gSessionGUID, out int nValidUserAttempts)
		{
			// Points GalviLio's log at the server log file before any directory call is made.
			GalviLio.GalviLio.LogFileLocation = VaultLogManager.Instance.LogFile;
			nValidUserAttempts = 0;

			string strPasswordHashedInDB = string.Empty;
			int nRet = VaultSqlSystem.GetLoginInfo(conn, strLogin, strHostname, strSessionID, vu, out strPasswordHashedInDB, out nValidUserAttempts);
			if(nRet == VaultServiceCodes.ALLOK)
			{
				// Starts from ERROR_LOGINFAILED, so any branch below that does not set ALLOK ends
				// as a failed login.
				nRet = VaultServiceCodes.ERROR_LOGINFAILED;
				
				if (vu.UserType == VaultUserType.WEBDAV && !bAllowWebOnly)
				{
					nRet = VaultServiceCodes.USER_WEBDAV_ONLY;
				}
				else if (vu.AuthType != UserAuthType.Domain)
				{
					// For users that are not domain-authenticated, the stored hash may match
					// either of two hashing schemes of login plus password, and either match is
					// accepted.
					if (strPasswordHashedInDB == VaultUserCrypt.HashPassword(strLogin, strDecryptedPassword))
						nRet = VaultServiceCodes.ALLOK;
					else if (strPasswordHashedInDB == VaultUserCrypt.HashPasswordCollab(strLogin, strDecryptedPassword))
						nRet = VaultServiceCodes.ALLOK;
				}
				else
				{
					//go authenticate!
					string strDomains = vu.AuthDomain;
					// GetAllDomains returns a semicolon-separated list, or null on any failure.
					// Null or empty fails the login at once, before LoginUser runs.
					string activeDirectoryDomains = GetAllDomains(conn.SqlConn, conn.Transaction);
					
					if(activeDirectoryDomains == null || activeDirectoryDomains == string.Empty)
					{
						conn.LogMessage(VaultLogEntryType.ERROR, "Cannot authenticate user " + strLogin + " with Active Directory; no Active Directory domains configured.");
						return VaultServiceCodes.ERROR_LOGINFAILED;
					}

					if(strDomains == null || strDomains == string.Empty)
					{
						strDomains = activeDirectoryDomains;
					}
					else
					{
						// The user's own AuthDomain is kept only if it matches a configured
						// domain, trimmed and compared case-insensitively. With configured "corp;
						// lab", a user domain of "LAB" is kept, while "other" falls back to the
						// full list.
						bool isValidDomain = false;
						String[] addomains = activeDirectoryDomains.Split(';');
						foreach(string s in addomains)
						{
							if (string.Compare(strDomains, s.Trim(), true) == 0)								
							{
								isValidDomain = true;
								break;
							}
						}

						if(!isValidDomain)
							strDomains = activeDirectoryDomains;
					}

					// see if they're in the list a-priori of hitting LDAP.
					if(strDomain != null)
					{
						String[] astrDomain = strDomains.Split(';');
						if (astrDomain != null)
						{
							foreach (string s in astrDomain)
							{
								if (String.Compare(s.Trim(), strDomain, true) == 0)
								{
									nRet = VaultServiceCodes.ALLOK;
									break;
								}
							}
						}
					}

					// When nothing above has accepted the login, GalviLio.AuthorizeActiveDirectory
					// checks the password against the chosen domain list.
					if (nRet != VaultServiceCodes.ALLOK)
					{
						if (GalviLio.GalviLio.AuthorizeActiveDirectory(strLogin, strDecryptedPassword, strDomains))
							nRet = VaultServiceCodes.ALLOK;
					}
				}

				// if the user is valid ...
				if (nRet == VaultServiceCodes.ALLOK)
				{
					// and as of yet did not fail the license check...
					nRet = VaultSqlSystem.LoginUser(conn, strLogin, strPasswordHashedInDB, ref gSessionGUID);					
				}
			}
			
			return nRet;
		}

		/// <summary>
		/// Reads the first column of the first row returned by the stored procedure. When a
		/// transaction is open, the command must be given it, because SqlCommand refuses to run on
		/// a connection with a pending local transaction otherwise. An empty result or a NULL value
		/// makes GetString throw, and the catch turns any exception into null.
		/// </summary>
		private static string GetAllDomains(SqlConnection connection, SqlTransaction transaction)
		{
			SqlCommand command = null;
			if (transaction == null)
				command = new SqlCommand("sgmaster.dbo.spgetactivedirectorydomains", connection);
			else
				command = new SqlCommand("sgmaster.dbo.spgetactivedirectorydomains", connection, transaction);

			command.CommandType = CommandType.StoredProcedure;
			
			try
			{
				SqlDataReader reader = command.ExecuteReader();
				reader.Read();
				string domains = reader.GetString(0);
				reader.Close();
				return domains;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Entry point for a user login. vu is never null on return. A null conn returns
		/// ERROR_INTERNAL and an empty login returns ErrorBase. Licence codes other than ALLOK and
		/// WARNING_ABOUTTOEXPIRE are returned as they are, without opening a transaction. The
		/// about-to-expire warning is held back during the login and returned only if everything
		/// else succeeds.
		/// </summary>
		public static int Login(VaultSqlConn conn, bool bAllowWebOnly, string strLogin, string strDecryptedPassword, string strHostname, string strSessionID, string strDomain, ref string strToken, out VaultUser vu, out int nValidUserAttempts)
		{
			vu = new VaultUser();
			nValidUserAttempts = 0;
			if(conn == null)
				return VaultServiceCodes.ERROR_INTERNAL;

			int nRet = VaultServiceCodes.ErrorBase;

			if(strLogin == null || strLogin.Length == 0)
				return nRet;

			bool bWarningExpired = false;
			nRet = LicenseCheck(conn, strLogin);
			
			if(nRet == VaultServiceCodes.WARNING_ABOUTTOEXPIRE)
			{
				bWarningExpired = true;
				nRet = VaultServiceCodes.ALLOK;
			}

			if(nRet == VaultServiceCodes.ALLOK)
			{
				try
				{
					if(conn.BeginTransaction())
					{	
						// A fresh GUID goes to AuthenticateAndLogin by ref; whatever value it
						// holds afterwards is the one built into the token.
						Guid gSessionGUID = Guid.NewGuid();
						nRet = AuthenticateAndLogin(conn, bAllowWebOnly, strLogin, strDecryptedPassword, strHostname, strSessionID, vu, strDomain, ref gSessionGUID, out nValidUserAttempts);
			
						if(nRet == VaultServiceCodes.ALLOK)
						{	
							// Login trigger plugins run before AddSession. The event code is the
							// web one when bAllowWebOnly is true and the vault one otherwise.
							VaultServiceAPISystem.GenerateEventTriggerPlugins(new VaultTriggerEventLogin( (bAllowWebOnly ? (int)VaultServiceLogEvent.EVENT_LOGIN_WEB : (int)VaultServiceLogEvent.EVENT_LOGIN_VAULT),  vu.UserID, vu.Login));

							nRet = VaultSqlSystem.AddSession(conn, vu.UserID, strSessionID);
							if(nRet == VaultServiceCodes.ALLOK)
							{
								string strSessionGUID = gSessionGUID.ToString();
								VaultMD5CryptoServiceProvider md5 = new VaultMD5CryptoServiceProvider();
								byte[] secondHash = md5.ComputeHash(Encoding.Unicode.GetBytes(strSessionGUID));
								// The token is the GUID text followed by the base64 of a hash of
								// its UTF-16 bytes, so the hash part can be recomputed from the
								// GUID part.
								strToken = String.Format("{0}{1}", strSessionGUID, Convert.ToBase64String(secondHash));
							}
						}
					}
					else
						nRet = VaultServiceCodes.ERROR_SQLTRANSACTION;
				}
				catch(Exception ex)
				{
					conn.LogException(ex);
					nRet = VaultServiceCodes.ERROR_INTERNAL;
				}

				if(nRet == VaultServiceCodes.ALLOK)
				{
					if(!conn.CommitTransaction())
						nRet = 1100;
				}
				else 
				{
					// ERROR_SQLTRANSACTION means no transaction was started, so there is nothing
					// to commit or roll back. Failed-login and WebDAV-only results are committed
					// so their records persist. All other failures are rolled back, and a failed
					// commit becomes 1100. Every non-ALLOK result is logged.
					if(nRet != VaultServiceCodes.ERROR_SQLTRANSACTION) 
					{
						if(nRet == VaultServiceCodes.ERROR_LOGINFAILED || nRet == VaultServiceCodes.USER_WEBDAV_ONLY)
						{						
							// let this commit, it's informational for now, eventually we may base validationcount the db fails
							if(!conn.CommitTransaction())
								nRet = 1100;
						}
						else 
						{
							conn.RollbackTransaction();
						}
					}
					conn.LogMessage(VaultLogEntryType.ERROR, VaultServiceAPISystem.GetLogEvent("LoginFailed") + " " + VaultServiceAPISystem.GetErrorString(nRet));								
				}

				if(bWarningExpired && nRet == VaultServiceCodes.ALLOK)
				{
					nRet = VaultServiceCodes.WARNING_ABOUTTOEXPIRE;
				}
			}
			return nRet;
		}//login
	
		/// <summary>
		/// Clears the ending session's storage and passes the database logout to a thread-pool
		/// worker, so session end does not wait on SQL. The worker gets an object array holding the
		/// connection, the session ID and the ending-session dictionary, in that order. The
		/// connection is not closed here. Returns ALLOK even when hss is null, and 1 after any
		/// exception.
		/// </summary>
		public static int CleanUpSession(System.Web.SessionState.HttpSessionState hss)
		{	
			int nRet = VaultServiceCodes.ALLOK;
			HybridDictionary htEndingSessionMgr = null;
			try
			{
				// This thrown an exception during shutdown
				htEndingSessionMgr = (HybridDictionary)ApplicationState.Instance["AppServerEndingSessionMgr"];
				if(hss != null)
				{						
					VaultServiceAPISystem.CleanupSessionStorage(hss);
				
					VaultSqlConn conn = null;
					// If no connection could be opened, conn stays null; the error text of nRet is
					// logged and nRet is returned.
					nRet = VaultServiceAPISystem.GetOpenSqlConn(out conn);
					if(conn != null)
					{
						object [] objStates = new object[3];
						objStates[0] = conn;
						objStates[1] = hss.SessionID;
						objStates[2] = htEndingSessionMgr;
						
						ThreadPool.QueueUserWorkItem( new WaitCallback(VaultServiceAPILogout.LogoutThread), objStates);				
					}	
					else
					{
						VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, String.Format(VaultServiceAPISystem.GetResourceString("LogoutThreadDBConnectionFailure"),VaultServiceAPISystem.GetErrorString(nRet)));
					}
				}
			}
			catch(Exception ex)
			{
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, String.Format(VaultServiceAPISystem.GetResourceString("LogoutException"),ex.Message));
				nRet = 1;
			}
			
			return nRet;
			
		}//cleanUpSession
	
					
		// Obtains a list of repositories associated with this user (or a specified repository)
		internal static int GetRepositories(int nUserID, int nRepID, bool bAdminMode, ref VaultRepositoryInfoColl reps)
		{
			int nRet = VaultServiceCodes.ERROR_INTERNAL;
			VaultSqlConn conn = null;
			nRet = VaultServiceAPISystem.GetOpenSqlConn(out conn);

			if(conn != null)
			{	
				try
				{
					nRet = VaultSqlSCC.GetRepositories(conn, nUserID, nRepID, bAdminMode, ref reps);
				}
				catch(VaultDbException)
				{
					throw;
				}
				finally 
				{
					conn.CloseConn();
				}


				if(!bAdminMode)
				{
					VaultServerOptions svrOptions = VaultServiceAPISystem.GetServerOptions();
					if (svrOptions != null && svrOptions.AllowedRepositoryIDs != null)
					{
						// After a removal both i and end go down by one, so the next pass rereads
						// the same index. With three entries and reps[0] disallowed: remove it, i
						// goes to -1 then 0, end becomes 2, and the former reps[1] is checked
						// next.
						for (int i = 0, end = reps.Count; i < end; ++i)    // will manually revise the loop stop condition if we delete an item
						{
							if (!svrOptions.AllowedRepositoryIDs.ContainsKey(reps[i].RepID))
							{
								reps.RemoveAt(i);
								--i;
								--end;
							}
						}
					}
				}
			}

			return nRet;			
		}//getRepositories
		
		public static int GetRepositories(int nUserID, ref VaultRepositoryInfoColl reps)
		{
			return GetRepositories(nUserID, -1/* fetch them all */, false, ref reps);
		}

		/// <summary>
		/// vri is set only when exactly one repository comes back. With zero or several results it
		/// stays null, even when nRet is ALLOK.
		/// </summary>
		public static int GetRepositoryInfo(int nUserID, int nRepID, out VaultRepositoryInfo vri)
		{
			vri = null;

			VaultRepositoryInfoColl vriColl = null;
			if(nRepID < 0)
				nRepID = 0;	// for clients not updated.

			int nRet = GetRepositories(nUserID, nRepID, false, ref vriColl);
			if(vriColl != null && vriColl.Count == 1)
			{
				vri = vriColl[0];
			}

			return nRet;
		}

		/// <summary>
		/// Loads the version list and, if asked, each version's extended properties over the same
		/// connection, which is closed at the end or before a database exception is rethrown. A
		/// VaultDbException while reading properties stops the loop and returns its StatusCode.
		/// Otherwise nRet holds the result of the last property call.
		/// </summary>
		public static int GetObjectVersionList(int nUserID, long nObjID, long nStartVersion, bool bGetExtendedProps, UInt32 nSortFlag, ref VaultObjectVersionInfoColl list)
		{
			int nRet = VaultServiceCodes.ERROR_INTERNAL;
			VaultSqlConn conn = null;
			nRet = VaultServiceAPISystem.GetOpenSqlConn(out conn);
			if(conn != null)
			{	
				try
				{				
					nRet = VaultSqlSCC.GetObjectVersionList(conn, nUserID, nObjID, nStartVersion, nSortFlag, ref list);
				}
				catch(VaultDbException)
				{	
					conn.CloseConn();
					throw;
				}
			
				if(nRet == VaultServiceCodes.ALLOK && list != null)
				{
					if(bGetExtendedProps)
					{	
						//extpropval [filename] [CheckinComment]
						VaultNameValueCollection sd = null;
						foreach(VaultObjectVersionInfo vofv in list)
						{
							sd = null;
							try
							{
								nRet = VaultSqlSCC.GetExtObjectProperties(conn, vofv.ObjVerID, ref sd);
							}
							catch(VaultDbException e)
							{
								nRet = e.StatusCode;
								break;
							}

							if(sd != null)
							{
								// Copies the name/value pairs into the version entry, then clears
								// sd before the next version reuses it.
								vofv.ExtendedProps = sd.GetNameValuesArray();
								sd.Clear();
							}
						}
					}
				}

				conn.CloseConn();
			}		

			return nRet;
		}

		/// <summary>
		/// Follows the same steps as GetObjectVersionList, but loads the list through
		/// GetObjectVersionListIncludingTrunk.
		/// </summary>
		public static int GetObjectVersionListIncludingTrunk(int nUserID, long nObjID, long nStartVersion, bool bGetExtendedProps, uint nSortFlag, ref VaultObjectVersionInfoColl list)
		{
			int nRet = VaultServiceCodes.ERROR_INTERNAL;
			VaultSqlConn conn = null;
			nRet = VaultServiceAPISystem.GetOpenSqlConn(out conn);
			if(conn != null)
			{
				try
				{
					nRet = VaultSqlSCC.GetObjectVersionListIncludingTrunk(conn, nUserID, nObjID, nStartVersion, nSortFlag, ref list);
				}
				catch(VaultDbException)
				{
					conn.CloseConn();
					throw;
				}

				if(nRet == VaultServiceCodes.ALLOK && list != null)
				{
					if(bGetExtendedProps)
					{
						//extpropval [filename] [CheckinComment]
						VaultNameValueCollection sd = null;
						foreach(VaultObjectVersionInfo vofv in list)
						{
							sd = null;
							try
							{
								nRet = VaultSqlSCC.GetExtObjectProperties(conn, vofv.ObjVerID, ref sd);
							}
							catch(VaultDbException e)
							{
								nRet = e.StatusCode;
								break;
							}
							if(sd != null)
							{
								vofv.ExtendedProps = sd.GetNameValuesArray();
								sd.Clear();
							}
						}
					}
				}

				conn.CloseConn();
			}

			return nRet;
		}



		// Use this on touch branches when pining to revisions/latest
		public static int ListAllBranchPoints(int nUserID, int repid, ref VaultBranchPointInfoColl list)
		{
			int nRet = VaultServiceCodes.ERROR_INTERNAL;
			VaultSqlConn conn = null;
			nRet = VaultServiceAPISystem.GetOpenSqlConn(out conn);
			if(conn != null)
			{	
				try
				{
					// Ensure the user has access to this..
					nRet = CheckUserRepositoryAccess(conn, repid, nUserID, false);

					if(nRet == VaultServiceCodes.ALLOK)
						nRet = VaultSqlSCC.ListAllBranchPoints(conn, nUserID, repid, ref list);
				}
				catch(VaultDbException)
				{	
					throw;
				}
				finally 
				{
					conn.CloseConn();
				}
			}		

			return nRet;
		}


		/// <summary>
		/// Builds the delta between the base and target revisions of a repository tree, as seen by
		/// one user. Throws VaultDbException when no connection opens. The base tree is the latest
		/// or a cached tree; it becomes an empty tree when tree security changed since
		/// dtLastChange. The two trees are diffed in memory when both exist; otherwise the database
		/// computes the delta and the user's rights are applied to it afterwards.
		/// </summary>
		public static int GetRepositoryTreeDelta(VaultTreeManager tm, bool bAdminMode, int nUserID, int nRepID, long nBaseTxID, VaultDateTime dtLastChange, bool bUseDBDeltaOnCacheMiss, bool bOKToSendAsFile, ref VaultDateTime dtLatestChange, ref long nTargetTxID, out VaultRepositoryDelta rd, out VaultIntDnld dlOut) 
		{
			int nRet = VaultServiceCodes.ALLOK;

			VaultRepository cachedTreeOld = null;
			VaultRepository cachedTreeNew = null;
			VaultRepository repLatestDB = null;

			rd = null;
			dlOut = null;

			VaultSqlConn conn = null;
			nRet = VaultServiceAPISystem.GetOpenSqlConn(out conn);
			if(nRet == VaultServiceCodes.ALLOK)
			{
				nRet = CheckUserRepositoryAccess(conn, nRepID, nUserID, false);
				if(nRet == VaultServiceCodes.ALLOK)
				{
					try
					{					
						tm.GetCurrentTree(conn, nRepID, out repLatestDB);
					}
					catch(VaultBuildTreeException)
					{	
						conn.CloseConn();
						throw;
					}
					catch(VaultDbException)
					{	
						conn.CloseConn();
						throw;
					}
				}	
			
				if(nRet == VaultServiceCodes.ALLOK)
				{
				
					// A target of -1 means the latest revision; the resolved RevID goes back to
					// the caller through the ref parameter.
					if (nTargetTxID == -1)
						nTargetTxID = repLatestDB.RevID;

					// dtLatestChange is seeded with the client's date, and
					// GetLastTreeSecurityChange may advance it. If the two stay equal, security
					// has not changed since the client's last fetch.
					dtLatestChange = dtLastChange;
					try
					{					
						VaultSqlSCC.GetLastTreeSecurityChange(conn, nRepID, nUserID, ref dtLatestChange);
					}
					catch(VaultDbException)
					{	
						conn.CloseConn();
						throw;
					}
			
					if (dtLastChange == dtLatestChange)
					{
						if(repLatestDB.RevID == nBaseTxID)
							cachedTreeOld = repLatestDB;						
						
						if(cachedTreeOld == null) // get the cached one
						{	
							try
							{
								cachedTreeOld = tm.GetCachedTree(conn, nRepID, nBaseTxID);	
							}
							catch(VaultBuildTreeException)
							{	
								conn.CloseConn();
								throw;
							}
							catch(VaultDbException)
							{	
								conn.CloseConn();
								throw;
							}
						}
					}
					else
					{
						// An empty base tree makes the diff contain everything the user can see,
						// so a security change resends the whole visible tree.
						cachedTreeOld = tm.GetEmptyTree(conn, nRepID);
					}
			
					if(nTargetTxID == repLatestDB.RevID)
						cachedTreeNew	= repLatestDB;	
					else 
					{	
						try
						{
							cachedTreeNew = tm.GetCachedTree(conn, nRepID, nTargetTxID);	
						}
						catch(VaultBuildTreeException)
						{	
							conn.CloseConn();
							throw;
						}
						catch(VaultDbException)
						{	
							conn.CloseConn();
							throw;
						}
					}

					VaultUserSecurityRights uSecRights = null;
	
					// Rights are loaded only for non-admin callers on repositories with security
					// enabled. A non-ALLOK result from LoadPermissions skips the rest, and
					// uSecRights stays null otherwise.
					if(repLatestDB.SecurityEnabled && !bAdminMode)
					{				  
						uSecRights = new VaultUserSecurityRights(nUserID, true); 
						nRet = uSecRights.LoadPermissions (conn, repLatestDB);
						if(cachedTreeNew != null)
							cachedTreeNew.SecurityEnabled = true;
					}

					if(nRet == VaultServiceCodes.ALLOK)
					{		
						int nChangeMask = -1;
		        
						// in case this is the first request, or the tree's been out of the cache for a while
						if(cachedTreeOld == null && !bUseDBDeltaOnCacheMiss)
						{
							// On a cache miss, an empty base is used unless the caller asked for
							// the database delta instead.
							cachedTreeOld = tm.GetEmptyTree(conn, nRepID);
						}
	
						// Use in memory tree
						if(cachedTreeOld != null && cachedTreeNew != null)
						{	
							conn.LogMessage(VaultLogEntryType.DEBUG,"VaultServiceAPI::GetRepositoryTreeDelta() UserID:" + nUserID + " RepID:" + nRepID + " Base:" + nBaseTxID + " Target:" + nTargetTxID + "  Calling VaultRepUtil.DiffRepTrees() - in-memory tree diff.");
	
							VaultRepUtil.DiffRepTrees(uSecRights, repLatestDB.SharedItems, cachedTreeOld, cachedTreeNew, ref rd, out nChangeMask);		
						}
						else
						{	// or use the DB, and unlock the tree to allow readers, especially of current tree
							Hashtable htShares = null;
							if(repLatestDB != null)
								htShares  = repLatestDB.SharedItems;

							try
							{
								conn.LogMessage(VaultLogEntryType.DEBUG,"VaultServiceAPI::GetRepositoryTreeDelta() UserID:" + nUserID + " RepID:" + nRepID + " Base:" + nBaseTxID + " Target:" + nTargetTxID + "  Calling VaultTreeManager.GetRepositoryDelta() - db tree diff.");			
		
								// Exceptions here are swallowed; a null rd afterwards becomes
								// VAULT_WARN_OBJECTNOTFOUND. On this path nChangeMask stays -1.
								VaultSqlSCC.GetRepositoryTreeDelta(conn, nRepID, htShares, nBaseTxID, nTargetTxID, out rd);	
							}
							catch{}
							if(rd != null)
							{
								if(repLatestDB != null)
									rd.BaseName = rd.TargetName = repLatestDB.RepName;
						
								// Apply user privileges
								if(rd.Root != null && uSecRights != null)
								{						
									// The filtered delta replaces rd only when
									// ApplySecurityRightsToDelta returns a non-null result.
									VaultRepositoryDelta rdOut = VaultRepUtil.ApplySecurityRightsToDelta(rd, uSecRights);
									if(rdOut != null)
									{
										rd = rdOut;
									}
								}						
							}
							else 
								nRet = VaultServiceCodes.VAULT_WARN_OBJECTNOTFOUND;
						}
			
						if(nRet == VaultServiceCodes.ALLOK)
						{					
							// Packing for transport happens only on ALLOK and when the caller
							// accepts a file; otherwise dlOut stays null.
							if(bOKToSendAsFile)
								PrepareTreeDeltaForTransport(nChangeMask, ref rd, out dlOut);
						}				

						// Add Shares onto the tree delta because this is used in a few places to partial updating the local copy.
						if(rd != null && repLatestDB.SharedItems != null && repLatestDB.SharedItems.Count > 0)
						{
							// Copies the SharedItems keys into rd.Shares. Each key is unboxed as
							// long, so any key of another type would throw here.
							VaultLongColl vShareColl = new VaultLongColl();
							foreach(DictionaryEntry de in repLatestDB.SharedItems)
							{	
								vShareColl.Add((long)de.Key);
							}
							rd.Shares = (long[])vShareColl.ToArray(typeof(long));
							vShareColl.Clear();
						}
					}
				}
				conn.CloseConn();		
			}
			else
				throw new VaultDbException(nRet);

			return nRet;
		}


		/// <summary>
		/// Flip a counter as soon as we see a bad token.
		/// If the counter has been flipped too much, start sleeping every time we see a bad token.
		/// </summary>
		private static short IncrementInvalidTokenCount()
		{
			// Increments the process-wide bad-token counter under _objInvalidCountLock and returns
			// the value this call produced. The counter stops at Int16.MaxValue (32767) rather
			// than wrapping negative, and nothing here resets it. lockWasTaken makes sure Exit
			// runs only if Enter succeeded.
			short saveCount = 0;
			
			bool lockWasTaken = false;
			object temp = _objInvalidCountLock;

			try
			{
				System.Threading.Monitor.Enter(temp, ref lockWasTaken);

				// Overflow check.
				if (_nSecurityTokenInvalidTokenCount < Int16.MaxValue)
					_nSecurityTokenInvalidTokenCount++;

				saveCount = _nSecurityTokenInvalidTokenCount;
			}
			finally
			{	
				if (lockWasTaken) System.Threading.Monitor.Exit(temp);
			}

			return saveCount;
		}

		/// <summary>
		/// Do a token check.  Sleeps 5 seconds per bad token once 5 bad tokens were seen.
		/// </summary>
		private static int RunSecurityTokenCheck(Guid guidSecurityToken, string strCalleeMethod, string strUserRequestOrigin)
		{
			// Compares the supplied token with the server's token. The counter is shared by all
			// callers and all tokens. A count of 4 only logs; from a count of 5 onward each bad
			// token also sleeps 5000 ms before the error code is returned.
			int nRet = VaultServiceCodes.ALLOK;

			// Compare the tokens.
			if((VaultServiceAPISystem.GetSecurityToken() != guidSecurityToken))
			{
				nRet = VaultServiceCodes.ERROR_INVALIDSECURITYTOKEN;

				short shCurrentInvalidCount = IncrementInvalidTokenCount();
				if ( shCurrentInvalidCount < 5)
				{
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR, String.Format("Invalid security token {0} in {1}{2}.", guidSecurityToken, strCalleeMethod, String.IsNullOrEmpty(strUserRequestOrigin) ? string.Empty : " from " + strUserRequestOrigin ));
				}
				else
				{
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.ERROR,  String.Format("Invalid security token {0} in {1}{2} has been used {3} times.  Changing response times.", guidSecurityToken, strCalleeMethod, String.IsNullOrEmpty(strUserRequestOrigin) ? string.Empty : " from " + strUserRequestOrigin, shCurrentInvalidCount));
					// Sleep 5 seconds every time we see a bad token, because it's bad.  A fraction of a second is never too quick for a spoofer.
					Thread.Sleep(5000);
				}
			}//end check the guid

			return nRet;
		}//end runSecurityTokenCheck()














		// Used by VaultServer.GetRepositoryTreeDeltaSafely()
		public static int GetRepositoryTreeDelta(Guid guidSecurityToken, string strUserRequestOrigin, VaultTreeManager tm, int nRepID, long nBaseRevision, long nTargetRevision, out VaultRepositoryDelta rd)
		{
			// This method's for emergency use only. I won't guarantee that it will always do what you want

			int nRet = 1005;
			// The tree delta runs only if the token check passes; otherwise the initial 1005 is
			// returned with rd null.
			rd = null;

			// The security token check.
			if(RunSecurityTokenCheck(guidSecurityToken, System.Reflection.MethodInfo.GetCurrentMethod().Name, strUserRequestOrigin) == VaultServiceCodes.ALLOK)
			{
				VaultIntDnld dlOut = null;
				// Both security dates start as the same empty date, so the security-change
				// comparison in the core overload depends only on what GetLastTreeSecurityChange
				// reports.
				VaultDateTime dtLastKnownSecurityChange = VaultLib.VaultDate.EmptyDate();
                VaultDateTime dtCurrentSecurityChange = dtLastKnownSecurityChange;

				nRet = GetRepositoryTreeDelta( tm,
					true,		// admin mode (get entire tree diff with no new folders or deleted folders)
					1,	// user
					nRepID,		// repository
					nBaseRevision,	// nBaseTxID,
					dtLastKnownSecurityChange,	// dtLastKnownSecurityChange,
					true,		// bUseDBDeltaOnCacheMiss,
					false,		// bOKToSendAsFile,					
					ref dtCurrentSecurityChange,	// dtCurrentSecurityChange,
					ref nTargetRevision,	// nTargetTxID
					out rd, out dlOut );
			}

			return nRet;
		}		

		// Used by clientcache.cs, 
		public static int GetUserList(ref VaultUserColl vUserColl)
		{
			// Replaces the caller's collection with a new one before loading it, and throws
			// VaultDbException when no connection could be opened.
			int nRet = 1;
			VaultSqlConn conn = null;
			nRet = VaultServiceAPISystem.GetOpenSqlConn(out conn);
			if(nRet == VaultServiceCodes.ALLOK)
			{
				vUserColl = new VaultUserColl();

				try
				{
					nRet = VaultSqlSystem.GetUserList(conn, ref vUserColl);
				}
				catch(VaultDbException)
				{	
					conn.CloseConn();
					throw;
				}
						
				conn.CloseConn();
			}	
			else
				throw new VaultDbException(nRet);
		
			return nRet;							
		}	
	}// end class VaultServiceAPI
}
