/*
 * Administrative server operations are exposed here as static methods: repositories, folder
 * rights, groups, users, backups and restore, serial numbers, plugin registrations, folder export
 * queries and index settings. Each method opens its own SQL connection through
 * VaultServiceAPISystem.GetOpenSqlConn, hands the database work to VaultAdminSQL or VaultSqlSCC,
 * closes the connection and returns an int ServerResponseStatus code in which RES_SUCCESS means
 * success. Most methods throw VaultDbException when no connection opens, while the plugin,
 * access-list and index methods return that status instead. Changes that affect repositories reset
 * the shared RepositoryInfoCache or TreeManager held in ApplicationState.Instance, and many calls
 * pass the logged-in user through CurrentUserID.
 */
namespace VaultServiceAPILib
{
	using System;
	using System.Web.Services;
	using System.Collections;
	using System.Collections.Generic;
	using System.Security.Cryptography;
	using System.Text;
	using System.Resources;
	using VaultLib;
	using VaultServiceBase;
	using VaultServiceSQL;
	using VaultPluginLib;
	using MantisLib;
	using System.IO;

	/// <summary>
	/// Holds no instance state; every operation is static and self-contained, acquiring and
	/// releasing its connection within the one call.
	/// </summary>
	public class VaultAdminServiceAPI
	{
		#region Private / Protected Properties
		/// <summary>
		/// ID of the logged-in user, read from VaultLoginInfo.Current on every access rather than
		/// cached; methods pass it to the SQL layer as the acting user.
		/// </summary>
		private static int CurrentUserID
		{
			get
			{
				return VaultLoginInfo.Current.LoginVaultUser.UserID;
			}
		}
		#endregion
		#region Constructors/Destructors
		/// <summary>
		/// Instances carry nothing, since all public members are static.
		/// </summary>
		public VaultAdminServiceAPI(){}
		#endregion

		#region Public Static Methods
		/// <summary>
		/// Adds a new repostiory to the system. 
		/// </summary>
		/// <param name="strRepName">The name of the repository to add.</param>
		/// <param name="bSecEnabled">Sets the repository security mode.  true is the recommended setting for increased security.</param>
		public static int AddRepository
			(string strRepName,
			bool bSecEnabled)
		{
			// The status starts at success and is replaced by each step's result; the final value
			// is returned unless an exception escapes.
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			// Null names and names longer than 256 characters are refused without touching the
			// database; an empty string passes this check.
			if(strRepName != null && strRepName.Length <= 256)
			{
				// A failed connection is not returned but thrown below as RES_ERROR_DBCONNECTNULL,
				// whatever status the attempt gave.
				iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
				if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
				{
					// These flags drive the finally block: bTransactionBegun decides whether a
					// rollback is needed, and bCompleted records that the try body ran to its end
					// without throwing.
					bool bTransactionBegun = false;
					bool bCompleted = false;
					try
					{
						//check to see if a repository with this name already exists
						VaultRepositoryInfoColl vReps = null;
						// Lists the repositories in the Normal state so the new name can be
						// checked against them before any transaction begins.
						VaultSqlSCC.GetRepositories(conn1, (int)VaultServiceBase.RepositoryState.Normal, -1, true, ref vReps);
						if(vReps != null)
						{
							foreach(VaultRepositoryInfo vri in vReps)
							{
								// The comparison ignores case, so adding "Main" fails when "main"
								// already exists.
								if(string.Compare(vri.RepName, strRepName, true) == 0)
								{
									// Thrown before BeginTransaction, so the finally block sees
									// bTransactionBegun false and only closes the connection; the
									// exception reaches the caller.
									throw new Exception("A repository with that name already exists.");
								}
							}
						}

						// The insert runs inside a transaction so it can be rolled back when it
						// fails or returns an error status.
						bTransactionBegun = conn1.BeginTransaction();
						if(bTransactionBegun)
						{
							iStatusCode = VaultSqlSCC.AddRepository(conn1, strRepName, CurrentUserID, bSecEnabled);						
						}
						else
						{
							iStatusCode = (int)ServerResponseStatus.RES_ERROR_DBTRANSACTIONFAILED;
						}
						// Reached only if nothing above threw; without it the finally block would
						// treat the call as failed and roll back.
						bCompleted = true;
					}
					catch(VaultDbException)
					{
						throw;
					}
					finally
					{
						// Commit only when the body finished and the insert reported success; any
						// other path with an open transaction rolls back.
						if(bCompleted && iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
						{
							// After a successful commit the shared RepositoryInfoCache is reset,
							// so later lookups see the new repository.
							bool bTransactionCommitted = conn1.CommitTransaction();
							if(!bTransactionCommitted)
							{
								// A failed commit is reported as RES_ERROR_DBSELECT and the cache
								// is left untouched.
								iStatusCode = (int)ServerResponseStatus.RES_ERROR_DBSELECT;
							}
							else
							{
								((VaultRepositoryInfoCache)ApplicationState.Instance["RepositoryInfoCache"]).Reset();
							}
						}
						else if(bTransactionBegun)
						{
							conn1.RollbackTransaction();
						}
						// The connection is closed on every path, including the duplicate-name
						// exception and rethrown database exceptions.
						conn1.CloseConn();
					}
				}
				else
				{
					throw new VaultDbException((int)ServerResponseStatus.RES_ERROR_DBCONNECTNULL);
				}
			}
			else
			{
				// Argument failures: null gives RES_ERROR_INVALIDARGUMENT_NULL, and an over-long
				// name, for example 300 characters, gives RES_ERROR_INVALIDLENGTH.
				iStatusCode = (strRepName == null) ? (int)ServerResponseStatus.RES_ERROR_INVALIDARGUMENT_NULL : (int)ServerResponseStatus.RES_ERROR_INVALIDLENGTH;
			}
			return iStatusCode;
		}

		/// <summary>
		/// Edits the properties of a repository.
		/// </summary>
		/// <param name="nRepID">The id of the repository to edit.</param>
		/// <param name="strRepNameChange">The new name for the repository.</param>
		/// <param name="bFolderSecurityEnabled">Sets the repository folder rights security mode.  true is the recommended setting for increased security.</param>
		public static int EditRepository
			(int nRepID, 
			string strRepNameChange, 
			bool bFolderSecurityEnabled)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;

			// Passes the change straight to VaultSqlSCC.EditRepository with the current user as
			// the acting user and no transaction of its own; the finally block closes the
			// connection whatever happens.
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					iStatusCode = VaultSqlSCC.EditRepository(conn1, nRepID, CurrentUserID, strRepNameChange, bFolderSecurityEnabled);
				}
				catch(VaultDbException ve)
				{
					throw ve;
				}
				finally
				{
					conn1.CloseConn();
				}
			}
			else
			{
				// Unlike the status-returning methods further down, a missing connection is raised
				// as a VaultDbException here.
				throw new VaultDbException((int)ServerResponseStatus.RES_ERROR_DBCONNECTNULL);
			}
			return iStatusCode;
		}
		/// <summary>
		/// Deletes the specified repository from the system.  Repository must be empty or the returned status code will be RES_ERROR_REPFULL
		/// </summary>
		/// <param name="nRepID">The id of the repository to delete.</param>
		public static int DeleteRepository
			(int nRepID)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;

			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					// Delete, commit and cache reset happen in that order, so the cache is reset
					// only once the deletion is committed, and any non-success status from the
					// delete rolls the transaction back.
					bool bTransactionBegun = conn1.BeginTransaction();
					if(bTransactionBegun)
					{
						iStatusCode = VaultSqlSCC.DeleteRepository(conn1, nRepID, CurrentUserID);
						if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
						{
							bool bTransactionCommitted = conn1.CommitTransaction();
							if(!bTransactionCommitted)
							{
								// A failed commit is reported as RES_ERROR_DBSELECT, and the cache
								// is then left as it was.
								iStatusCode = (int)ServerResponseStatus.RES_ERROR_DBSELECT;
							}
							else
							{
								((VaultRepositoryInfoCache)ApplicationState.Instance["RepositoryInfoCache"]).Reset();
							}
						}
						else
						{
							conn1.RollbackTransaction();
						}
					}
					else
					{
						// If no transaction can be started nothing is deleted and
						// RES_ERROR_DBTRANSACTIONFAILED is returned.
						iStatusCode = (int)ServerResponseStatus.RES_ERROR_DBTRANSACTIONFAILED;
					}
				}
				catch(VaultDbException ve)
				{
					throw ve;
				}
				finally
				{
					conn1.CloseConn();
				}
			}
			else
			{
				// The connection attempt's own status is thrown, whereas AddRepository always
				// throws RES_ERROR_DBCONNECTNULL.
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		/// <summary>
		/// This method provides a more secure option to the VaultService::GetRepositories function by accepting a user ID to filter repositories.
		/// This method requires knowledge of the UserID and should not be implemented into a Vault client application.  Instead, the VaultClientSDK 
		/// uses the VaultService::GetRepositories function.
		/// </summary>
		/// <param name="nUserID">Filters repositories based on the users accessibility.</param>
		/// <param name="reps">The repository return object.</param>
		/// <returns>Status code (0=SUCCESS)</returns>
		public static int GetRepositories(int nUserID, ref VaultRepositoryInfoColl reps)
		{
			// Forwards to VaultServiceAPI.GetRepositories with the given user and fixed remaining
			// arguments; reps is filled there.
			return VaultServiceAPI.GetRepositories(nUserID, -1, true, ref reps);
		}

		/// <summary>
		/// Every repository, for the admin pages, in the order asked for (ID is the order the database gives).
		/// </summary>
		public static int GetRepositories(VaultRepositoryInfoSortOrder order, out VaultRepositoryInfoColl reps)
		{
			// reps is cleared first so the ref call starts from null; the lookup passes user 0
			// with the same fixed arguments as the overload above.
			reps = null;
			return VaultServiceAPI.GetRepositories(0, -1, true, ref reps);
		}

		/// <summary>
		/// Retrieves the repository information based on ID.
		/// </summary>
		/// <param name="nRepID">The repository to retrieve the latest information from.</param>
		/// <param name="vrInfo">The repository information object.</param>
		/// <returns>Status code (0=SUCCESS)</returns>
		public static int GetRepositoryInfoAll
			(int nRepID,
			ref VaultRepositoryInfo vrInfo)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			// Fills vrInfo from VaultSqlSCC.GetRepositoryInfoAll; a database exception propagates
			// after the finally block closes the connection.
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try				
				{
					iStatusCode = VaultSqlSCC.GetRepositoryInfoAll(conn1, nRepID, ref vrInfo);
				}
				catch(VaultDbException ve)
				{
					throw ve;
				}
				finally
				{
					conn1.CloseConn();
				}
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}
		
		/// <summary>
		/// Gets the latest repository information for the current repository.
		/// </summary>
		/// <param name="nRepID">The repository to retrieve the latest information from.</param>
		/// <param name="vrInfo">The repository information object.</param>
		/// <returns>Status code (0=SUCCESS)</returns>
		public static int GetLatestRepositoryInfo
			(int nRepID,
			ref VaultRepositoryInfo vrInfo)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			// Same shape as GetRepositoryInfoAll, reading through
			// VaultSqlSCC.GetLatestRepositoryInfo instead.
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					iStatusCode = VaultSqlSCC.GetLatestRepositoryInfo(conn1, nRepID, ref vrInfo);
				}
				catch(VaultDbException ve)
				{
					throw ve;
				}
				finally
				{
					conn1.CloseConn();
				}
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}
		/// <summary>
		/// Sets the specified folder rights to users and groups
		/// </summary>
		/// <param name="vFolderRights">The folder rights structures to set rights for.  An array of values that define folder paths and the access rights of the user to assign those access rights to.</param>
		public static int AddRights
			(VaultLib.VaultFolderRightsItem[] vFolderRights)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			// The rights array is passed whole to VaultAdminSQL.AddRights; this layer checks none
			// of the items.
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					iStatusCode = VaultAdminSQL.AddRights(conn1, vFolderRights);
				}
				catch(VaultDbException ve)
				{
					// The connection is closed before a VaultDbException is rethrown, and on the
					// normal path just below, so each route closes it once.
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		/// <summary>
		/// Clears the specified user's rights/group assignments and copies it to the other user(s).
		/// </summary>
		/// <param name="nUserIDToCopyFrom">The ID of the user to copy rights from.</param>
		/// <param name="nUserIDToCopyTo">The ID of the user to copy rights to.</param>
		public static int CopyRights
			(int nUserIDToCopyFrom,
			int nUserIDToCopyTo)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					iStatusCode = VaultAdminSQL.CopyRights(conn1, nUserIDToCopyFrom, nUserIDToCopyTo);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}
		/// <summary>
		/// Removes the assigned rights for objects within the current repository
		/// </summary>
		/// <param name="vFolderRights">The folder rights structures to remove rights for.  An array of values that define folder paths and the access rights of the user to assign those access rights to.</param>
		public static int RemoveRights
			(VaultLib.VaultFolderRightsItem[] vFolderRights)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					// Mirrors AddRights, sending the array to VaultAdminSQL.RemoveRights.
					iStatusCode = VaultAdminSQL.RemoveRights(conn1, vFolderRights);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		/// <summary>
		/// Lists the rights assigned to the specified folder path.
		/// Finds all user and group rights associated with the specified folder path.
		/// This method should always be called from the root (ex: $/src/project/subfolder) so it can retrieve rights by recursion.
		/// Folder Rights are defined by a base 2 number (0-15).
		///			1 = READ
		///			2 = ADD
		///			4 = MODIFY
		///			8 = DELETE
		///			
		///			ex:  A user having READ, ADD, DELETE rights would have a value of 11.
		///			
		/// </summary>
		/// <param name="nRepID">The repository to to perform this operation on.</param>
		/// <param name="strFullPath">Must be fullpath to be recursive.  (Ex: $/src/project/subfolder1)</param>
		/// <param name="vGroupAssingments">The return object for group rights for the specified full path.</param>
		/// <param name="vUserEffectiveRights">The return object for user rights for the specified full path.</param>
		public static int ListRightsByFolder
			(int nRepID,
			string strFullPath,
			ref VaultFolderRightsItemColl vGroupAssingments,
			ref VaultFolderRightsItemColl vUserEffectiveRights)
		{
			// Only conn1 being non-null is tested here; when it is null the status from the
			// connection attempt is thrown.
			int iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(conn1 != null)
			{
				// Both output collections are replaced, so anything the caller passed in is
				// discarded.
				vGroupAssingments = new VaultFolderRightsItemColl();
				vUserEffectiveRights = new VaultFolderRightsItemColl();
				// The path is split so rights can be gathered level by level from the root down:
				// "$/src/project" yields "$", "src" and "project", and empty pieces from doubled
				// or trailing slashes are skipped below.
				string [] saFoldersToCheck = strFullPath.Split('/');
				StringBuilder sbRecursionPath = new StringBuilder();
				// hash maps UserID to the user's winning rights item and is seeded with default
				// rights; groupHash maps GroupID to that group's assignment from the deepest level
				// that has one.
				Hashtable hash = new Hashtable();
				Hashtable groupHash = new Hashtable();
				try
				{
					// Defaults are loaded first so every user starts with a baseline entry
					// (FolderID 0) that folder rights can replace. A database exception here
					// becomes its status code instead of being thrown.
					iStatusCode = VaultAdminSQL.ListDefaultRights(conn1, ref hash);
				}
				catch(VaultDbException ve)
				{
					iStatusCode = ve.StatusCode;
				}
				// If the defaults cannot be read no level is queried, and both outputs stay empty.
				if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
				{
					foreach(string sFolderLevel in saFoldersToCheck)
					{
						if(sFolderLevel != null && sFolderLevel.Length > 0)
						{
							// sbRecursionPath accumulates the levels with a trailing slash that
							// the Substring below drops, so the second pass queries "$/src" from
							// the buffer "$/src/".
							sbRecursionPath.AppendFormat("{0}{1}", sFolderLevel, '/');
							VaultFolderRightsItemColl vUsers = new VaultFolderRightsItemColl(); 
							VaultFolderRightsItemColl vGroups = new VaultFolderRightsItemColl();
							VaultFolderRightsItemColl vGroupUsers = new VaultFolderRightsItemColl();
							try
							{
								// Returns three lists for this exact folder: group assignments,
								// user rights, and rights users receive through groups.
								iStatusCode = VaultAdminSQL.ListRightsByFolder
									(conn1,
									nRepID, 
									sbRecursionPath.ToString().Substring(0, sbRecursionPath.Length-1),
									ref vGroups,
									ref vUsers,
									ref vGroupUsers);
							}
							catch(VaultDbException ve)
							{
								// A failed level only skips its own merge; later levels are still
								// queried, and the method returns the status of the last level
								// queried.
								iStatusCode = ve.StatusCode;
							}
							
							if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
							{
								// Deeper levels are visited later, so a group's assignment on
								// "$/src/project" replaces its assignment on "$/src".
								foreach(VaultFolderRightsItem fri in vGroups)
								{
									if(groupHash.ContainsKey(fri.GroupID))
									{
										groupHash.Remove(fri.GroupID);
									}
									
									groupHash[fri.GroupID] = fri;
								}
								
								// Every stored user entry is replaced by this folder's user entry
								// whatever its origin, so a direct assignment at a deeper level
								// beats defaults, group rights and shallower assignments.
								foreach(VaultFolderRightsItem fri in vUsers)
								{
									if(hash.ContainsKey(fri.UserID))
									{
										VaultFolderRightsItem friHash = (VaultFolderRightsItem)hash[fri.UserID];
										// Default Rights
										if(friHash.FolderID == 0)
										{
											hash.Remove(fri.UserID);
											hash.Add(fri.UserID, fri);
										} // Rights from child group
										else  if(fri.GroupID == 0)
										{
											hash.Remove(friHash.UserID);
											hash.Add(fri.UserID, fri);
										} // Defined Rights
										else
										{
											hash.Remove(friHash.UserID);
											hash.Add(fri.UserID, fri);
										}
									} 
									else
									{
										hash.Add(fri.UserID, fri);
									}
								}

								// Group-derived rights merge by these rules: they replace
								// defaults; an item with GroupID 0 always replaces; when both are
								// group-derived, a deeper folder replaces and the same folder
								// keeps the larger value; a stored direct assignment (GroupID 0)
								// is kept over group rights.
								foreach(VaultFolderRightsItem fri in vGroupUsers)
								{
									if(hash.ContainsKey(fri.UserID))
									{
										VaultFolderRightsItem friHash = (VaultFolderRightsItem)hash[fri.UserID];
										// Rights from defaults
										if(friHash.FolderID == 0)
										{
											hash.Remove(fri.UserID);
											hash.Add(fri.UserID, fri);
										} // Rights from parent group
										else  if(fri.GroupID == 0)
										{
											hash.Remove(friHash.UserID);
											hash.Add(fri.UserID, fri);
										} // Rights from child group
										else if(friHash.GroupID != 0)
										{
											// Two groups on the same folder: the larger number
											// wins rather than a bitwise union, so stored 3
											// (READ+ADD) against new 4 (MODIFY) keeps 4.
											if(fri.FolderID == friHash.FolderID)
											{
												if(friHash.FolderRights < fri.FolderRights)
												{
													hash.Remove(friHash.UserID);
													hash.Add(fri.UserID, fri);
												}
											} // Rights from a parent folder
											else 
											{
												// A different FolderID means this item comes from a
												// deeper level than the stored group right, so it
												// replaces it.
												hash.Remove(friHash.UserID);
												hash.Add(fri.UserID, fri);
											}
										} // Defined Rights
									} 
									else
									{
										hash.Add(fri.UserID, fri);
									}
								}
							}
						} 
					}

					// The hashtables are copied into the output collections and each is then
					// sorted, since Hashtable enumeration order is arbitrary.
					IDictionaryEnumerator hashEnumerator = (IDictionaryEnumerator)groupHash.GetEnumerator();
					while (hashEnumerator.MoveNext())
					{
						vGroupAssingments.Add((VaultFolderRightsItem)hashEnumerator.Value);
					}
					
					hashEnumerator = (IDictionaryEnumerator)hash.GetEnumerator();
					while (hashEnumerator.MoveNext())
					{
						vUserEffectiveRights.Add((VaultFolderRightsItem)hashEnumerator.Value);
					}
					
					vUserEffectiveRights.Sort();
					vGroupAssingments.Sort();
				}
				// Reached both after a full merge and after a defaults failure, so the connection
				// is closed in either case.
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		/// <summary>
		/// Lists and consolidates the default rights from a user and the rights from which group(s) the user belongs to.
		/// </summary>
		/// <param name="nUserID">The id of the user that you'd like to list rights by.</param>
		/// <param name="vRights">The return object for rights associated to the specified user.</param>
		public static int ListRightsByUser
			(int nUserID,
			ref VaultFolderRightsItemColl vRights)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			// vRights is always replaced with a fresh collection, so on success it holds only the
			// merged results.
			vRights = new VaultFolderRightsItemColl();
			VaultFolderRightsItemColl FolderRightsList = new VaultFolderRightsItemColl();
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					// All rows for the user are read in one call and the connection is closed
					// straight after, because the merge below works only in memory; any exception
					// closes it and is rethrown.
					iStatusCode = VaultAdminSQL.ListRightsByUser(conn1, nUserID, ref FolderRightsList);
				}
				catch(Exception ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();

				Hashtable hash = new Hashtable();
				string strPath = null;
				string strHashPath = null;
				VaultFolderRightsItem friHash = null;
				foreach(VaultFolderRightsItem fri in FolderRightsList)
				{
					// Rows are keyed by repository and lower-cased path, so rights on "$/Src" and
					// "$/src" in repository 3 share the key "3-$/src" and compete.
					strPath = fri.Path.ToLower();
					strHashPath = string.Format("{0}-{1}", fri.RepID, strPath);
					if(hash.ContainsKey(strHashPath))
					{
						friHash = (VaultFolderRightsItem)hash[strHashPath];
						// Special case for Everyone Group
						if(fri.GroupID == 0)
						{
							hash.Remove(strHashPath);
							hash.Add(strHashPath, fri);
						} 
							// Rights from a parent group
						else if(fri.GroupID != 0 && friHash.GroupID != 0 && fri.FolderRights > friHash.FolderRights)
						{
							hash.Remove(strHashPath);
							hash.Add(strHashPath, fri);
						}
					} 
					else
					{
						hash.Add(strHashPath, fri);
					}
				}
				// Results come out in Hashtable order; unlike ListRightsByFolder, nothing is
				// sorted.
				IDictionaryEnumerator hashEnumerator = (IDictionaryEnumerator)hash.GetEnumerator();
				while (hashEnumerator.MoveNext())
				{
					vRights.Add((VaultFolderRightsItem)hashEnumerator.Value);
				}
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}
		/// <summary>
		/// List the rights by group id
		/// </summary>
		/// <param name="nGroupID">The group id to list rights for.</param>
		/// <param name="vRights">The return object for rights associated to the specified group.</param>
		public static int ListRightsByGroup
			(int nGroupID,
			ref VaultFolderRightsItemColl vRights)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			vRights = new VaultFolderRightsItemColl();
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					// The current user's ID goes with the group ID, and the SQL layer fills
					// vRights directly.
					iStatusCode = VaultAdminSQL.ListRightsByGroup(conn1, CurrentUserID, nGroupID, ref vRights);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			} 
			else 
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		public static int ListRepAccessByGroup(int groupid, out ArrayList repositories)
		{
			// A connection failure is returned, not thrown, with repositories set to null so the
			// out parameter is always assigned; the finally block closes the connection even if
			// the query throws.
			int status = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn);
			if (status == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					status = VaultAdminSQL.ListRepAccessByGroup(conn, groupid, out repositories);
				}
				finally
				{
					conn.CloseConn();
				}
			}
			else
			{
				repositories = null;
			}
			return status;
		}

		public static int ListProjectAccessByGroup(int groupid, out ArrayList projects)
		{
			// Same pattern as ListRepAccessByGroup, for projects.
			int status = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn);
			if (status == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					status = VaultAdminSQL.ListProjectAccessByGroup(conn, groupid, out projects);
				}
				finally
				{
					conn.CloseConn();
				}
			}
			else
			{
				projects = null;
			}
			return status;
		}

		public static int GetActiveDirectoryDomains(out string domains)
		{
			int status;
			// domains arrives as one string from the SQL layer, and is null when no connection
			// could be opened.
			status = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn);
			if (status == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					status = VaultAdminSQL.GetActiveDirectoryDomains(conn, out domains);
				}
				finally
				{
					conn.CloseConn();
				}
			}
			else
			{
				domains = null;
			}
			return status;
		}

		public static int SetActiveDirectoryDomains(string domains)
		{
			int status;
			// When no connection opens, that status is returned and nothing is written.
			status = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn);
			if (status == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					status = VaultAdminSQL.SetActiveDirectoryDomains(conn, domains);
				}
				finally
				{
					conn.CloseConn();
				}
			}
			return status;
		}

		public static int GetServerEmailOptions(out VaultServerEmailOptions emailOptions)
		{
			int status;
			// emailOptions is null when the connection fails; otherwise
			// VaultAdminSQL.GetEmailSettings supplies it.
			status = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn);
			if (status == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					status = VaultAdminSQL.GetEmailSettings(conn, out emailOptions);
				}
				finally
				{
					conn.CloseConn();
				}
			}
			else
			{
				emailOptions = null;
			}
			return status;
		}

		public static int SetServerEmailOptions(VaultServerEmailOptions emailOptions)
		{
			int status;
			// Saves the options as given; the connection status is returned when none can be
			// opened.
			status = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn);
			if (status == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					status = VaultAdminSQL.SetEmailSettings(conn, emailOptions);
				}
				finally
				{
					conn.CloseConn();
				}
			}
			return status;
		}

        public static int CreateBackup(string filename, string description)
        {
            int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
            // The backup is made through this connection with the given file name and description;
            // an exception of any type closes the connection and propagates.
            iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
            // When no connection opens, the backup is skipped and the connection status is
            // returned after the listing attempt below.
            if (iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
            {
                try
                {
                    iStatusCode = VaultAdminSQL.CreateBackup(conn1, filename, description);
                }
                catch (Exception ex)
                {
                    conn1.CloseConn();
                    throw ex;
                }
                conn1.CloseConn();
            }

            // ListBackups runs afterwards with its result discarded and any exception swallowed,
            // so a listing failure never changes the backup status returned.
            try 
            {
                ListBackups(out VaultBackupColl vbc);
            } 
            catch {}

            return iStatusCode;
        }

        public static int DeleteBackup(string filename)
        {
            int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
            iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
            if (iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
            {
                try
                {
                    iStatusCode = VaultAdminSQL.DeleteBackup(conn1, filename);
                }
                catch (Exception ex)
                {
                    conn1.CloseConn();
                    throw ex;
                }
                conn1.CloseConn();
            }
            else
            {
                // Any connection failure is reported as RES_ERROR_DBCONNFAILED, whatever the
                // original status was, and thrown.
                iStatusCode = (int)ServerResponseStatus.RES_ERROR_DBCONNFAILED;
                throw new VaultDbException(iStatusCode);
            }
            return iStatusCode;
        }

        public static int ListBackups(out VaultBackupColl vBackupColl)
        {
            int iStatusCode;
            iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
            if (iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
            {
                try
                {
                    // vBackupColl is assigned only by this call; a connection failure throws
                    // instead of returning.
                    iStatusCode = VaultAdminSQL.ListBackups(conn1, out vBackupColl);
                }
                catch (Exception ex)
                {
                    conn1.CloseConn();
                    throw ex;
                }
                conn1.CloseConn();
            }
            else
            {
                throw new VaultDbException(iStatusCode);
            }
            return iStatusCode;
        }

        public static int Restore(VaultRestore vRestore)
        {
            // Starts at RES_ERROR_INVALIDINPUT and takes the restore's own status once
            // VaultAdminSQL.Restore runs.
            int iStatusCode = (int)ServerResponseStatus.RES_ERROR_INVALIDINPUT;
            string strSqlConn = VaultServiceAPISystem.GetConnectString();

            // Ensure restore is done using SA
            string [] names = strSqlConn.Split(';');
            StringBuilder sb = new StringBuilder();
            // Every key/value pair naming the database or credentials is dropped, matched by
            // prefix after trimming and lower-casing; all other pairs are kept, each followed by a
            // semicolon.
            foreach(string name in names)
            {
                string lowername = name.Trim().ToLower();
                if(!lowername.StartsWith("database") &&
                   !lowername.StartsWith("user id") &&
                   !lowername.StartsWith("password") &&
                   !lowername.StartsWith("pwd") &&
                   !lowername.StartsWith("integrated security"))
                {
                    sb.Append(name);
                    sb.Append(";");
                }
            }

            // The master database and the supplied password are then appended, so
            // "Server=s;Database=d;User ID=u;Password=p" becomes "Server=s;Database=master; User
            // ID=SA; Password=" followed by vRestore.SAPassword.
            sb.Append("Database=master; User ID=SA; Password=");
            sb.Append(vRestore.SAPassword);
            strSqlConn = sb.ToString();

            VaultSqlConn sqlconn = null;
            {
                try
                {
                    // A dedicated connection is built from the rewritten string rather than
                    // through GetOpenSqlConn, using the service's command timeout and database
                    // resource manager.
                    ResourceManager resMgr = VaultServiceAPISystem.GetDBResourceManager();
                    sqlconn = VaultSqlBase.CreateSqlConnection(strSqlConn, VaultServiceAPISystem.GetSqlCommandTimeout(), resMgr);
                    sqlconn.OpenConn();
                }
                catch (Exception e)
                {
                    sqlconn.LogException(e);
                    // Any failure to create or open this connection ends the restore with
                    // RES_ERROR_DBCONNECTNULL.
                    return (int)ServerResponseStatus.RES_ERROR_DBCONNECTNULL;
                }

                try
                {
                    iStatusCode = VaultAdminSQL.Restore(sqlconn, vRestore);

                    // After the restore the shared TreeManager drops every cached repository tree,
                    // so later requests rebuild trees from the restored data.
                    VaultTreeManager tm = (VaultTreeManager)ApplicationState.Instance["TreeManager"];
                    tm.FlushAllRepositoriesFromCache();
                }
                catch (Exception e)
                {
                    sqlconn.LogException(e);
                    // An exception from the restore or the cache flush is logged and mapped to
                    // RES_ERROR_DBSELECT; the finally block still runs before that value is
                    // returned.
                    return (int)ServerResponseStatus.RES_ERROR_DBSELECT;
                }
                finally
                {
                    // On every path after the connection opens, the pools are cleared and then the
                    // connection is closed.
                    sqlconn.ClearAllPools();
                    sqlconn.CloseConn();
                }

            }

            // The backup list is refreshed with errors ignored, as in CreateBackup; the early
            // returns above skip it.
            try
            {
                ListBackups(out VaultBackupColl vbc);
            }
            catch { }

            return iStatusCode;
        }

		public static int ListRepositoryOptions(VaultLib.VaultRepositoryOptions vOptions)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				// The current user's access to vOptions.RepID is checked first; a denied or failed
				// check is returned as is and the options are not read.
				iStatusCode = VaultServiceAPI.CheckUserRepositoryAccess(conn1,vOptions.RepID,CurrentUserID,false);
				if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
				{
					try 
					{
						// The options are written into the vOptions object the caller passed,
						// which is why there is no out parameter.
						iStatusCode = VaultAdminSQL.ListRepositoryOptions(conn1, vOptions);
					}
					catch(Exception ve)
					{
						conn1.CloseConn();
						throw ve;
					}
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		public static int SetRepositoryOptions(VaultLib.VaultRepositoryOptions vOptions)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					// After the save the RepositoryInfoCache is reset whatever status came back,
					// so cached repository info is reread; an exception skips the reset.
					iStatusCode = VaultAdminSQL.SetRepositoryOptions(conn1, vOptions);
					((VaultRepositoryInfoCache)ApplicationState.Instance["RepositoryInfoCache"]).Reset();
				}
				catch(Exception ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				// Connection failures become RES_ERROR_DBCONNFAILED before being thrown.
				iStatusCode = (int)ServerResponseStatus.RES_ERROR_DBCONNFAILED;
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		public static int AddGroup(int ownerid, bool bIsRep, string strName, string strDescription, VaultUser[] vGroupMembers, VaultGroupShare[] groupShares)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					// The owner, the bIsRep flag and the member and share arrays go unchanged to
					// VaultAdminSQL.AddGroup.
					iStatusCode = VaultAdminSQL.AddGroup(conn1, ownerid, bIsRep, strName, strDescription, vGroupMembers, groupShares);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		/// <summary>
		/// Gets the groups of a given project or repository.
		/// </summary>
		/// <param name="vGroups">The groups returned.</param>
		public static int GetGroupList(ref VaultGroupColl vGroups)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					// The current user's ID goes with the request, and vGroups is filled by the
					// SQL layer.
					iStatusCode = VaultAdminSQL.GetGroupList(conn1, CurrentUserID, ref vGroups);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		/// <summary>
		/// Retrieves the details of a group.
		/// </summary>
		/// <param name="groupid">The id of the group requested</param>
		/// <param name="vGroup">The returned group</param>
		public static int GetGroupDetails(int groupid, out VaultGroupDetails vGroup)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					// vGroup is assigned by the SQL call; when no connection opens, an exception
					// is thrown instead.
					iStatusCode = VaultAdminSQL.GetGroupDetails(conn1, CurrentUserID, groupid, out vGroup);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}


		/// <summary>
		/// Retrieves the summary of groups for a project.
		/// </summary>
		/// <param name="pid">The project id.</param>
		/// <param name="vGroups">The returned group summaries.</param>
		public static int GetGroupsForProj(int pid, out VaultGroupSummary[] vGroups)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					// Project and repository lookups share VaultAdminSQL.GetGroupsForRepOrProj;
					// this one passes false, and GetGroupsForRep passes true.
					iStatusCode = VaultAdminSQL.GetGroupsForRepOrProj(conn1, pid, false, out vGroups);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		/// <summary>
		/// Retrieves the summary of groups for a repository.
		/// </summary>
		/// <param name="repid">The repository id.</param>
		/// <param name="vGroups">The returned group summaries.</param>
		public static int GetGroupsForRep(int repid, out VaultGroupSummary[] vGroups)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					iStatusCode = VaultAdminSQL.GetGroupsForRepOrProj(conn1, repid, true, out vGroups);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		/// <summary>
		/// Retrieves the summary of groups with folder assignments for a repository.
		/// </summary>
		/// <param name="repid">The repository id.</param>
		/// <param name="vGroups">The returned group summaries.</param>
		public static int GetGroupsWithAssignmentsForRep(int repid, out VaultGroupSummary[] vGroups)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					// Same pattern as GetGroupsForRep, narrowed by VaultAdminSQL to groups that
					// have folder assignments.
					iStatusCode = VaultAdminSQL.GetGroupsWithAssignmentsForRep(conn1, repid, out vGroups);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		/// <summary>
		/// Update the details of the group.
		/// </summary>
		/// <param name="vGroup">The group details to use for the update.</param>
		public static int EditGroup(VaultGroupDetails vGroup)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					// The whole details object is sent with the current user's ID; no fields are
					// checked here.
					iStatusCode = VaultAdminSQL.EditGroup(conn1, CurrentUserID, vGroup);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else 
			{
				throw new VaultDbException(iStatusCode);
			}
			
			return iStatusCode;
		}
		/// <summary>
		/// Deletes the specified group
		/// </summary>
		/// <param name="nGroupID">The ID of the group to be deleted.</param>
		public static int DeleteGroup(int nGroupID)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			// Group ID 1 is refused before any connection opens, by throwing VaultAdminException
			// with RES_ERROR_IMMUTABLEGROUP.
			if(nGroupID == 1)
			{
				iStatusCode = (int)ServerResponseStatus.RES_ERROR_IMMUTABLEGROUP;
				throw new VaultAdminException(iStatusCode);
			} 
			else 
			{
				iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
				if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
				{
					try
					{
						// The current user's ID accompanies the delete.
						iStatusCode = VaultAdminSQL.DeleteGroup(conn1, CurrentUserID, nGroupID);
					}
					catch(VaultDbException ve)
					{
						conn1.CloseConn();
						throw ve;
					}
					conn1.CloseConn();
				}
				else
				{
					throw new VaultDbException(iStatusCode);
				}
			}
			return iStatusCode;
		}

        public static bool ValidUsername(string name)
        {
            // Null and empty names fail first.
            if (name == null || name == string.Empty)
                return false;

            // A leading or trailing dot or space fails, so ".admin" and "admin " are rejected
            // while "a.b" and "a b" pass.
            if (name.StartsWith(".") || name.EndsWith(".") ||
                name.StartsWith(" ") || name.EndsWith(" "))
                return false;

            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                // Each character must be a letter or digit (Char.IsLetterOrDigit, so Unicode
                // letters count) or one of - _ . @ and space: "jo.doe@x" passes, "jo!doe" fails on
                // the '!'.
                if (!Char.IsLetterOrDigit(c) && c != '-' && c != '_' && c != '.' && c != '@' && c != ' ')
                    return false;
            }
            return true;
        }

		/// <summary>
		/// Adds a new user.  The status for this user is always active.
		/// </summary>
		/// <param name="vUser">The user to add.</param>
		/// <returns>Completion Code</returns>
		public static int AddUser(VaultLib.VaultUser vUser)
		{
            // The login is validated before any connection opens, and a bad name returns
            // RES_ERROR_INVALIDUSERACCOUNTTYPE instead of throwing.
            if (!ValidUsername(vUser.Login))
                return (int)ServerResponseStatus.RES_ERROR_INVALIDUSERACCOUNTTYPE;

			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					iStatusCode = VaultAdminSQL.AddUser(conn1, vUser);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		/// <summary>
		/// Edits a user.  This method can NOT be used to change a user to inactive.
		/// </summary>
		/// <param name="vUser">The user to edit.</param>
		/// <returns>Completion Code</returns>
		public static int EditUser(VaultLib.VaultUser vUser)
		{
            if (!ValidUsername(vUser.Login))
                return (int)ServerResponseStatus.RES_ERROR_INVALIDUSERACCOUNTTYPE;

			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				// User ID 1 is handled apart: only its password changes, through
				// VaultSqlSCC.ChangePassword with the login and new password from vUser, and its
				// other fields are not applied. Every other user goes through
				// VaultAdminSQL.EditUser.
				if(vUser.UserID != 1)
				{
					try 
					{			
						iStatusCode = VaultAdminSQL.EditUser(conn1, vUser);
					} 
					catch(VaultDbException ve)
					{
						conn1.CloseConn();
						throw ve;
					}
				} 
				else 
				{		
					try
					{
						iStatusCode = VaultSqlSCC.ChangePassword(conn1, vUser.UserID, vUser.Login, null, vUser.Password, true);
					}
					catch(Exception ve)
					{
						conn1.CloseConn();
						throw ve;
					}	
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		/// <summary>
		/// Lists all the users in the system
		/// </summary>
		/// <param name="vUsers">The returned user information</param>
		public static int GetUserList(ref VaultUserColl vUsers)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					// The current user's ID goes with the request, and vUsers is filled by the SQL
					// layer.
					iStatusCode = VaultAdminSQL.GetUserList(conn1, CurrentUserID, ref vUsers);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			
			return iStatusCode;
		}

		/// <summary>
		/// Issues an advanced server action which can release all or given checkouts in a repository.
		/// </summary>
		/// <param name="nUserID">The userid providing the override functionality (ADMIN only)</param>
		/// <param name="nRepID">The repository id that the checkouts exist in</param>
		/// <param name="strHostname">The hostname that owns the checkouts</param>
		/// <param name="requests">The requests being made</param>
		/// <returns>A status code</returns>
		public static int UndoCheckOut(int nUserID, int nRepID, string strHostname, ref VaultRequestUndoCheckOut[] requests)
		{
			// If requests is null, the List constructor call throws before assignment, the empty
			// catch swallows it and requestIDs stays null; a null or empty array therefore returns
			// RES_SUCCESS without opening a connection.
			List<long> requestIDs = null;
			try
			{
				requestIDs = new List<long>(requests.Length);
				foreach (VaultRequestUndoCheckOut req in requests)
				{
					requestIDs.Add(req.ID);
				}
			}
			catch { }

			int status = (int)ServerResponseStatus.RES_SUCCESS;
			if (requestIDs != null && requestIDs.Count > 0)
			{
				status = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
				if (status == (int)ServerResponseStatus.RES_SUCCESS)
				{
					if (conn1.BeginTransaction())
					{
						bool bCompleted = false;
						try
						{
							int changesetID = -1;
							// All IDs are released in one call for this repository, host and user;
							// changesetID stays -1 unless the SQL layer reports a changeset.
							status = VaultAdminSQL.ReleaseLocks(conn1, nRepID, strHostname, nUserID, requestIDs, out changesetID);

							// Every request gets the same response status, because the release is
							// a single operation for the whole batch.
							foreach (VaultRequestUndoCheckOut request in requests)
							{
								request.Response = new VaultResponseItem(status);
							}

							if (status == (int)ServerResponseStatus.RES_SUCCESS && changesetID != -1)
							{
								// Plugins are told of the change only on success with a reported
								// changeset, and this happens before the commit in the finally
								// block.
								VaultServiceAPISystem.GenerateEventTriggerPlugins(new VaultTriggerEventCheckOutChange(changesetID, nUserID));
							}
							bCompleted = true;
						}
						catch (Exception)
						{
							throw;
						}
						finally
						{
							// Commits only if the body finished and the release succeeded; an
							// error status or an exception rolls the release back.
							if (bCompleted && status == (int)ServerResponseStatus.RES_SUCCESS)
							{
								conn1.CommitTransaction();
							}
							else
							{
								conn1.RollbackTransaction();
							}
							conn1.CloseConn();
						}
					}
					else
					{
						// If no transaction starts, the connection is closed and
						// RES_ERROR_DBTRANSACTIONFAILED is thrown.
						conn1.CloseConn();
						throw new VaultDbException((int)ServerResponseStatus.RES_ERROR_DBTRANSACTIONFAILED);
					}
				}
				else
				{
					throw new VaultDbException(status);
				}
			}
			return status;
		}

		/// <summary>
		/// Checks the specified windows (UNC) or linux path to be either created or checked for existence.
		/// </summary>
		/// <param name="strPath">The windows (UNC) or linux path to either check or create.</param>
		/// <param name="bCreate">If set to true, the server will attempt to create the path if it doesn't already exist.</param>
		/// <returns>Returns true for successful, false unsuccessful exeuctions.</returns>
		public static bool CheckDirectory
			(string strPath,
			bool bCreate)
		{
			bool returnVal = false;
			try
			{
				// Environment variables in the path are expanded first, so "%TEMP%\vault" resolves
				// to the real folder before it is tested.
				strPath = System.Environment.ExpandEnvironmentVariables(strPath);
				returnVal = System.IO.Directory.Exists(strPath);
				if(!returnVal)
				{
					// Creation is tried only when asked, and a failure to create is reported as
					// false rather than thrown.
					if(bCreate)
					{
						try
						{
							System.IO.Directory.CreateDirectory(strPath);
							returnVal = true;
						}
						catch(Exception)
						{
							returnVal = false;
						}
					}
				}
			} 
			catch(Exception se)
			{
				// Exceptions from expanding or testing the path, such as the ArgumentNullException
				// for a null path, propagate to the caller.
				throw se;
			}
			return returnVal;
		}
		/// <summary>
		/// Returns the connect string for use with the database.
		/// </summary>
		/// <param name="strPubKey">The public key encryption string.  Key size is 2048bits (256 bytes)</param>
		/// <param name="bufBob">The connect string as Unicode bytes.</param>
		/// <returns>Status code (0=SUCCESS)</returns>
		public static int GetConnectString
			(string strPubKey,
			ref byte[] bufBob)
		{

			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			// bufBob is cleared first so it is null on every path that does not reach the
			// conversion.
			bufBob = null;
			RSACryptoServiceProvider rsaCrypt = null;
			try
			{
				// If the RSA provider cannot be created, RES_ERROR_GENERICENCRYPTFAILED is
				// returned and nothing else is done.
				rsaCrypt = VaultRSACryptoFactory.CreateRSACryptoServiceProvider(true, -1);
			} 
			catch (CryptographicException)
			{
				iStatusCode = (int)ServerResponseStatus.RES_ERROR_GENERICENCRYPTFAILED;
			}

			if(rsaCrypt!= null)
			{
				try 
				{
					// strPubKey must be in the XML key format that FromXmlString reads; a
					// malformed key sets RES_ERROR_GENERICENCRYPTFAILED.
					rsaCrypt.FromXmlString(strPubKey);
				} 
				catch (CryptographicException)
				{
					iStatusCode = (int)ServerResponseStatus.RES_ERROR_GENERICENCRYPTFAILED;
				}
				
				// When a connect object is available, its RawString is written into bufBob as
				// UTF-16 bytes, two per character for ordinary text, so "ab" becomes 4 bytes.
				VaultServiceConnectString csO = VaultServiceAPISystem.GetConnectObject();
				if(csO != null)
				{
					try
					{
						string connectString = csO.RawString;
						bufBob = new byte[Encoding.Unicode.GetByteCount(connectString)];
						bufBob = Encoding.Unicode.GetBytes(connectString);
					}
					catch (CryptographicException)
					{
						iStatusCode = (int)ServerResponseStatus.RES_ERROR_DBCONNBADDATA;
					}
				}
			}
			return iStatusCode;
		}

		/// <summary>
		/// Gets all the serial numbers in the system
		/// </summary>
		/// <param name="scSNs">The returned serial numbers</param>
		public static int GetSerialNums(out VaultStringColl scSNs)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			scSNs = null;

			// A connection failure returns its status with scSNs still null.
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					// Failures of any kind are logged on the connection and reported as
					// RES_ERROR_DBSELECT instead of being thrown.
					iStatusCode = VaultAdminSQL.GetSerialNums(conn1, ref scSNs);
				} 
				catch(VaultDbException vse)
				{
					conn1.LogException(vse);
					iStatusCode = (int)ServerResponseStatus.RES_ERROR_DBSELECT;
				}
				catch(Exception e)
				{
					conn1.LogException(e);
					iStatusCode = (int)ServerResponseStatus.RES_ERROR_DBSELECT;
				}
				finally
				{
					conn1.CloseConn();
				}
			}
			return iStatusCode;
		}

		/// <summary>
		/// Gets all the (valid) legacy serial numbers in the system
		/// </summary>
		/// <param name="scSNs">The returned serial numbers</param>
		public static int GetOldSerialNums(out VaultStringColl scSNs)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			scSNs = null;

			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if (iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					// Same handling as GetSerialNums, reading the legacy serial list.
					iStatusCode = VaultAdminSQL.GetOldSerialNums(conn1, ref scSNs);
				}
				catch (VaultDbException vse)
				{
					conn1.LogException(vse);
					iStatusCode = (int)ServerResponseStatus.RES_ERROR_DBSELECT;
				}
				catch (Exception e)
				{
					conn1.LogException(e);
					iStatusCode = (int)ServerResponseStatus.RES_ERROR_DBSELECT;
				}
				finally
				{
					conn1.CloseConn();
				}
			}
			return iStatusCode;
		}

		/// <summary>
		/// Adds a serial number to the system
		/// </summary>
		/// <param name="SN">The serial number to be added</param>
		public static int AddSerialNum(string SN)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					bool foundlicense = false;
					VaultStringColl scInstalled = null;
					// The installed serials are read first so the new one can be checked for a
					// duplicate.
					iStatusCode = VaultAdminSQL.GetSerialNums(conn1, ref scInstalled);
					foreach (string installedLicense in scInstalled)
					{
						// Both sides pass through vs.slic.clean before comparing, so a serial is a
						// duplicate whenever the results are equal, even if the raw strings
						// differ.
						if (vs.slic.clean(installedLicense) == vs.slic.clean(SN))
						{
							foundlicense = true;
							break;
						}
					}
					if (foundlicense)
					{
						// A duplicate is not an exception: RES_ERROR_DUPLICATEENTRY is returned
						// and nothing is added.
						iStatusCode = (int)ServerResponseStatus.RES_ERROR_DUPLICATEENTRY;
					}
					else
					{
						iStatusCode = VaultAdminSQL.AddSerialNum(conn1, 4, SN);
					}
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			// On success the server's licenses are refreshed after the connection closes, and the
			// refresh status becomes the return value.
			if (iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				iStatusCode = VaultServiceAPISystem.RefreshLicenses();
			}
			return iStatusCode;
		}

		/// <summary>
		/// Deletes a serial number from the system
		/// </summary>
		/// <param name="SN">The serial number to be deleted</param>
		public static int DeleteSerialNum(string SN)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					string sn = SN;
					VaultStringColl scInstalled = null;
					iStatusCode = VaultAdminSQL.GetSerialNums(conn1, ref scInstalled);
					foreach (string installedLicense in scInstalled)
					{
						// The stored form of a matching serial is what gets deleted, so the row is
						// found even when SN was written differently; with no match, SN itself
						// goes to the delete.
						if (vs.slic.clean(installedLicense) == vs.slic.clean(SN))
						{
							sn = installedLicense;
							break;
						}
					}
					iStatusCode = VaultAdminSQL.DeleteSerialNum(conn1, sn);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			// As in AddSerialNum, a successful delete is followed by a license refresh whose
			// status is returned.
			if (iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				iStatusCode = VaultServiceAPISystem.RefreshLicenses();
			}
			return iStatusCode;
		}

		/// <summary>
		/// Deletes the license key from the system forcing the client to revert to an expired SD mode.
		/// </summary>
		/// <returns>Status code (0=SUCCESS)</returns>
		public static int DeleteLicenseKey()
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					// Removes the key with one call to VaultAdminSQL.DeleteLicenseKey.
					iStatusCode = VaultAdminSQL.DeleteLicenseKey(conn1);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}
#endregion
		#region User Access
		/// <summary>
		/// Gets the users who have access to a repository.
		/// </summary>
		/// <param name="nRepID">the repository id</param>
		/// <param name="vUsers">The returned list of users.</param>
		public static int GetRepositoryUsers(int nRepID, bool bExcludeInactiveUsers, bool bExcludeUsersWithoutAccess, out VaultUserColl vUsers)
		{
			// vUsers stays null unless the query runs; both flags go unchanged to the SQL layer,
			// and a connection failure is returned rather than thrown.
			vUsers = null;
			int returnVal;
			returnVal = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(returnVal == (int)ServerResponseStatus.RES_SUCCESS)
			{
				returnVal = VaultAdminSQL.GetRepositoryUsers(conn1, nRepID, bExcludeInactiveUsers, bExcludeUsersWithoutAccess, out vUsers);
				conn1.CloseConn();
			}
			return returnVal;
		}

		/// <summary>
		/// Gets the users who have access to a project.
		/// </summary>
		/// <param name="nProjID">the project id</param>
		/// <param name="vUsers">The returned list of users.</param>
		public static int GetProjectUsers(int nProjID,bool bExcludeInactiveUsers, bool bExcludeUsersWithoutAccess, out VaultUserColl vUsers)
		{
			// Project counterpart of GetRepositoryUsers, with the same null-on-failure output.
			vUsers = null;
			int returnVal;
			returnVal = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(returnVal == (int)ServerResponseStatus.RES_SUCCESS)
			{
				returnVal = VaultAdminSQL.GetProjectUsers(conn1, nProjID, bExcludeInactiveUsers,bExcludeUsersWithoutAccess, out vUsers);
				conn1.CloseConn();
			}
			return returnVal;
		}
		
		/// <summary>
		/// Gets the repositories a user has access rights to.
		/// </summary>
		/// <param name="nUserID">the user to check</param>
		/// <param name="vric">The returned repositories.</param>
		public static int GetUserRepositories(int nUserID, out VaultRepositoryInfoColl vric)
		{
			// Delegates with adminOnly set to false.
			return GetUserRepositories(nUserID, false, out vric);
		}
		public static int GetUserRepositories(int nUserID, bool adminOnly, out VaultRepositoryInfoColl vric)
		{
			// vric starts null and is filled by VaultAdminSQL.GetUserRepositories when a
			// connection opens.
			vric = null;
			int returnVal;
			returnVal = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(returnVal == (int)ServerResponseStatus.RES_SUCCESS)
			{
				returnVal = VaultAdminSQL.GetUserRepositories(conn1, nUserID, adminOnly, out vric);
				conn1.CloseConn();
			}
			return returnVal;
		}

		/// <summary>
		/// Gets the projects a user has access rights to.
		/// </summary>
		/// <param name="nUserID">the user</param>
		/// <param name="projects">The returned projects.</param>
		public static int GetUserProjects(int nUserID, bool adminOnly, out MantisProjectColl projects)
		{
			// projects starts null and is filled by VaultAdminSQL.GetUserProjects when a
			// connection opens.
			projects = null;
			int returnVal;
			returnVal = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(returnVal == (int)ServerResponseStatus.RES_SUCCESS)
			{
				returnVal = VaultAdminSQL.GetUserProjects(conn1, nUserID, adminOnly, out projects);
				conn1.CloseConn();
			}
			return returnVal;
		}


		public static int AddRepositoryAccess(int nRepID, int nUserIDorGroupID, bool isGroup, VaultRepositoryAccess accessLevel)
		{
			// nUserIDorGroupID is a group ID when isGroup is true and a user ID otherwise; the SQL
			// layer receives both together.
			int returnVal = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(returnVal == (int)ServerResponseStatus.RES_SUCCESS)
			{
				returnVal = VaultAdminSQL.AddRepositoryAccess(conn1, nRepID, nUserIDorGroupID, isGroup, accessLevel);
				conn1.CloseConn();
			}
			return returnVal;
		}

		public static int RemoveRepositoryAccess(int nRepID, int nUserIDorGroupID, bool isGroup)
		{
			// Uses the same ID and isGroup convention as AddRepositoryAccess.
			int returnVal = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(returnVal == (int)ServerResponseStatus.RES_SUCCESS)
			{
				returnVal = VaultAdminSQL.RemoveRepositoryAccess(conn1, nRepID, nUserIDorGroupID, isGroup);
				conn1.CloseConn();
			}
			return returnVal;
		}

		public static int AddProjectAccess(int nProjID, int nUserIDorGroupID, bool isGroup, PermissionVal accessLevel)
		{
			// Project access takes a PermissionVal level, where repository access takes
			// VaultRepositoryAccess.
			int returnVal = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(returnVal == (int)ServerResponseStatus.RES_SUCCESS)
			{
				returnVal = VaultAdminSQL.AddProjectAccess(conn1, nProjID, nUserIDorGroupID, isGroup, accessLevel);
				conn1.CloseConn();
			}
			return returnVal;
		}

		public static int RemoveProjectAccess(int nProjID, int nUserIDorGroupID, bool isGroup)
		{
			// Same ID and isGroup convention as AddProjectAccess.
			int returnVal = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(returnVal == (int)ServerResponseStatus.RES_SUCCESS)
			{
				returnVal = VaultAdminSQL.RemoveProjectAccess(conn1, nProjID, nUserIDorGroupID, isGroup);
				conn1.CloseConn();
			}
			return returnVal;
		}

		/// <summary>
		/// Gets user status.
		/// </summary>
		/// <returns>Global admin yes/no</returns>
		public static bool IsUserGlobalAdmin()
		{
			// The check is always for the logged-in user. If no connection opens, the status is
			// logged as a VaultSoapException through conn and false is returned, so a database
			// outage reads as not an admin.
			int status = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn);
			if (status == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					return VaultAdminSQL.IsUserGlobalAdmin(conn, CurrentUserID);
				}
				finally
				{
					conn.CloseConn();
				}
			}
			else
			{
				conn.LogException(new VaultSoapException(status));
				return false;
			}
		}

		/// <summary>
		/// Gets user status.
		/// </summary>
		/// <returns>Repository admin yes/no for any repository</returns>
		public static bool IsUserRepositoryAdmin()
		{
			// Asks about the current user across all repositories; a connection failure is logged
			// and answers false.
			int status = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn);
			if (status == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					return VaultAdminSQL.IsUserRepositoryAdmin(conn, CurrentUserID);
				}
				finally
				{
					conn.CloseConn();
				}
			}
			else
			{
				conn.LogException(new VaultSoapException(status));
				return false;
			}
		}

		/// <summary>
		/// Gets user status.
		/// </summary>
		/// <param name="repid">The repository id to check user status on.</param>
		/// <returns>Repository admin for repid</returns>
		public static bool IsUserRepositoryAdmin(int repid)
		{
			// Narrows the same check to repository repid.
			int status = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn);
			if (status == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					return VaultAdminSQL.IsUserRepositoryAdmin(conn, CurrentUserID, repid);
				}
				finally
				{
					conn.CloseConn();
				}
			}
			else
			{
				conn.LogException(new VaultSoapException(status));
				return false;
			}
		}

		/// <summary>
		/// Gets user status.
		/// </summary>
		/// <returns>Project admin yes/no</returns>
		public static bool IsUserProjectAdmin()
		{
			// Delegates with projid -1.
			return IsUserProjectAdmin(-1);
		}

		/// <summary>
		/// Gets user status.
		/// </summary>
		/// <param name="projid">The project id to check user status on.</param>
		/// <returns>Project admin yes/no</returns>
		public static bool IsUserProjectAdmin(int projid)
		{
			// When Brander.IsVaultStd is true, the answer is false without touching the database.
			if (Brander.IsVaultStd())
			{
				return false;
			}
			int status = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn);
			if (status == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					return VaultAdminSQL.IsUserProjectAdmin(conn, CurrentUserID, projid);
				}
				finally
				{
					conn.CloseConn();
				}
			}
			else
			{
				conn.LogException(new VaultSoapException(status));
				return false;
			}
		}

		public static int RegisterPluginNotification(string strPluginServerCallbackURL, string strName, ulong[] arTriggerEvents)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			// Proceeds whenever a connection object exists, testing conn1 rather than the status
			// code.
			if(conn1 != null)
			{
				try 
				{
					iStatusCode = VaultAdminSQL.RegisterPluginNotification
						(conn1, 
						strPluginServerCallbackURL, 
						strName,
						arTriggerEvents);
					if(iStatusCode == 1208)	// VaultAdminSQL's code for an empty or too long URL or name
					{
						// this logging is done at the database and not a constant that can be translated..log it regardless
						conn1.LogMessage(VaultLogEntryType.VLET_LOG_WARNING, string.Format(VaultServiceAPISystem.GetLogEvent("RegistrationNameLengthFailure"), strName, strPluginServerCallbackURL));
					}
				}
				finally
				{
					conn1.CloseConn();
				}
			};
			return iStatusCode;
		}

		public static int SetPluginNotificationTriggers(string strPluginServerCallbackURL, string strName, ulong[] arTriggerEvents)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(conn1 != null)
			{
				try 
				{
					iStatusCode = VaultAdminSQL.SetPluginNotificationTriggers
						(conn1, 
						strPluginServerCallbackURL, 
						strName,
						arTriggerEvents);
					// RES_ERROR_SQLEXCEPTION from the update is logged as a warning and still
					// returned.
					if(iStatusCode == (int)ServerResponseStatus.RES_ERROR_SQLEXCEPTION)
					{
						// this logging is done at the database and not a constant that can be translated..log it regardless
						conn1.LogMessage(VaultLogEntryType.VLET_LOG_WARNING, VaultServiceAPISystem.GetLogEvent("RegistrationNameFailure"));
					}
				}
				finally
				{
					conn1.CloseConn();
				}
			};
			return iStatusCode;
		}

		public static int UnregisterPluginNotification(string strPluginServerCallbackURL, string strName)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(conn1 != null)
			{
				try 
				{
					// Uses the same 1208 check and warning as registration, with its own log text.
					iStatusCode = VaultAdminSQL.UnregisterPluginNotification
						(conn1, 
						strPluginServerCallbackURL, 
						strName);
					if(iStatusCode == 1208)	// VaultAdminSQL's code for an empty or too long URL or name
					{
						// this logging is done at the database and not a constant that can be translated..log it regardless
						conn1.LogMessage(VaultLogEntryType.VLET_LOG_WARNING, string.Format(VaultServiceAPISystem.GetLogEvent("UnregistrationNameLengthFailure"), strName, strPluginServerCallbackURL));
					}

				}
				finally
				{
					conn1.CloseConn();
				}
			};
			return iStatusCode;
		}

		public static int GetPluginInfo(ulong nEvent, out List<VaultPluginInfo> vpic)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			vpic = null;
			// vpic stays null unless a connection opens; nEvent is passed to
			// VaultSqlSCC.GetPluginInfo, which fills vpic.
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					iStatusCode = VaultSqlSCC.GetPluginInfo
						(conn1, 
						nEvent, 
						out vpic);
				}
				finally
				{
					conn1.CloseConn();
				}
			}
			return iStatusCode;
		}

		public static int GetPluginsByName(string strName, out List<VaultPluginInfo> vpic)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			vpic = null;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					iStatusCode = VaultSqlSCC.GetPluginsByName(conn1, strName, false, out vpic);
				}
				catch(Exception)
				{
					// When the lookup throws, iStatusCode still holds the connection's success
					// value, so it becomes RES_ERROR_INPUTDATAVALIDATIONFAILED and the exception
					// is not rethrown.
					if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
					{
						iStatusCode = (int)ServerResponseStatus.RES_ERROR_INPUTDATAVALIDATIONFAILED;
					}
				}
				finally
				{
					conn1.CloseConn();
				}
			}
			return iStatusCode;
		}
		#endregion
		#region Folder Export services
		public static int GetInfoForFolderExport
			(int nUserID, 
			int nRepID,
			long  nTxID, 
			long nFolderObjID, 
			bool bGetDeletedItems,
			out long[] arObjIDs,
			out VaultFolderExportTxInfo[] arTxInfo,
			out string [][] arBranchObjIDsTxIDs)
		{
			// Outputs start as empty arrays, and null for the branch pairs, so callers get defined
			// values on every failure path.
			arObjIDs = new long[0];
			arTxInfo = new VaultFolderExportTxInfo[0];
			arBranchObjIDsTxIDs = null;
			int iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				VaultRepository tree = null;
				try
				{
					// The repository tree is used for the root folder's ID; a database or
					// tree-building failure closes the connection and propagates.
					VaultServiceAPISystem.GetCurrentTree(conn1, nRepID, ref tree);
				}
				catch(VaultDbException) 
				{
					conn1.CloseConn();
					throw;
				}
				catch(VaultBuildTreeException) 
				{
					conn1.CloseConn();
					throw;
				}
				try
				{
					VaultFolderExportTxInfos txs = null;
					VaultNameValueCollection nvc = null;
					// Two routes: a non-root folder, or the root when deleted items are not
					// wanted, goes through the object-ID query; only the root with deleted items
					// uses GetRepTXIDsObjIDs.
					if(nFolderObjID != tree.Root.ID || bGetDeletedItems == false)
					{
						//
						// Nonroot folders or non-deleted root folder items: First get the object ids of all files and folders
						// in the folder item tree 
						//
						if(bGetDeletedItems == true)
						{
							// bGetDeletedItems picks which object-ID query runs; both fill
							// arObjIDs with the branch's object IDs.
							iStatusCode = VaultSqlSCC.GetUnpinnedUndeletedBranchObjIDs(conn1,nRepID,nFolderObjID, out arObjIDs);
						}
						else
						{
							iStatusCode = VaultSqlSCC.GetUnpinnedBranchObjIDs(conn1,nRepID,nFolderObjID, out arObjIDs);
						}

						// Then, get the txid of each one of those folders/files...get only those that are <= to the specified TXID.
						if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS && arObjIDs.Length > 0)
						{
							// Time to build the sql xml string for the xml query
							StringBuilder sbXmlString = new StringBuilder();
							// The XML request is built from resource strings: the open-root text,
							// one SqlXmlGetFSObjectTXIDs fragment formatted per object ID, then
							// the close-root text, so IDs 10 and 11 format the fragment twice.
							sbXmlString.Append(VaultServiceAPISystem.GetResourceString("SqlXmlOpenRoot"));
							string tmpFormatString = VaultServiceAPISystem.GetResourceString("SqlXmlGetFSObjectTXIDs");
							foreach(long objID in arObjIDs)
							{
								sbXmlString.AppendFormat(tmpFormatString,objID);
							}
							sbXmlString.Append(VaultServiceAPISystem.GetResourceString("SqlXmlCloseRoot"));
							// txs receives the per-object transaction info and nvc the branch
							// object and transaction pairs converted below.
							iStatusCode = VaultSqlSCC.GetObjectTxIDs(
								conn1,
								nRepID,
								nTxID,
								sbXmlString.ToString(), 
								out txs,
								out nvc);
						}
					}
					else 
					{
						// Deleted items in the root folder requires a seperate handling as the 'GetObjectTxIDs' stored procedure 
						// does not handle fsObjects that have branch types of "-1"
						//
						iStatusCode = VaultSqlSCC.GetRepTXIDsObjIDs(conn1, nRepID, nTxID, out arObjIDs, out txs, out nvc);
					}
					if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
					{
						// Convert the array found to an array
						arTxInfo = (VaultLib.VaultFolderExportTxInfo[])((ArrayList)txs).ToArray(typeof(VaultFolderExportTxInfo));
						// The name-value pairs become a jagged string array for the caller.
						arBranchObjIDsTxIDs = nvc.GetNameValuesArray();
					}
				}
				catch(VaultDbException vde)
				{
					// Database exceptions after the tree load become their status code; anything
					// else is logged and mapped to RES_ERROR_SERVEREXCEPTION.
					iStatusCode = vde.StatusCode;
				}
				catch(Exception e)
				{
					conn1.LogException(e);
					iStatusCode = (int)ServerResponseStatus.RES_ERROR_SERVEREXCEPTION;
				}
				finally
				{
					// Closed once here for every path that got past the tree load.
					conn1.CloseConn();
				}
			}
			return iStatusCode;
		}

		/// <summary>
		/// Creates the repository delta for use by the folder export client to update a partial repository with the correct item txids.
		/// </summary>
		/// <param name="nRepID">The repository id</param>
		/// <param name="nBaseTxID">Should ALWAYS be TX_HEAD</param>
		/// <param name="nTargetTxID">The revision the user wants out of the folder export</param>
		/// <param name="rd">The repository delta XML object to use for updating the client repository.</param>
		/// <returns>A status code</returns>
		public static int GetFolderExportRepositoryDelta
			( string strSessionID,
			int nRepID, 
			long nBaseTxID, 
			long nTargetTxID, 
			out VaultRepositoryDelta rd)
		{
			rd = null;
			int iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					// Logs the repository and both revisions at detail level before the delta is
					// built.
					conn1.LogMessage(VaultLogEntryType.VLET_LOG_DETAIL, "VaultAdminServiceAPI::GetFolderExportRepositoryDelta() RepID:" + nRepID.ToString() + " Base:" + nBaseTxID.ToString() + " Target:" + nTargetTxID.ToString() + "  Calling VaultSqlSCC.GetRepositoryTreeDelta().");
					iStatusCode = VaultSqlSCC.GetFolderExportRepositoryDelta(conn1, strSessionID, nRepID, nBaseTxID, nTargetTxID, out rd);
					if(rd != null)
					{
						// The delta is stamped with the requested base and target revisions after
						// it is built, so the caller sees exactly the revisions it asked for.
						rd.BaseRevision = nBaseTxID;
						rd.TargetRevision = nTargetTxID;
					}
				}
				catch(Exception e)
				{
					// Any exception is logged and returned as RES_ERROR_SERVEREXCEPTION instead of
					// being thrown.
					conn1.LogException(e);
					iStatusCode = (int)ServerResponseStatus.RES_ERROR_SERVEREXCEPTION;
				}
				finally
				{
					conn1.CloseConn();
				}
			}
			return iStatusCode;
		}

		/// <summary>
		/// Retrieves the promotions of a label for use by the folder export client.
		/// </summary>
		/// <param name="nRepID">The repository id</param>
		/// <param name="nLabelID">The label id to search for promotions against.</param>
		/// <param name="alPromotions">The label promotion array list to use for updating the client repository label ids.</param>
		/// <returns>A status code</returns>
		public static int GetLabelPromotions
			( int nRepID, 
			long nLabelID, 
			out ArrayList alPromotions)
		{
			alPromotions = null;
			int iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					// Logs the request, then fills alPromotions from
					// VaultSqlSCC.GetLabelPromotions; failures are logged and become
					// RES_ERROR_SERVEREXCEPTION.
					conn1.LogMessage(VaultLogEntryType.VLET_LOG_DETAIL, "VaultAdminServiceAPI::GetLabelPromotions() RepID:" + nRepID.ToString() + " LabelID:" + nLabelID.ToString() + "  Calling VaultSqlSCC.GetLabelPromotions().");
					iStatusCode = VaultSqlSCC.GetLabelPromotions(conn1, nRepID, nLabelID, out alPromotions);

				}
				catch(Exception e)
				{
					conn1.LogException(e);
					iStatusCode = (int)ServerResponseStatus.RES_ERROR_SERVEREXCEPTION;
				}
				finally
				{
					conn1.CloseConn();
				}
			}
			return iStatusCode;
		}
		/// <summary>
		/// Creates a repository delta and sets up the appropriate update Objects and NameValueCollections 
		/// for performing a tx change export on a non root folder.
		/// </summary>
		/// <param name="nUserID">the user that is doing the update</param>
		/// <param name="nRepID">the repository the update is happening in</param>
		/// <param name="nTxID">the tx we are updating to</param>
		/// <param name="arFolderObjIDs">array of the folders to update</param>
		/// <param name="arTxInfo">the updateobject</param>
		/// <param name="arBranchObjIDsTxIDs">the namevaluecoll.</param>
		public static int GetInfoForIndirectFoldersExport
			(int nUserID, 
			int nRepID, 
			long nTxID, 
			long [] arFolderObjIDs, 
			out VaultFolderExportTxInfo [] arTxInfo,
			out string [][] arBranchObjIDsTxIDs)
		{
			// With a null or empty arFolderObjIDs nothing is queried, and RES_SUCCESS returns with
			// an empty arTxInfo and a null arBranchObjIDsTxIDs.
			arTxInfo = new VaultFolderExportTxInfo[0];
			arBranchObjIDsTxIDs = null;
			int iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{ 
					if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS && arFolderObjIDs != null && arFolderObjIDs.Length > 0)
					{
						// Time to build the sql xml string for the xml query
						StringBuilder sbXmlString = new StringBuilder();
						// Builds the same XML object-ID request as GetInfoForFolderExport, one
						// fragment per folder ID.
						sbXmlString.Append(VaultServiceAPISystem.GetResourceString("SqlXmlOpenRoot"));
						string tmpFormatString = VaultServiceAPISystem.GetResourceString("SqlXmlGetFSObjectTXIDs");
						foreach(long objID in arFolderObjIDs)
						{
							sbXmlString.AppendFormat(tmpFormatString,objID);
						}
						sbXmlString.Append(VaultServiceAPISystem.GetResourceString("SqlXmlCloseRoot"));
						{VaultFolderExportTxInfos txs = null;
							VaultNameValueCollection nvc = null;
							// Sent to VaultSqlSCC.GetIndirectFoldersTxIDs for transaction nTxID;
							// on success the results are converted the same way as in
							// GetInfoForFolderExport.
							iStatusCode = VaultSqlSCC.GetIndirectFoldersTxIDs(
								conn1,
								nRepID,
								nTxID,
								sbXmlString.ToString(), 
								out txs,
								out nvc);
							if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
							{
								// Convert the array found to an array
								arTxInfo = (VaultLib.VaultFolderExportTxInfo[])((ArrayList)txs).ToArray(typeof(VaultFolderExportTxInfo));
								arBranchObjIDsTxIDs = nvc.GetNameValuesArray();
							}}
					}
				}
				catch(VaultDbException vde)
				{
					iStatusCode = vde.StatusCode;
				}
				catch(Exception e)
				{
					conn1.LogException(e);
					iStatusCode = (int)ServerResponseStatus.RES_ERROR_SERVEREXCEPTION;
				}
				finally
				{
					conn1.CloseConn();
				}
			}
			return iStatusCode;
		}
		#endregion
		#region Folder Export Services
		public static int GetParentPathsFromFolderEntries(int nRepID,long nObjID,long nObjVerID,long nTxID,out VaultFolderDelta[] vfDeltas)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;

			vfDeltas = null;

			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					// Logs the request, then fills vfDeltas; the empty catch swallows any
					// exception without changing the status.
					conn1.LogMessage(VaultLogEntryType.VLET_LOG_DETAIL, "VaultServiceAPI::GetParentPathsFromFolderEntries() RepID:" + nRepID.ToString() + " ObjVerID:" + nObjVerID.ToString() + " TxID:" + nTxID.ToString());
					iStatusCode = VaultSqlSCC.GetParentPathsFromFolderEntries(conn1,nRepID,nObjID,nObjVerID,nTxID,out vfDeltas);

				}
				catch {}
				finally
				{
					conn1.CloseConn();
				}
			}
			else
			{
				// A connection failure is thrown rather than returned.
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		#endregion

		#region Mantis Hooks

		public static int GetGroupsWithAssignmentsForProject(int nProjectID, out VaultGroupSummary[] groups)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					// Project counterpart of GetGroupsWithAssignmentsForRep.
					iStatusCode = VaultAdminSQL.GetGroupsWithAssignmentsForProject(conn1, nProjectID, out groups);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		public static int AddIntegration(int nTypeID, int nRepID, string strConnectString, bool bActive, bool bReadOnly, out int nIntegID)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					// nIntegID is assigned by the SQL layer; a VaultDbException closes the
					// connection and propagates.
					iStatusCode = VaultAdminSQL.AddIntegration(conn1, nTypeID, nRepID, strConnectString, bActive, bReadOnly, out nIntegID);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		public static int EditIntegration(int nIntegID, string strConnectString, bool bActive, bool bReadOnly, out bool bSuccess)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					// bSuccess comes from the SQL layer alongside the status code.
					iStatusCode = VaultAdminSQL.EditIntegration(conn1, nIntegID, strConnectString, bActive, bReadOnly, out bSuccess);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		public static int DeleteIntegration(int nIntegID, out bool bSuccess)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					// bSuccess comes from the SQL layer alongside the status code, as in
					// EditIntegration.
					iStatusCode = VaultAdminSQL.DeleteIntegration(conn1, nIntegID, out bSuccess);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		public static int ListUserPermissions(int nUID, UserPermissions permissions)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try 
				{
					// Fills the permissions object passed in for user nUID.
					iStatusCode = VaultAdminSQL.ListUserPermissions(conn1, nUID, permissions);
				}
				catch(VaultDbException ve)
				{
					conn1.CloseConn();
					throw ve;
				}
				conn1.CloseConn();
			}
			else
			{
				throw new VaultDbException(iStatusCode);
			}
			return iStatusCode;
		}

		public static string SendTestEmail(VaultServerEmailOptions vaultServerEmailOptions, string to)
		{
			// Wraps the single recipient in an array for Emailer.TestEmail and returns its string
			// result unchanged; no database connection is used.
			return Emailer.TestEmail(vaultServerEmailOptions, new string[] {to});
		}
		#endregion

		#region IDX_DB Methods
		public static int GetRepositoryIndexInfo(int nRepID, out RepositoryIndexInfo rii)
		{
			// Starts at RES_ERROR_DBCONNFAILED, and the connection comes from the IDX_DB_TYPE
			// database rather than the main one.
			int iStatusCode = (int)ServerResponseStatus.RES_ERROR_DBCONNFAILED;
			rii = null;
			VaultSqlConn conn1 = null;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(VaultServiceAPISystem.VaultServiceDBConnectType.IDX_DB_TYPE, out conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					iStatusCode = VaultAdminSQL.GetRepositoryIndexInfo(conn1, nRepID, out rii);
				} 
				catch(Exception e)
				{
					// A failure is logged with the repository ID and not rethrown, so the status
					// keeps the connection's success value and rii may stay null.
					SimpleLogger.Log.WriteLine(null, string.Format("Failed to retrieve Repository Index Settings for repository {0}.", nRepID), e);
				}
				finally
				{
					if(conn1 != null)
					{
						conn1.CloseConn();
					}
				}
			}
			return iStatusCode;
		}
		public static int ListRepositoryIndexInfoByStatus
			( VaultRepositoryInfoCache vriCache, 
			RepositoryIndexInfo.RepositoryIndexStatus[] arStatus, 
			out Dictionary<int, RepositoryIndexInfo> hashIndexInfo)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_ERROR_DBCONNFAILED;
			hashIndexInfo = null;
			// A null status list is invalid input; an empty list leaves the filter string empty.
			if(arStatus == null)
			{
				return (int)ServerResponseStatus.RES_ERROR_INPUTDATAVALIDATIONFAILED;
			}
			string sRepIDsInStatus = string.Empty;
			bool bAllStates = false;
			// The statuses become a comma list of their integer values: two statuses with values 2
			// and 5 give "2,5," and the trailing comma is trimmed to "2,5".
			if(arStatus.Length > 0)
			{
				StringBuilder sb = new StringBuilder();
				foreach(RepositoryIndexInfo.RepositoryIndexStatus ris in arStatus)
				{
					sb.AppendFormat("{0},", (int)ris);

					// Null stands for every state, so meeting it sets bAllStates, stops the loop
					// and leaves the filter string empty.
					if(ris == RepositoryIndexInfo.RepositoryIndexStatus.Null)
					{
						bAllStates = true;
						break;
					}
				}
				if(!bAllStates)
				{
					// Drops the trailing comma; the loop has appended at least one entry whenever
					// this line runs.
					sRepIDsInStatus = sb.ToString(0, sb.Length-1);
				}

			}

			VaultSqlConn conn1 = null;
			// Reads from the index database.
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(VaultServiceAPISystem.VaultServiceDBConnectType.IDX_DB_TYPE, out conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					iStatusCode = VaultAdminSQL.ListRepositoryIndexInfoByStatus(conn1, sRepIDsInStatus, out hashIndexInfo);
					// The connection is closed as soon as the query returns and set to null so the
					// finally block does not close it again; the rest works only on the cache.
					conn1.CloseConn();
					conn1 = null;
					// Names are filled in only when the query succeeded and the cache, its hash
					// and the result all exist.
					if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS && vriCache != null && vriCache.Hash != null && hashIndexInfo != null)
					{
						if(!bAllStates)
						{
							// Filtered mode: each returned entry gets its repository name from the
							// cache when the cache knows its ID, and other entries are left as
							// returned.
							foreach(KeyValuePair<int, RepositoryIndexInfo> kvp in hashIndexInfo)
							{
								if(vriCache.Hash.ContainsKey(kvp.Key))
								{
									kvp.Value.Repository = vriCache.Info(kvp.Key).RepName;
								}
							}
						}
						else
						{
							// All-states mode: the allowed set holds every requested status, Null
							// included, and the cache drives the loop so every cached repository
							// is represented.
							Dictionary<RepositoryIndexInfo.RepositoryIndexStatus, bool> hashRepIDsAllowed = new Dictionary<RepositoryIndexInfo.RepositoryIndexStatus, bool>(Math.Max(arStatus.Length, 1));
							// let's add the allowed states
							foreach(RepositoryIndexInfo.RepositoryIndexStatus ris in arStatus)
							{
								hashRepIDsAllowed.Add(ris, true);
							}
							
							// for backwards compatibility, we won't make people check an admin option, so the default case (or Null case) 
							// is to retrieve
							foreach(DictionaryEntry de in vriCache.Hash)
							{
								VaultRepositoryInfo vri = (VaultRepositoryInfo)de.Value;
								// A repository with an index row keeps it only if its status is in
								// the allowed set, and then gets its name; otherwise the row is
								// removed.
								if(hashIndexInfo.ContainsKey(vri.RepID))
								{
									// ensure this repid is allowed
									if(!hashRepIDsAllowed.ContainsKey(hashIndexInfo[vri.RepID].IndexStatus))
									{
										hashIndexInfo.Remove(vri.RepID);
									}
									else
									{
										hashIndexInfo[vri.RepID].Repository = vri.RepName;
									}
								}
								else
								{
									// create it
									RepositoryIndexInfo rii = new RepositoryIndexInfo();
									// A repository with no index row gets a new entry with status
									// Null: a cache of repositories 1, 2 and 3 with rows only for
									// 1 and 3 adds a Null entry for 2.
									rii.RepID = vri.RepID;
									rii.Repository = vri.RepName;
									rii.IndexStatus = RepositoryIndexInfo.RepositoryIndexStatus.Null;
									hashIndexInfo.Add(vri.RepID, rii);
								}
							}
						}
					}
				}
				catch(Exception e)
				{
					// Any failure is logged and swallowed, leaving the status from the query.
					SimpleLogger.Log.WriteLine(null, "Failed to retrieve Repository Index Settings.", e);
				}
				finally
				{
					if(conn1 != null)
					{
						conn1.CloseConn();
					}
				}
			}
			// The caller always receives a dictionary, empty when nothing was read.
			if(hashIndexInfo == null)
			{
				hashIndexInfo = new Dictionary<int, RepositoryIndexInfo>();
			}
			return iStatusCode;
		}
		#endregion

		#region vMon System level plugin management
		public static int ListSystemPlugins(out List<VaultPluginDatabaseInfo> listPlugins)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			// listPlugins is null unless the SQL call assigns it; exceptions are swallowed by the
			// empty catch and the status keeps its last value.
			listPlugins = null;
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					iStatusCode = VaultAdminSQL.ListSystemPlugins(conn1, out listPlugins);
				}
				catch (Exception)
				{
					// multiple returns - decided to just let it go through.
				}
				finally 
				{
					conn1.CloseConn();
				}
			}
			return iStatusCode;
		}

		public static int RemoveSystemPlugin(VaultPluginDatabaseInfo.DatabaseOrigins dbo, byte[] bufURLHash, string strName)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					// The plugin is identified by its origin, URL hash and name.
					iStatusCode = VaultAdminSQL.RemoveSystemPlugin(conn1, dbo, bufURLHash, strName);
				}
				catch (Exception)
				{
					// multiple returns - decided to just let it go through.
				}
				finally 
				{
					conn1.CloseConn();
				}
			}
			return iStatusCode;
		}

		public static int AddSystemPlugin(VaultPluginDatabaseInfo.DatabaseOrigins dbo, string strPluginServerCallbackURL, string strName, ulong nPluginEventMask, bool bActive)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					// The insert runs in a transaction that is committed on success and rolled
					// back on an error status; failing to start one returns
					// RES_ERROR_DBTRANSACTIONFAILED.
					bool bTransactionBegun = conn1.BeginTransaction();
					if(bTransactionBegun)
					{
						iStatusCode = VaultAdminSQL.AddSystemPlugin(conn1, dbo, strPluginServerCallbackURL, strName, nPluginEventMask, bActive);
						if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
						{
							conn1.CommitTransaction();
						}
						else
						{
							conn1.RollbackTransaction();
						}
					}
					else
					{
						iStatusCode = (int)ServerResponseStatus.RES_ERROR_DBTRANSACTIONFAILED;
					}
				}
				catch (Exception)
				{
					// multiple returns - decided to just let it go through.
				}
				finally 
				{
					conn1.CloseConn();
				}
			}
			return iStatusCode;
		}
		public static int AddSystemPlugin(VaultPluginDatabaseInfo.DatabaseOrigins dbo, string strPluginServerCallbackURL, string strName, ulong [] arPluginEvents, bool bActive)
		{
			// Folds the event list into one bit mask, ORing in only events no greater than
			// VT_EVENT_TYPE_END, so events 1 and 4 give mask 5 and any larger value is left out.
			ulong nPluginEventMask = 0;
			foreach(ulong nEvent in arPluginEvents)
			{
				// don't compare extended
				if(nEvent <= (ulong)VaultTriggerEventType.VT_EVENT_TYPE_END)
				{
					nPluginEventMask |= nEvent;
				}
			}
			
			return AddSystemPlugin(dbo, strPluginServerCallbackURL, strName, nPluginEventMask, bActive);
		}

		public static int GetSystemPluginByNameAndHash(VaultPluginDatabaseInfo.DatabaseOrigins dbo, string strName, byte[] bufURLHash, out VaultPluginDatabaseInfo vpdi)
		{
			// vpdi stays null unless a matching plugin is read.
			vpdi = null;
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					iStatusCode = VaultAdminSQL.GetPluginInfoByNameAndHash(conn1, dbo, strName, bufURLHash, out vpdi);
				}
				catch (Exception)
				{
					// multiple returns - decided to just let it go through.
				}
				finally 
				{
					conn1.CloseConn();
				}
			}
			return iStatusCode;
		}
		public static int EditSystemPlugin(byte[] bufOldUrlHash, string strOldName, VaultPluginDatabaseInfo vpdi)
		{
			int iStatusCode = (int)ServerResponseStatus.RES_SUCCESS;
			iStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out VaultSqlConn conn1);
			if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
			{
				try
				{
					bool bTransactionBegun = conn1.BeginTransaction();
					if(bTransactionBegun)
					{
						// The old hash and name go with the new details; the edit commits on
						// success and rolls back on an error status.
						iStatusCode = VaultAdminSQL.EditSystemPlugin(conn1, bufOldUrlHash, strOldName, vpdi);
						if(iStatusCode == (int)ServerResponseStatus.RES_SUCCESS)
						{
							conn1.CommitTransaction();
						}
						else
						{
							conn1.RollbackTransaction();
						}
					}
					else
					{
						iStatusCode = (int)ServerResponseStatus.RES_ERROR_DBTRANSACTIONFAILED;
					}
				}
				catch (Exception)
				{
					// multiple returns - decided to just let it go through.
				}
				finally 
				{
					conn1.CloseConn();
				}
			}
			return iStatusCode;
		}
		public static int EditSystemPlugin(VaultPluginDatabaseInfo vpdi)
		{
			// Passes null for the old hash and name.
			return EditSystemPlugin(null, null, vpdi);
		}
		#endregion
	}
}
