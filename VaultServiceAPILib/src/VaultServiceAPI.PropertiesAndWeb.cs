/*
 * Most methods here follow one pattern: open a SQL connection through VaultServiceAPISystem, check
 * the user's repository access, often load the current repository tree and the user's permission
 * rights, call into VaultSqlSCC, and close the connection before returning an integer status,
 * where 0 means success. In these methods, tree-build and database exceptions are caught and
 * turned into their status codes; ChangePassword instead throws when no connection opens and lets
 * database exceptions propagate. The web helpers at the end download file versions as deltas
 * through PrepareGetFiles and GetVaultFile, rebuild the full contents with VCDiff into temporary
 * files, and then either return a file path or build a DiffList from two rebuilt files.
 */
using System;
using System.Collections;
using System.IO;
using System.Management;
using System.Net.Sockets;
using System.Reflection;
using System.Xml.Serialization;
using System.Xml.Xsl;
using System.Web.Security;
using System.Diagnostics;
using System.Collections.Specialized;

using VaultLib;
using VaultServiceBase;
using VaultPluginLib;
using VaultServiceSQL;
using VCDiff;

namespace VaultServiceAPILib
{
	public partial class VaultServiceAPI
	{
		/// <summary>
		/// Returns the header and item list of one transaction, filtered to the items the caller
		/// may read unless bFromAdmin is set. The out values are preset, so a call that fails early
		/// leaves -1, the empty date and nulls.
		/// </summary>
		public static int GetTxItemDetail(bool bFromAdmin, int nRepID, int nLoggedInUserID, long nTxID, out VaultDateTime dtTxBegin, out VaultDateTime dtTxEnd, out int nTxUserID, out string strTxLogin, out string strChangeSetComment, out VaultTxDetailHistoryItemColl vtdhiItems)
		{
			VaultSqlConn cnVault = null;
			VaultLib.VaultTxDetailHistoryItem item = null;

			nTxUserID = -1;
			dtTxBegin = dtTxEnd = VaultLib.VaultDate.EmptyDate();
			strTxLogin = strChangeSetComment = null;
			vtdhiItems = null;

			int nStatus = VaultServiceAPISystem.GetOpenSqlConn(out cnVault);

			if (nStatus == 0)
			{
				nStatus = CheckUserRepositoryAccess(cnVault, nRepID, nLoggedInUserID, false);
				if (nStatus == 0)
				{
					VaultRepository rep = null;
					try
					{
						// The tree is needed for its SecurityEnabled flag and for LoadPermissions
						// below; if it cannot be built, its status stops the detail query.
						VaultServiceAPISystem.GetCurrentTree(cnVault, nRepID, ref rep);
					}
					catch (VaultBuildTreeException bte)
					{
						nStatus = bte.StatusCode;
					}
					catch (VaultDbException dbe)
					{
						nStatus = dbe.StatusCode;
					}

					if (nStatus == 0)
					{
						try
						{
							nStatus = VaultSqlSCC.GetTxItemDetail(cnVault, nRepID, nTxID, out nTxUserID, out strTxLogin, out dtTxBegin, out dtTxEnd, out strChangeSetComment, out vtdhiItems);
						}
						catch (VaultDbException vtdbe)
						{
							nStatus = vtdbe.StatusCode;
						}
					}


					// Admin callers skip filtering and see every item. Filtering also happens only
					// when security is enabled on the repository.
					if (nStatus == 0 && !bFromAdmin)
					{
						if (rep.SecurityEnabled)
						{
							VaultServiceSQL.VaultUserSecurityRights vr = new VaultServiceSQL.VaultUserSecurityRights(nLoggedInUserID, false);

							// This LoadPermissions overload is given the transaction ID, unlike
							// the tree-only calls in the property methods below.
							nStatus = vr.LoadPermissions(cnVault, rep, nTxID);

							if (nStatus == 0)
							{
								item = null;
								// RemoveAt(i--) steps the index back so that the item sliding into
								// slot i is checked next; for example, removing index 2 of 5
								// leaves i at 2 after the loop increment. Items whose ItemPath1 is
								// null or empty are kept without a check.
								for (int i = 0; i < vtdhiItems.Count; i++)
								{
									item = vtdhiItems[i];

									if ((item.ItemPath1 != null && item.ItemPath1.Length > 0) && (!CheckPermissions(rep, item.ItemPath1, 1u, vr)))
									{
										vtdhiItems.RemoveAt(i--);
									}
								}

								// If every item was filtered away, the call fails with 1009
								// instead of returning an empty list; the header out values still
								// hold what the query returned.
								if (vtdhiItems.Count == 0)
								{
									nStatus = 1009; //user doesn't have access
								}
							}
						}
					}
				}
				// The connection is closed here, whatever status the checks above produced.
				cnVault.CloseConn();
			}
			return nStatus;
		}

		//this API is public version of GetTxItemDetail
		public static int GetTxItemDetail(int nRepID, int nLoggedInUserID, long nTxID, out VaultDateTime dtTxBegin, out VaultDateTime dtTxEnd, out int nTxUserID, out string strTxLogin, out string strChangeSetComment, out VaultTxDetailHistoryItemColl vtdhiItems)
		{
			// Forwards with bFromAdmin false, so public callers get permission filtering whenever
			// repository security is enabled.
			return GetTxItemDetail(false, nRepID, nLoggedInUserID, nTxID, out dtTxBegin, out dtTxEnd, out nTxUserID, out strTxLogin, out strChangeSetComment, out vtdhiItems);
		}

		/// <summary>
		/// Unlike the other methods here, a failed connection is thrown as a VaultDbException
		/// carrying the status, and database exceptions reach the caller; the finally block still
		/// closes the connection.
		/// </summary>
		public static int ChangePassword(int nUserID, string strLogin, string strOldPass, string strNewPass)
		{
			VaultSqlConn cnVault = null;

			int nStatus = VaultServiceAPISystem.GetOpenSqlConn(out cnVault);
			if (nStatus == 0)
			{
				try
				{
					nStatus = VaultSqlSCC.ChangePassword(cnVault, nUserID, strLogin, strOldPass, strNewPass, false);
				}
				catch 
				{
					throw;
				}
				finally
				{
					cnVault.CloseConn();
				}
			}
			else
			{
				throw new VaultDbException(nStatus);
			}

			return nStatus;
		}

		/// <summary>
		/// Reads the user's cloaked objects for the repository into the caller's collection; no
		/// repository access check and no tree load happen here.
		/// </summary>
		public static int ListCloakedObjects(int nRepID, int nUserID, ref VaultNameValueCollection vnvcCloakedObjects)
		{
			VaultSqlConn cnVault = null;
			int nStatus = VaultServiceAPISystem.GetOpenSqlConn(out cnVault);
			if (nStatus == 0)
			{
				try
				{
					nStatus = VaultSqlSCC.ListCloakedObjects(cnVault, nUserID, nRepID, ref vnvcCloakedObjects);
				}
				catch (VaultDbException vlte)
				{
					nStatus = vlte.StatusCode;
				}
				cnVault.CloseConn();
			}

			return nStatus;
		}

		/// <summary>
		/// Resolves the path in the current tree to an object ID and cloaks that object for this
		/// user. Only objects with FSObject.Type 1 can be cloaked; other types return 1205, and
		/// unknown paths return 1206.
		/// </summary>
		public static int CloakObject(int nRepID, int nUserID, string strFullPath)
		{
			int nStatus = 0;
			VaultSqlConn cnVault = null;
			nStatus = VaultServiceAPISystem.GetOpenSqlConn(out cnVault);

			if (nStatus == 0)
			{
				VaultRepository rt = null;
				nStatus = CheckUserRepositoryAccess(cnVault, nRepID, nUserID, false);
				if (nStatus == 0)
				{
					try
					{
						VaultServiceAPISystem.GetCurrentTree(cnVault, nRepID, ref rt);
					}
					catch (VaultBuildTreeException vlbte)
					{
						nStatus = vlbte.StatusCode;
					}
					catch (VaultDbException vlte)
					{
						nStatus = vlte.StatusCode;
					}
				}

				// rt is loaded only when the access check passed, so this status test also keeps
				// rt from being used while it is null.
				if (nStatus == 0)
				{
					VaultFindFolderEntry ffe = rt.GetFFEObjectByPath(strFullPath);

					if (ffe == null)
					{
						nStatus = 1206; //INFO: object not found
					}
					else if (ffe.FSObject.Type == 1)
					{
						try
						{
							// Both the ID and the path are stored; UnCloakObject later removes a
							// cloak by path alone.
							VaultSqlSCC.CloakObject(cnVault, nUserID, nRepID, ffe.FSObject.ID, strFullPath);
						}
						catch (VaultDbException vtse)
						{
							nStatus = vtse.StatusCode;
						}
					}
					else
					{
						nStatus = 1205; //INFO: Cloaking is only supported for files now
					}
				}
				cnVault.CloseConn();
			}
			return nStatus;
		}

		/// <summary>
		/// Removes a cloak by full path after the access check. Unlike CloakObject, it loads no
		/// tree and does not look the path up.
		/// </summary>
		public static int UnCloakObject(int nRepID, int nUserID, string fullpath)
		{
			int nStatus = 0;
			VaultSqlConn cnVault = null;
			nStatus = VaultServiceAPISystem.GetOpenSqlConn(out cnVault);

			if (nStatus == 0)
			{
				nStatus = CheckUserRepositoryAccess(cnVault, nRepID, nUserID, false);

				if (nStatus == 0)
				{
					try
					{
						VaultSqlSCC.UnCloakObject(cnVault, nUserID, nRepID, fullpath);
					}
					catch (VaultDbException vlte)
					{
						nStatus = vlte.StatusCode;
					}
				}
				cnVault.CloseConn();
			}
			return nStatus;
		}

		/// <summary>
		/// Fills vProperties for one version of the object at strItemPath and adds the other paths
		/// to the same object that the user may read. The steps run in a fixed order: access check,
		/// tree load, permission load, path lookup, read check, version ownership check, property
		/// query and then shared-path collection. Any nonzero status skips every later step.
		/// </summary>
		public static int GetObjectProperties(int nUserID, int nRepID, string strItemPath, long nObjVerID, ref VaultObjectProperties vProperties)
		{
			VaultSqlConn cnVault = null;
			int lStatus = VaultServiceAPISystem.GetOpenSqlConn(out cnVault);

			if (lStatus == 0)
			{
				VaultRepository rt = null;
				lStatus = CheckUserRepositoryAccess(cnVault, nRepID, nUserID, false);
				if (lStatus == 0)
				{
					try
					{
						VaultServiceAPISystem.GetCurrentTree(cnVault, nRepID, ref rt);
					}
					catch (VaultBuildTreeException vlbte)
					{
						lStatus = vlbte.StatusCode;
					}
					catch (VaultDbException vlte)
					{
						lStatus = vlte.StatusCode;
					}
				}

				if (lStatus == 0)
				{
					// The second constructor argument is true here, while GetExtObjectProperties
					// passes false; both then load permissions against the current tree.
					VaultUserSecurityRights vr = new VaultUserSecurityRights(nUserID, true);
					lStatus = vr.LoadPermissions(cnVault, rt);

					if (lStatus == 0)
					{
						VaultFindFolderEntry ffe = rt.GetFFEObjectByPath(strItemPath);

						if (ffe == null)
						{
							lStatus = 1206; //INFO: object not found
						}
						else if (!CheckPermissions(rt, strItemPath, 1u, vr))
						{
							lStatus = 1009; //user does not have access to internal object data
						}
						else
						{
							try
							{
								bool bOwnsVerID = true;
								// Ties the requested version ID to the object found at this path
								// in the current revision. A version ID that belongs to another
								// object yields 1107 even when the path itself is readable.
								lStatus = VaultSqlSCC.ObjectOwnsObjVerID(cnVault, rt.RepID, rt.RevID, ffe.FSObject.ID, nObjVerID, true, ref bOwnsVerID);

								if (!bOwnsVerID)
									lStatus = 1107; //the id specified is not an object version that can be tracked down to this path
							}
							catch (VaultDbException vlte)
							{
								lStatus = vlte.StatusCode;
							}
						}

						// A zero status here means the ownership branch above ran, so ffe is known
						// to be non-null.
						if (lStatus == 0)
						{
							try
							{
								// The last argument tells the query whether the object has Type 1,
								// the type CloakObject treats as a file.
								lStatus = VaultSqlSCC.GetObjectProperties(cnVault, nRepID, ffe.FSObject.ID, nObjVerID, ref vProperties, (ffe.FSObject.Type == 1));
							}
							catch (VaultDbException vlte)
							{
								lStatus = vlte.StatusCode;
							}

							if (lStatus == 0 && vProperties != null)
							{
								// add the shared paths to the property collection
								StringCollection vSharedPaths = null;
								VaultFolders owners = new VaultFolders();
								// A shared object is looked up in rt.SharedItems by its ID, and
								// both its regular and pinned parent folders become owners. An
								// unshared object contributes only its single OwnerFolder. Either
								// way, the owner list feeds GetPathsToRoot.
								VaultShareFolderEntry ffeShared = (rt.SharedItems != null) ? (VaultShareFolderEntry)rt.SharedItems[ffe.FSObject.ID] : null;
								if (rt.SharedItems == null || ffeShared == null)
								{
									if (ffe.OwnerFolder != null)
										owners.Add(ffe.OwnerFolder);
								}
								else
								{
									if (ffeShared.OwnerFolders != null)
										owners.AddRange(ffeShared.OwnerFolders);
									if (ffeShared.PinnedOwnerFolders != null)
										owners.AddRange(ffeShared.PinnedOwnerFolders);
								}

								vSharedPaths = GetPathsToRoot(rt.RevID, rt, ffe.FSObject, owners);
								if (vSharedPaths.Count > 0)
								{
									// Each candidate path gets its own read check (1u), so the
									// user sees only the share locations they can read.
									// SharedPaths stays unset if no path passes.
									ArrayList vFilteredPaths = new ArrayList();
									foreach (string path in vSharedPaths)
									{
										if (CheckPermissions(rt, path, 1u, vr))
										{
											vFilteredPaths.Add(path);
										}
									}

									if (vFilteredPaths.Count > 0)
									{
										vProperties.SharedPaths = (string[])vFilteredPaths.ToArray(typeof(string));
									}

									vSharedPaths.Clear();
								}
								//End of sharedpath collection loop
							}
						}
					}
				}
				cnVault.CloseConn();
			}
			return lStatus;
		}

		/// <summary>
		/// Runs the same access, permission, lookup and version ownership checks as
		/// GetObjectProperties. It then reads the extended name/value pairs, and it gathers no
		/// shared paths.
		/// </summary>
		public static int GetExtObjectProperties(int nUserID, int nRepID, string strItemPath, long nObjVerID, ref VaultNameValueCollection nvc)
		{
			VaultSqlConn cnVault = null;
			int nStatus = VaultServiceAPISystem.GetOpenSqlConn(out cnVault);

			if (nStatus == 0)
			{
				VaultRepository rt = null;
				nStatus = CheckUserRepositoryAccess(cnVault, nRepID, nUserID, false);
				if (nStatus == 0)
				{
					try
					{
						VaultServiceAPISystem.GetCurrentTree(cnVault, nRepID, ref rt);
					}
					catch (VaultBuildTreeException vlbte)
					{
						nStatus = vlbte.StatusCode;
					}
					catch (VaultDbException vlte)
					{
						nStatus = vlte.StatusCode;
					}
				}

				if (nStatus == 0)
				{
					VaultUserSecurityRights vr = new VaultUserSecurityRights(nUserID, false);
					nStatus = vr.LoadPermissions(cnVault, rt);

					if (nStatus == 0)
					{
						VaultFindFolderEntry ffe = rt.GetFFEObjectByPath(strItemPath);

						if (ffe == null)
						{
							nStatus = 1206; //INFO: object not found
						}
						else if (!CheckPermissions(rt, strItemPath, 1u, vr))
						{
							nStatus = 1009; //user does not have access to external object data
						}
						else
						{
							try
							{
								bool bOwnsVerID = true;
								nStatus = VaultSqlSCC.ObjectOwnsObjVerID(cnVault, rt.RepID, rt.RevID, ffe.FSObject.ID, nObjVerID, true, ref bOwnsVerID);

								if (!bOwnsVerID)
									nStatus = 1107; //the id specified is not an object version that can be tracked down to this path
							}
							catch (VaultDbException vlte)
							{
								nStatus = vlte.StatusCode;
							}
						}

						if (nStatus == 0)
						{
							try
							{
								// Only the version ID reaches this query, which is why the
								// ownership check above must pass first.
								nStatus = VaultSqlSCC.GetExtObjectProperties(cnVault, nObjVerID, ref nvc);
							}
							catch (VaultDbException vlte)
							{
								nStatus = vlte.StatusCode;
							}
						}
					}

				}

				cnVault.CloseConn();
			}

			return nStatus;
		}

		/// <summary>
		/// Maps each object version ID to its origin transaction ID after a repository access check
		/// only; no tree is loaded and no per-item permission is checked.
		/// </summary>
		public static int GetObjVerIDTreeRevOrigin(int nRepID, int nUserID, long[] nObjVerIDs, ref long[] nOriginTxIDs)
		{
			int nStatus = 1101;
			VaultSqlConn cnVault = null;
			nStatus = VaultServiceAPISystem.GetOpenSqlConn(out cnVault);

			if (nStatus == 0)
			{
				nStatus = CheckUserRepositoryAccess(cnVault, nRepID, nUserID, false);
				if (nStatus == 0)
				{
					try
					{
						nStatus = VaultSqlSCC.GetOriginTxID(cnVault, nObjVerIDs, ref nOriginTxIDs);
					}
					catch (VaultDbException vtdbe)
					{
						nStatus = vtdbe.StatusCode;
					}
				}

				cnVault.CloseConn();
			}

			return nStatus;
		}

		/// <summary>
		/// Builds the full paths to fso through each owner folder. The object's name is taken from
		/// the owner's entry list, and that name is joined to each path from the owner up to the
		/// root. Returns null when vfOwners is null; otherwise it returns a collection that may be
		/// empty.
		/// </summary>
		public static StringCollection GetPathsToRoot(long nRevID, VaultRepository rep, VaultFSObject fso, VaultFolders vfOwners)
		{
			string strItemName = null;
			string strItemPath = null;

			if ((null == vfOwners))
				return null;

			Hashtable htTotalPaths = new Hashtable();
			StringCollection vSharedPaths = null;
			foreach (VaultFolder vfOwner in vfOwners)
			{
				VaultFSObjects vFolderEntries = vfOwner.GetFolderEntryArray(true);
				// BinarySearch looks for fso in the entry array from GetFolderEntryArray(true). An
				// owner whose search gives a negative position contributes no paths.
				int nPos = VaultFolder.BinarySearch(fso, vFolderEntries);
				if (nPos >= 0)
				{
					strItemName = vFolderEntries[nPos].Name;
					vFolderEntries.Clear();

					// The flags keep the trailing slash and ask for real paths, so CombinePath
					// joins the name straight onto each folder path.
					vSharedPaths = vfOwner.GetPathsToRoot(nRevID, rep.SharedItems, false, true); //don't cut trailing slash, get realpaths
					foreach (string path in vSharedPaths)
					{
						strItemPath = VaultServiceSQL.VaultServiceSQLSystem.CombinePath(path, strItemName);
						// Using the path as the key drops duplicates when several owners produce
						// the same combined path. The returned order follows the hashtable's
						// enumeration, not the owner order.
						htTotalPaths[strItemPath] = strItemPath;
					}
				}
			}

			StringCollection vPaths = new StringCollection();
			if (htTotalPaths.Count > 0)
			{
				foreach (string path in htTotalPaths.Values)
				{
					vPaths.Add(path);
				}
			}
			return vPaths;
		}

		/// <summary>
		/// Always sets the API version. The full server details (build, .NET runtime, DBMS, OS and
		/// time zone) are filled only when nUserID is not -1 and vsv's runtime type is exactly
		/// VaultServiceVersion, because GetType equality rejects subclasses.
		/// </summary>
		public static void GetVersionInfo(int nUserID, VaultServiceVersionBase vsv)
		{
			if (null == vsv)
			{
				return;
			}

			vsv.Version = VaultServiceAPISystem.GetResourceString("APIVersion");
			VaultServiceVersion serverVersion = new VaultServiceVersion();
			if ((nUserID != -1) && (serverVersion.GetType() == vsv.GetType()))
			{
				serverVersion = (VaultServiceVersion)vsv;
				string strAssemblyLoc = Assembly.GetExecutingAssembly().Location;
				serverVersion.BuildVersion = FileVersionInfo.GetVersionInfo(strAssemblyLoc).FileVersion;
				serverVersion.DotNetVersion = System.Environment.Version.ToString();

				//API for DBMS
				VaultSqlConn cnVault = null;
				// The status from opening the connection is ignored; a null connection just leaves
				// DBMSVersion unset.
				VaultServiceAPISystem.GetOpenSqlConn(out cnVault);
				if (null != cnVault)
				{
					serverVersion.DBMSVersion = VaultSqlSystem.GetDBMSVersionInfo(cnVault);
					cnVault.CloseConn();
				}

				//API : get OS info
				try
				{
					UInt16 usServicePackMajor = 0;
					UInt16 usServicePackMinor = 0;

					// The WMI scope, queries and property names all come from resource strings.
					// Any WMI failure, including the scope connect, is swallowed by the empty
					// catch, so the method still returns, with the remaining OS fields left as
					// they were.
					ManagementScope objManagementScope = new ManagementScope(VaultServiceAPISystem.GetResourceString("WMIMgtScopeDefaultRoot"));
					objManagementScope.Connect();

					//:OSVersion
					ObjectQuery objOSQuery = new ObjectQuery(VaultServiceAPISystem.GetResourceString("WMIOSVersionInfo"));
					ManagementObjectSearcher objOSsearcher = new ManagementObjectSearcher(objManagementScope, objOSQuery);
					ManagementObjectCollection osCollection = objOSsearcher.Get();
					// Each returned row overwrites the fields, so the last row wins. The service
					// pack is formatted as major.minor; for example, 3 and 0 give "3.0".
					foreach (ManagementObject os in osCollection)
					{
						serverVersion.OSVersionCaption = (string)os[VaultServiceAPISystem.GetResourceString("WMIOSVersionCaption")];
						serverVersion.OSVersionVersion = (string)os[VaultServiceAPISystem.GetResourceString("WMIOSVersionVersion")];
						usServicePackMajor = (UInt16)os[VaultServiceAPISystem.GetResourceString("WMIOSVersionServicePackMajor")];
						usServicePackMinor = (UInt16)os[VaultServiceAPISystem.GetResourceString("WMIOSVersionServicePackMinor")];
						serverVersion.OSVersionServicePack = string.Format("{0}.{1}", usServicePackMajor, usServicePackMinor);
					}
					objOSsearcher.Dispose();

					//get TimeZone info
					objOSQuery = new ObjectQuery(VaultServiceAPISystem.GetResourceString("WMITimeZoneInfo"));
					objOSsearcher = new ManagementObjectSearcher(objManagementScope, objOSQuery);
					osCollection = objOSsearcher.Get();
					foreach (ManagementObject managementObject in osCollection)
					{
						serverVersion.TimeZone = (string)managementObject[VaultServiceAPISystem.GetResourceString("WMITimeZoneCaption")];
					}
					objOSsearcher.Dispose();
				}
				catch { } //catch exceptions form WMI not initializing
			}
		}

		/// <summary>
		/// Runs a non-recursive history query for the single path in strPath and copies every
		/// retrieved row into vHiItems. Any exception turns into status 1.
		/// </summary>
		public static int GetHistoryForWeb(int nUserID, int nRepID, string strPath, ref VaultHistoryItem[] vHiItems)
		{
			VaultIntHistoryQuery hq;
			int lStatus;
			int nQueryIndex = 0;

			VaultHistoryQueryRequest req = new VaultHistoryQueryRequest();
			req.Recursive = false;
			req.RepID = nRepID;
			req.TopName = strPath;
			req.Sorts = new long[] { 2147418115L };
			req.TopID = 0;
			lStatus = 0;

			try
			{
				hq = new VaultIntHistoryQuery();
				nQueryIndex = 0;

				lStatus = BeginHistoryQuery(nUserID, 0, req, ref nQueryIndex, ref hq);

				if ((0 == lStatus) && (null != hq))
				{
					// The array is sized to RowsRetrieved and filled over the range 0 to
					// RowsRetrieved - 1, so it holds every row the query returned.
					vHiItems = new VaultHistoryItem[hq.RowsRetrieved];
					lStatus = GetHistoryQueryItems(hq, 0, hq.RowsRetrieved - 1, ref vHiItems);
					// The query object is disposed only on this success path.
					if (null != hq)
						hq.Dispose();
				}
			}
			catch
			{
				return 1;
			}

			return lStatus;
		}

		/// <summary>
		/// Rebuilds one version of a file on disk and returns its path, or null on failure. The
		/// version is downloaded as a delta with BaseObjVerID 0 into a temporary delta file, then
		/// VCDiff applies that delta to produce the target file.
		/// </summary>
		public static string GetFileForWeb(int nUserID, int nRepID, string strPath, int nVersion, string diskPathForResultFile)
		{
			string strResult = null;
			int lStatus = 0;
			Stream deltaStream = null;
			Stream targetStream = null;
			VaultIntDnld dld = null;
			VCDiff.VCDiff dif = new VCDiff.VCDiff();
			string strDeltaFilePath = VaultServiceAPISystem.GetTempFileName();
			// When the caller supplies a path, the result is written there; otherwise a temporary
			// file is used. In both cases the returned file belongs to the caller, because only
			// the delta file is deleted here.
			string strTargetFilePath = diskPathForResultFile ?? VaultServiceAPISystem.GetTempFileName();
			VaultRequestGetFile[] vRequests = new VaultRequestGetFile[1];
			vRequests[0] = new VaultRequestGetFile();
			vRequests[0].ItemPath = strPath;
			// -1 asks for the latest version; its actual number is read back from the response
			// further down.
			if (nVersion == -1)
				vRequests[0].TargetObjVerID = -1;
			else
			{
				// an older version is looked up by the object's ID and version
				vRequests[0].Version = nVersion;
				VaultRepository rep;
				VaultFSObjects fsos;
				int nPinCount;
				((VaultTreeManager)ApplicationState.Instance["TreeManager"]).GetCurrentTree(nRepID, out rep);
				if (rep != null && rep.GetObjectsByPath(strPath, out fsos, out nPinCount) == 0 && fsos != null && fsos.Count > 0)
					vRequests[0].ObjID = fsos[fsos.Count - 1].ID;
			}
			VaultIntDnldItem viInfo = new VaultIntDnldItem();

			if (lStatus == 0)
			{
				string strDummy = null;
				dld = null;
				try
				{
					lStatus = PrepareGetFiles(nUserID, nRepID, vRequests, false, false, ref strDummy, ref dld);
					if (lStatus == 0)
					{
						// PrepareGetFiles can return 0 while the single request itself failed, so
						// any response status other than 1590 becomes the result.
						if (((VaultRequestGetFile)vRequests[0]).Response.Status != 1590)
							lStatus = ((VaultRequestGetFile)vRequests[0]).Response.Status;
					}
				}
				catch
				{
					// Any exception while preparing is reported as 1009.
					lStatus = 1009;
				}
			}

			if (lStatus == 0)
			{
				try
				{
					// FileMode.Create truncates an existing file, so a caller-supplied output path
					// is overwritten.
					deltaStream = System.IO.File.Open(strDeltaFilePath, FileMode.Create, FileAccess.ReadWrite);
					targetStream = System.IO.File.Open(strTargetFilePath, FileMode.Create, FileAccess.ReadWrite);
				}
				catch (Exception)
				{
					lStatus = 1502;
				}
			}

			if (lStatus == 0)
			{
				viInfo.ItemPath = ((VaultRequestItem)vRequests[0]).ItemPath;
				viInfo.ObjID = (((VaultResponseGetFile)(vRequests[0].Response)).ID);

				if (nVersion == -1)
					viInfo.Version = (((VaultResponseGetFile)(vRequests[0].Response)).Version);
				else
					viInfo.Version = nVersion;

				viInfo.BaseObjVerID = 0;

				viInfo.TargetObjVerID = (((VaultResponseGetFile)(vRequests[0].Response)).ObjVerID);

				// GetVaultFile writes the downloaded delta into deltaStream, which then becomes
				// VCDiff's delta input.
				lStatus = GetVaultFile(nRepID, ref viInfo, strResult, deltaStream, true);
			}

			if (lStatus == 0)
			{
				dif.SetDelta(deltaStream);
				dif.SetTarget(targetStream);
				dif.WorkingFolderPath = VaultServiceAPISystem.GetWorkingFolder();

				if (!dif.Apply())
					lStatus = 2001;
			}

			if (deltaStream != null)
				deltaStream.Close();

			// The temporary delta file is deleted whatever the status; a failed delete is ignored.
			if (System.IO.File.Exists(strDeltaFilePath))
			{
				try
				{
					System.IO.File.Delete(strDeltaFilePath);
				}
				catch (Exception)
				{

				}
			}

			if (targetStream != null)
				targetStream.Close();

			// Only a zero status hands the path back.
			if (lStatus == 0)
				return strTargetFilePath;

			return null;
		}

		/// <summary>
		/// Rebuilds two versions of one file, the baseline into the target file and the compared
		/// version into the probe file, and builds a DiffList from the pair. All four temporary
		/// files are removed before returning.
		/// </summary>
		public static int GetDiffForWeb(int nUserID, int nRepID, string strPath, long nVersionObjectID, long nBaselineObjectID, long nVersionObjVerID, long nBaselineObjVerid, out DiffList difflist)
		{
			string strResult = null;
			int lStatus = 0;
			Stream debseStream = null;
			Stream debsrcStream = null;
			Stream targetStream = null;
			Stream probeStream = null;
			difflist = null;
			VaultIntDnld dldTarget = null;
			VCDiff.VCDiff dif = new VCDiff.VCDiff();
			string strDeltaFilePathBase = VaultServiceAPISystem.GetTempFileName();
			string strDeltaFilePathSrc = VaultServiceAPISystem.GetTempFileName();
			string strTargetFilePath = VaultServiceAPISystem.GetTempFileName();
			string strProbeFilePath = VaultServiceAPISystem.GetTempFileName();

			// Request 0 is the compared version and request 1 is the baseline. Both use the same
			// path but may carry different object and version IDs.
			VaultRequestGetFile[] vRequests = new VaultRequestGetFile[2];
			vRequests[0] = new VaultRequestGetFile();
			vRequests[0].ItemPath = strPath;
			vRequests[0].TargetObjVerID = nVersionObjVerID;
			if (nVersionObjVerID >= 0)
				vRequests[0].ObjID = nVersionObjectID;

			vRequests[1] = new VaultRequestGetFile();
			vRequests[1].ItemPath = strPath;
			vRequests[1].TargetObjVerID = nBaselineObjVerid;
			if (nBaselineObjectID >= 0)
				vRequests[1].ObjID = nBaselineObjectID;

			VaultIntDnldItem viInfoVersion = new VaultIntDnldItem();

			if (lStatus == 0)
			{
				string strDummy = null;
				dldTarget = null;
				try
				{
					lStatus = PrepareGetFiles(nUserID, nRepID, vRequests, false, false, ref strDummy, ref dldTarget);
					if (lStatus == 0)
					{
						// The request fails when either response does not report 1590, and then
						// the status taken is from the first such request.
						if (((VaultRequestGetFile)vRequests[0]).Response.Status != 1590)
							lStatus = ((VaultRequestGetFile)vRequests[0]).Response.Status;
						else if (((VaultRequestGetFile)vRequests[1]).Response.Status != 1590)
							lStatus = ((VaultRequestGetFile)vRequests[1]).Response.Status;
					}
				}
				catch
				{
					lStatus = 1009;
				}
			}

			if (lStatus == 0)
			{
				try
				{
					debseStream = System.IO.File.Open(strDeltaFilePathBase, FileMode.Create, FileAccess.ReadWrite);
					debsrcStream = System.IO.File.Open(strDeltaFilePathSrc, FileMode.Create, FileAccess.ReadWrite);
					targetStream = System.IO.File.Open(strTargetFilePath, FileMode.Create, FileAccess.ReadWrite);
					probeStream = System.IO.File.Open(strProbeFilePath, FileMode.Create, FileAccess.ReadWrite);
				}
				catch (Exception)
				{
					lStatus = 1502;
				}
			}

			if (lStatus == 0)
			{
				// The baseline is downloaded first into debseStream with the ID from response 1.
				// viInfoVersion is then reused for the compared version, with response 0's ID, and
				// written into debsrcStream.
				viInfoVersion.ItemPath = ((VaultRequestItem)vRequests[0]).ItemPath;
				viInfoVersion.ObjID = (((VaultResponseGetFile)(vRequests[1].Response)).ID);
				viInfoVersion.BaseObjVerID = 0;
				viInfoVersion.TargetObjVerID = nBaselineObjVerid;

				lStatus = GetVaultFile(nRepID, ref viInfoVersion, strResult, debseStream, true);
			}

			if (lStatus == 0)
			{
				viInfoVersion.ObjID = (((VaultResponseGetFile)(vRequests[0].Response)).ID);
				viInfoVersion.BaseObjVerID = 0;
				viInfoVersion.TargetObjVerID = nVersionObjVerID;
				lStatus = GetVaultFile(nRepID, ref viInfoVersion, strResult, debsrcStream, true);
			}

			if (lStatus == 0)
			{
				// The first apply expands the baseline delta into targetStream.
				dif.SetDelta(debseStream);
				dif.SetTarget(targetStream);
				dif.WorkingFolderPath = VaultServiceAPISystem.GetWorkingFolder();

				if (!dif.Apply())
					lStatus = 2001;
			}

			if (lStatus == 0)
			{
				// The second apply expands the compared version's delta into probeStream, and the
				// same VCDiff instance is reused with new streams.
				dif.SetDelta(debsrcStream);
				dif.SetSource();
				dif.SetTarget(probeStream);
				dif.WorkingFolderPath = VaultServiceAPISystem.GetWorkingFolder();

				if (!dif.Apply())
					lStatus = 2001;
			}

			// The delta streams are closed before their files are deleted; the target and probe
			// streams are closed next, so DiffList can open those files by path.
			if (debseStream != null)
				debseStream.Close();

			if (debsrcStream != null)
				debsrcStream.Close();

			if (System.IO.File.Exists(strDeltaFilePathBase))
			{
				try
				{
					System.IO.File.Delete(strDeltaFilePathBase);
				}
				catch (Exception)
				{

				}
			}

			if (System.IO.File.Exists(strDeltaFilePathSrc))
			{
				try
				{
					System.IO.File.Delete(strDeltaFilePathSrc);
				}
				catch (Exception)
				{

				}
			}

			if (targetStream != null)
				targetStream.Close();

			if (probeStream != null)
				probeStream.Close();

			if (lStatus == 0)
			{
				// The two files are deleted right after this constructor returns, so DiffList has
				// to read everything it needs while it is being built.
				difflist = new DiffList(strTargetFilePath, strProbeFilePath);
			}

			if (System.IO.File.Exists(strTargetFilePath))
			{
				try
				{
					System.IO.File.Delete(strTargetFilePath);
				}
				catch (Exception)
				{

				}
			}

			if (System.IO.File.Exists(strProbeFilePath))
			{
				try
				{
					System.IO.File.Delete(strProbeFilePath);
				}
				catch (Exception)
				{

				}
			}

			return lStatus;
		}

		/// <summary>
		/// Compares a shelved item with its repository version. When the item's Type is not 3, the
		/// repository version is rebuilt into the target file; the shelved content is always
		/// rebuilt into the probe file, and a DiffList is made from the pair. For Type 3 no
		/// repository request is made, so the target file stays empty and the diff is taken against
		/// an empty file.
		/// </summary>
		public static int GetShelveDiffForWeb(int nUserID, int nRepID, ShelvesetItem item, out DiffList difflist)
		{
			string strResult = null;
			int lStatus = 0;
			Stream debseStream = null;
			Stream debsrcStream = null;
			Stream targetStream = null;
			Stream probeStream = null;
			difflist = null;
			VaultIntDnld dldTarget = null;
			VaultIntDnld dldShelved = null;
			VCDiff.VCDiff dif = new VCDiff.VCDiff();
			string strDeltaFilePathBase = VaultServiceAPISystem.GetTempFileName();
			string strDeltaFilePathSrc = VaultServiceAPISystem.GetTempFileName();
			string strTargetFilePath = VaultServiceAPISystem.GetTempFileName();
			string strProbeFilePath = VaultServiceAPISystem.GetTempFileName();

			VaultRequestGetFile[] vRequests = new VaultRequestGetFile[1];
			// vRequests[0] stays null for Type 3, so each later use of it is guarded by the same
			// Type check.
			if (item.Type != 3)
			{
				vRequests[0] = new VaultRequestGetFile();
				vRequests[0].ItemPath = item.RepositoryPath;
				vRequests[0].ObjID = item.ObjId;
				vRequests[0].TargetObjVerID = item.ObjVerId;
			}

			VaultIntDnldItem viInfoVersion = new VaultIntDnldItem();

			if (lStatus == 0 && item.Type != 3)
			{
				string strDummy = null;
				dldTarget = null;
				try
				{
					lStatus = PrepareGetFiles(nUserID, nRepID, vRequests, false, false, ref strDummy, ref dldTarget);
					if (lStatus == 0)
					{
						if (((VaultRequestGetFile)vRequests[0]).Response.Status != 1590)
							lStatus = ((VaultRequestGetFile)vRequests[0]).Response.Status;
					}
				}
				catch
				{
					lStatus = 1009;
				}
			}

			if (lStatus == 0)
			{
				VaultRequestGetShelvedFile rgsf = new VaultRequestGetShelvedFile();
				rgsf.Item = item;
				rgsf.SsId = item.SSID;
				rgsf.RepId = nRepID;
				rgsf.ItemPath = item.RepositoryPath;
				string strDummy = null;
				dldTarget = null;
				try
				{
					// The shelved file is prepared in its own call, with the request wrapped in an
					// object array and the shelveset ID and item attached. A response status other
					// than 1590 fails the whole diff.
					lStatus = PrepareGetFiles(nUserID, nRepID, new object[1] { rgsf }, true, false, ref strDummy, ref dldShelved);
					if (lStatus == 0)
					{
						if (rgsf.Response.Status != 1590)
							lStatus = rgsf.Response.Status;
					}
				}
				catch
				{
					lStatus = 1009;
				}
			}

			if (lStatus == 0)
			{
				try
				{
					debseStream = System.IO.File.Open(strDeltaFilePathBase, FileMode.Create, FileAccess.ReadWrite);
					debsrcStream = System.IO.File.Open(strDeltaFilePathSrc, FileMode.Create, FileAccess.ReadWrite);
					targetStream = System.IO.File.Open(strTargetFilePath, FileMode.Create, FileAccess.ReadWrite);
					probeStream = System.IO.File.Open(strProbeFilePath, FileMode.Create, FileAccess.ReadWrite);
				}
				catch (Exception)
				{
					lStatus = 1502;
				}
			}

			if (lStatus == 0 && item.Type != 3)
			{
				viInfoVersion.ItemPath = ((VaultRequestItem)vRequests[0]).ItemPath;
				viInfoVersion.ObjID = item.ObjId;
				viInfoVersion.BaseObjVerID = 0;
				viInfoVersion.TargetObjVerID = item.ObjVerId;

				lStatus = GetVaultFile(nRepID, ref viInfoVersion, strResult, debseStream, true);
			}

			if (lStatus == 0)
			{
				VaultIntDnldShelvedItem vidsiTarget = new VaultIntDnldShelvedItem();
				vidsiTarget.Item = item;
				uint uAttributes = 0;
				// GetShelvedFile writes the shelved delta into debsrcStream; it runs for every
				// Type, including 3.
				lStatus = GetShelvedFile(nRepID, ref vidsiTarget, strResult, debsrcStream, true, out uAttributes);
			}

			if (lStatus == 0 && item.Type != 3)
			{
				dif.SetDelta(debseStream);
				dif.SetTarget(targetStream);
				dif.WorkingFolderPath = VaultServiceAPISystem.GetWorkingFolder();

				if (!dif.Apply())
					lStatus = 2001;
			}

			if (lStatus == 0)
			{
				dif.SetDelta(debsrcStream);
				dif.SetSource();
				dif.SetTarget(probeStream);
				dif.WorkingFolderPath = VaultServiceAPISystem.GetWorkingFolder();

				if (!dif.Apply())
					lStatus = 2001;
			}

			if (debseStream != null)
				debseStream.Close();

			if (debsrcStream != null)
				debsrcStream.Close();

			if (System.IO.File.Exists(strDeltaFilePathBase))
			{
				try
				{
					System.IO.File.Delete(strDeltaFilePathBase);
				}
				catch (Exception)
				{

				}
			}

			if (System.IO.File.Exists(strDeltaFilePathSrc))
			{
				try
				{
					System.IO.File.Delete(strDeltaFilePathSrc);
				}
				catch (Exception)
				{

				}
			}

			if (targetStream != null)
				targetStream.Close();

			if (probeStream != null)
				probeStream.Close();

			if (lStatus == 0)
			{
				// Here too, the DiffList is built before the target and probe files are deleted
				// below.
				difflist = new DiffList(strTargetFilePath, strProbeFilePath);
			}

			if (System.IO.File.Exists(strTargetFilePath))
			{
				try
				{
					System.IO.File.Delete(strTargetFilePath);
				}
				catch (Exception)
				{

				}
			}

			if (System.IO.File.Exists(strProbeFilePath))
			{
				try
				{
					System.IO.File.Delete(strProbeFilePath);
				}
				catch (Exception)
				{

				}
			}

			return lStatus;
		}
	}
}
