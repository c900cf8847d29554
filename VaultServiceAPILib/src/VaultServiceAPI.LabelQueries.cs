/*
 * Label-related service calls for the repository API. The public methods open a SQL connection,
 * then pass an integer status through a chain of `if (nResult == VaultResult.Success)` blocks, so
 * the first failing step's code is the one returned. Most of them also check repository access,
 * load the current tree and check folder rights before calling into VaultSqlSCC. Label queries run
 * in order: BeginLabelQuery, or BeginMergeBranchesHistoryQuery with labels, returns a token;
 * GetLabelQueryItems pages rows for that token; EndLabelQuery releases it. PromoteLabelItems edits
 * an in-memory copy of a label's structure, logs each edit as a delta, and writes the log in one
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlTypes;
using System.Text;
using System.Web;
using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;

namespace VaultServiceAPILib
{
	public partial class VaultServiceAPI
	{
		/// <summary>
		/// Starts a server-side label query for one item and returns its token with the row counts.
		/// Steps run in order: repository access, current tree, folder read right on strItemPath,
		/// item lookup, then the SQL query. Any failure skips the later steps.
		/// </summary>
		public static int BeginLabelQuery(string strSessionID, int nRepID, int nUserID, short nLabelTreeType, string strItemPath, long nObjID, bool bGetRecursive, bool bGetInherited, ushort nObjTypeFlags, long nRowLimit, out long nRowsRetrieved, out long nRowsRetrievedRecursive, out string strQryToken)
		{
			// Outputs are set before any work, so every early failure still returns defined
			// values.
			strQryToken = null;
			nRowsRetrieved = nRowsRetrievedRecursive = 0;

			VaultSqlConn sqlConn = null;
			int nResult = VaultServiceAPISystem.GetOpenSqlConn(out sqlConn);
			if (nResult == VaultResult.Success)
			{
				VaultRepository vrep = null;
				// This folder flag is only a fallback. A successful path lookup below replaces it
				// with the found object's type.
				ushort nItemFlags = VaultItemFlags.ItemFlagFolder; // Default to folder
				// Check user's rights
				nResult = CheckUserRepositoryAccess(sqlConn, nRepID, nUserID, false);

				#region Get the Object
				if (nResult == VaultResult.Success)
				{
					try
					{
						VaultServiceAPISystem.GetCurrentTree(sqlConn, nRepID, ref vrep);
					}
					catch (VaultBuildTreeException) // repository tree failed to build
					{
						// Build and load failures of the tree both come back as NoData, not as the
						// exception's own status code.
						sqlConn.CloseConn();
						nResult = VaultResult.NoData;
					}
					catch (VaultDbException) // repository tree failed to load
					{
						sqlConn.CloseConn();
						nResult = VaultResult.NoData;
					}
				}
				#endregion

				//Item permission checks (required if item path specified)
				if (nResult == VaultResult.Success)
				{
					// Folder's read permissions
					nResult = CheckPermissions(sqlConn, vrep, strItemPath, VaultUserRights.Source_FolderTreeNode_Read_Bit, nUserID);
					if (nResult == VaultResult.Success)
					{
						// The item must exist at strItemPath in the current tree. A missing path
						// returns ItemNotFound.
						VaultFindFolderEntry vfffe = vrep.GetFFEObjectByPath(strItemPath);
						if (vfffe == null)
						{
							nResult = VaultResult.ItemNotFound;
						}
						else if (vfffe.FSObject.ID != nObjID && (nObjID != 0))
						{
							nResult = VaultResult.InvalidItemID;
						}
						else
						{
							nObjID = vfffe.FSObject.ID;
							nItemFlags = vfffe.FSObject.Type;
						}
					}
					else
					{
						// Whatever non-success code CheckPermissions gives is reported to the
						// caller as AccessDenied.
						nResult = VaultResult.AccessDenied;
					}
				}

				if (nResult == VaultResult.Success)
				{
					try
					{
						// The path is passed in lower case. This is the argument position where
						// BeginMergeBranchesHistoryQuery passes the oldest cached changeset's
						// version; here it is -1.
						nResult = VaultServiceSQL.VaultSqlSCC.BeginLabelQuery(sqlConn, strSessionID, nRepID, nUserID, nLabelTreeType,
							strItemPath.ToLower(), nObjID, nItemFlags, bGetRecursive, bGetInherited, nObjTypeFlags, -1, nRowLimit,
							out nRowsRetrieved, out nRowsRetrievedRecursive, out strQryToken);
					}
					catch (VaultDbException ex)
					{
						// A database exception becomes the method's result through its own status
						// code.
						nResult = ex.StatusCode;
					}
				}

				sqlConn.CloseConn();
			}

			return nResult;
		}

		/// <summary>
		/// Returns rows nBegin..nEnd of a result set from a query started by BeginLabelQuery, using
		/// the token it returned.
		/// </summary>
		public static int GetLabelQueryItems(string strSessionID, string strQryToken, int nQueryResultSet, long nBegin, long nEnd, out VaultLabelItemX[] vliItems)
		{
			int nResult = VaultResult.Success;
			vliItems = null;

			// The range is checked before any connection is opened. For example, 0..0 passes,
			// while -1..5 or 5..4 returns ParamRange.
			if (nBegin < 0 || nBegin > nEnd)
			{
				return VaultResult.ParamRange;
			}

			VaultSqlConn sqlConn = null;
			nResult = VaultServiceAPISystem.GetOpenSqlConn(out sqlConn);

			// The branch is gated on the connection object, not on nResult. The status from
			// GetOpenSqlConn is then replaced by the query's own result.
			if (sqlConn != null)
			{
				VaultLabelItemCollX vliCollect = null;
				nResult = VaultServiceSQL.VaultSqlSCC.GetLabelQueryResults(sqlConn, strSessionID, strQryToken, nQueryResultSet, nBegin, nEnd, out vliCollect);
				// When no rows come back, vliItems stays null rather than becoming an empty array,
				// so callers must test for null.
				if ((vliCollect != null) && (vliCollect.Count > 0))
				{
					vliItems = (VaultLabelItemX[])vliCollect.ToArray(typeof(VaultLabelItemX));
				}
			}

			if (sqlConn != null)
			{
				sqlConn.CloseConn();
			}

			return nResult;
		}

		/// <summary>
		/// Releases the server-side query for this token.
		/// </summary>
		public static int EndLabelQuery(string strSessionID, string strQryToken)
		{
			VaultSqlConn sqlConn = null;
			int nResult = VaultServiceAPISystem.GetOpenSqlConn(out sqlConn);
			if (sqlConn != null)
			{
				// Exceptions are logged, not rethrown. After a throw, nResult keeps the value
				// GetOpenSqlConn returned.
				try
				{
					nResult = VaultServiceSQL.VaultSqlSCC.EndLabelQuery(sqlConn, strSessionID, strQryToken);
				}
				catch (Exception ex)
				{
					sqlConn.LogException(ex);
				}
				sqlConn.CloseConn();
			}
			return nResult;
		}

		/// <summary>
		/// Builds the history a merge from OriginItemPath into DestinationItemPath would involve:
		/// version history of the origin folder, merge markers between the two folders and,
		/// optionally, a label query token. Both paths must be existing, readable folders.
		/// </summary>
		public static int BeginMergeBranchesHistoryQuery(string strSessionID, int nUserID, VaultMergeBranchesHistoryQueryRequest mbhqr, long nRowLimit, out long nVersionRowsRetrieved, out VaultIntHistoryQuery vihq, out long nGenesisVersion, out long nLabelsRowsRetrieved, out string strLabelQueryToken, out List<MergeMarker> listMergeMarkers)
		{
			// Defaults hold on every failure path. Note that listMergeMarkers starts as an empty
			// list, not null.
			nVersionRowsRetrieved = nLabelsRowsRetrieved = 0;
			nGenesisVersion = 1;
			vihq = null;
			strLabelQueryToken = String.Empty;
			listMergeMarkers = new List<MergeMarker>();
			VaultSqlConn sqlConn = null;
			int nResult = VaultServiceAPISystem.GetOpenSqlConn(out sqlConn);
			if (nResult == VaultResult.Success)
			{
				VaultRepository vrep = null;
				#region Get the repository tree
				// Check user's rights
				nResult = CheckUserRepositoryAccess(sqlConn, mbhqr.RepID, nUserID, false);
				if (nResult == VaultResult.Success)
				{
					try
					{
						VaultServiceAPISystem.GetCurrentTree(sqlConn, mbhqr.RepID, ref vrep);
					}
					catch (VaultBuildTreeException bte)
					{
						nResult = bte.StatusCode;
					}
					catch (VaultDbException vex)
					{
						nResult = vex.StatusCode;
					}
				}
				#endregion
				#region check security rights here
				if (nResult == VaultResult.Success)
				{
					// One rights object is loaded once and reused for both folder checks below.
					VaultUserSecurityRights userRights = new VaultUserSecurityRights(nUserID, false);
					nResult = userRights.LoadPermissions(sqlConn, vrep);
					if (nResult == VaultResult.Success)
					{
						// Merge initiator folder's read permissions
						VaultFindFolderEntry vfffe = vrep.GetFFEObjectByPath(mbhqr.OriginItemPath);
						// Origin checks run in order: found, not a file, readable. The first
						// failure wins.
						if (vfffe == null)
						{
							nResult = VaultResult.ItemNotFound;
						}
						else if (vfffe.FSObject.IsFile())
						{
							nResult = VaultResult.FolderRequired;
						}
						else if (!CheckPermissions(vrep, mbhqr.OriginItemPath, VaultUserRights.Source_FolderTreeNode_Read_Bit, userRights))
						{
							nResult = VaultResult.AccessDenied;
						}
						// Merge target folder's read permissions
						if (nResult == VaultResult.Success)
						{
							VaultFindFolderEntry vfffe2 = vrep.GetFFEObjectByPath(mbhqr.DestinationItemPath);
							if (vfffe2 == null)
							{
								nResult = VaultResult.ItemNotFound;
							}
							else if (vfffe2.FSObject.IsFile())
							{
								nResult = VaultResult.FolderRequired;
							}
							else if (!CheckPermissions(vrep, mbhqr.DestinationItemPath, VaultUserRights.Source_FolderTreeNode_Read_Bit, userRights))
							{
								nResult = VaultResult.AccessDenied;
							}
							if (nResult == VaultResult.Success)
							{
								// last merged version, default to include all history
								long nLastMergedVersion = 0;
								long nOriginObjID = vfffe.FSObject.ID;
								long nTargetObjID = vfffe2.FSObject.ID;
								VaultHistoryQueryRequest vhqr = new VaultHistoryQueryRequest();
								vhqr.RepID = mbhqr.RepID;
								vhqr.TopID = nOriginObjID;
								vhqr.TopName = vfffe.FSObject.Name;
								vhqr.Recursive = false;

								// Merge-from deltas (changes from merge origin branch to merge target branch)
								if (mbhqr.RetrievalOption == VaultMergeBranchesHistoryQueryRequest.RetrievalOptions.MergeDeltas)
								{
									MergeMarker mergeMark = null;
									// The status of this lookup is overwritten by
									// BeginVersionHistoryQuery below, so a marker lookup failure
									// alone doesn't fail the call.
									nResult = VaultSqlSCC.GetUserLastMergeMarker(sqlConn, mbhqr.RepID, nOriginObjID, nTargetObjID, nUserID, out mergeMark);
									if (mergeMark != null)
									{
										// History starts just after the end of the first range of
										// the user's last merge marker. For example, a range
										// ending at version 120 gives a starting version of 121.
										nLastMergedVersion = mergeMark.MarkerRanges[0][1] + 1;
									}
								}
								// Time-based retrieval
								else if (mbhqr.RetrievalOption == VaultMergeBranchesHistoryQueryRequest.RetrievalOptions.Time)
								{
									vhqr.DateFilterMask = VaultHistoryRequestItem.EndDateMask;
									// The end date becomes today minus IncludePastDays, so 30
									// gives the date 30 days ago. The mask turns that end-date
									// filter on.
									vhqr.EndDate = VaultDateTime.Today.AddDays(-mbhqr.IncludePastDays);
								}

								vihq = new VaultIntHistoryQuery();
								VaultTxHistoryItem oldestCachedChangeset = new VaultTxHistoryItem();
								// vihq is replaced through the out parameter.
								// oldestCachedChangeset is filled by ref and bounds the marker and
								// label lookups below.
								nResult = BeginVersionHistoryQuery(mbhqr.RepID, nUserID, nRowLimit, nLastMergedVersion, vhqr, out nVersionRowsRetrieved, out vihq, ref oldestCachedChangeset);
								// An ID of 0 means no changeset was found, so markers, genesis
								// version and labels are all skipped and keep their defaults.
								if (nResult == VaultResult.Success && oldestCachedChangeset.ID != 0)
								{
									#region The query found changesets - get some additional info
									long nFirstVersion = 0;
									// The status of this call is not kept. nGenesisVersion stays 1
									// unless the lookup fills it.
									VaultSqlSCC.GetFirstVersionInfoByObjID(sqlConn, nOriginObjID, out nGenesisVersion, out nFirstVersion);

									// List any merge markers, allowing history filtering
									nResult = VaultSqlSCC.ListMergeMarkers(sqlConn, mbhqr.RepID, nOriginObjID, nTargetObjID, oldestCachedChangeset.Version, out listMergeMarkers);

									// Get any labels
									if (mbhqr.IncludeLabels == true)
									{
										// Note - VaultLabelQuery code is assuming "Name".ToLower() is used for a top item name; if that changes, so must this code
										long nRowsRetrievedRecursive = 0;
										// The label query is non-recursive and includes inherited
										// labels, bounded by the oldest cached version. Its status
										// isn't merged into nResult, so a label failure leaves the
										// method's result as it was.
										VaultSqlSCC.BeginLabelQuery(sqlConn, strSessionID, mbhqr.RepID, nUserID, 0, mbhqr.OriginItemPath.ToLower(), nOriginObjID, vfffe.FSObject.Type,
											false, true, vfffe.FSObject.Type, oldestCachedChangeset.Version, nRowLimit,
											out nLabelsRowsRetrieved, out nRowsRetrievedRecursive, out strLabelQueryToken);
									}

									#endregion
								}
							}
						}
					}
				}
				#endregion
				sqlConn.CloseConn();
			}

			return nResult;
		}

		/// <summary>
		/// Loads a label's stored structure for an item and returns it as a delta. Folders come
		/// back as vrdLabelDelta, files as vfdFileDelta, along with the label paths and last change
		/// date. The label ID and name are passed by ref and may be updated by the lookup.
		/// </summary>
		public static int GetLabelStructureDelta(int nUserID, int nRepID, string strItemPath, ref long nLabelID, ref string strLabel, string strLabelSubPath,
			out long nRootObjID, out VaultDateTime dtLastChg, out StringCollection scLabelPaths, out StringCollection scObjLabelPaths,
			out VaultRepositoryDelta vrdLabelDelta, out VaultFileDelta vfdFileDelta,
			out VaultIntDnld dlOut)
		{
			nRootObjID = 0;
			dtLastChg = VaultDate.EmptyDate();
			dlOut = null;
			vrdLabelDelta = null;
			scObjLabelPaths = scLabelPaths = null;
			vfdFileDelta = null;

			VaultSqlConn sqlConn = null;
			int nResult = VaultServiceAPISystem.GetOpenSqlConn(out sqlConn);
			if (nResult == VaultResult.Success)
			{
				VaultFolderDelta vrfdCur = null;

				#region Get the label structure
				#region Get the repository tree
				// Check user's rights
				int cnt = 0;
				nResult = CheckUserRepositoryAccess(sqlConn, nRepID, nUserID, false);
				if (nResult == VaultResult.Success)
				{
					VaultRepository vrep = null;
					try
					{
						VaultServiceAPISystem.GetCurrentTree(sqlConn, nRepID, ref vrep);
					}
					catch (VaultBuildTreeException) // repository tree failed to build
					{
						// A tree failure leaves vrep null, which turns into NoData further down.
						vrep = null;
					}
					catch (VaultDbException) // repository tree failed to load
					{
						vrep = null;
					}
					if (vrep != null)
					{

						// The lookup uses the checked form of the path. GetLabelStructure below
						// receives strItemPath as given.
						VaultFindFolderEntry vfff = vrep.GetFFEObjectByPath(VaultServiceSQLSystem.MakeCheckedPath(strItemPath));
						if (vfff != null)
						{
							VaultFolder rootFolder = null;
							VaultFile rootFile = null;
							try
							{
								nResult = VaultServiceSQL.VaultSqlSCC.GetLabelStructure(sqlConn, nUserID, nRepID, ref nLabelID, ref strLabel, strItemPath,
									vfff.FSObject.ID, vfff.FSObject.Type, strLabelSubPath, out nRootObjID, out dtLastChg, out scLabelPaths, out scObjLabelPaths,
									out rootFolder, out rootFile);
							}
							catch (VaultDbException ex)
							{
								nResult = ex.StatusCode;
							}
							catch (VaultDbTreeException ex)
							{
								nResult = ex.StatusCode;
							}
							// a label that is not there comes back as success with no label ID
							if (nResult == VaultResult.Success && nLabelID == 0)
								nResult = VaultService.LabelNotFound;

							// A delta is built only when the label lookup returned a root folder
							// or root file.
							if (nResult == VaultResult.Success && (rootFolder != null || rootFile != null))
							{
								try
								{
									if (vfff.FSObject.IsFolder())
									{
										// No rights object and an empty path prefix are passed, so
										// the whole label folder becomes the delta with no
										// per-user filtering here.
										vrfdCur = VaultRepUtil.DiffSubFolders(null, null, "", null, rootFolder, ref cnt);
									}
									else
									{
										// A file label becomes a single Add delta for the file.
										vfdFileDelta = VaultRepUtil.CreateFileDelta(null, rootFile, VaultCommon.DeltaChangeType_Add);
									}
								}
								catch
								{
									// Any exception while building the delta is reported as
									// NoData.
									nResult = VaultResult.NoData;
								}
							}
						}
						else
						{
							nResult = VaultResult.ItemNotFound;
						}
					}
					else
					{
						nResult = VaultResult.NoData;
					}
				}
				#endregion
				// The connection is closed before the delta is wrapped. The remaining work is in
				// memory only.
				sqlConn.CloseConn();
				#endregion

				// Only the folder case produces vrdLabelDelta. In the file case the result is
				// vfdFileDelta alone.
				if ((vrfdCur != null) && (nResult == VaultResult.Success))
				{
					vrdLabelDelta = new VaultRepositoryDelta();
					vrdLabelDelta.TargetRevision = VaultCommon.Rev_GetLatest;
					vrdLabelDelta.Root = vrfdCur;
				}
			}

			return nResult;
		}

		/// <summary>
		/// Turns file objects found for label-based get requests into per-request responses. Each
		/// file's ItemData is an int pair: [0] indexes into requests, and [1] is passed to the
		/// response constructor. A request whose base ObjVerID is out of date gets ResetFile and a
		/// download item added to dl.
		/// </summary>
		private static void ProcessCheckLabelResults(VaultRequestGetFile[] requests, ref VaultIntDnld dl, VaultFSObjects fsoFiles)
		{
			if (fsoFiles != null)
			{
				int[] index = null;
				VaultResponseGetFile vrg = null;
				int i = 0;

				foreach (VaultFile vf in fsoFiles)
				{
					index = (int[])vf.ItemData;
					i = index[0];
					vrg = new VaultResponseGetFile(index[1]);
					// File details are copied only when the new response starts as Success. Either
					// way, the response is stored on the request.
					if (vrg.Status == VaultResult.Success)
					{
						vrg.ID = vf.ID;
						vrg.Version = vf.Version;
						vrg.ObjVerID = vf.ObjVerID;
						vrg.FileLength = vf.FileLength;
						vrg.FileCRC = vf.FileCRC;
						vrg.ModifiedDate = vf.ModifiedDate;
						vrg.TxDate = vf.TxDate;
						vrg.EOL = vf.EOL;
						vrg.FileDeltaLength = vf.FileDeltaLength;

						// When the stored version differs from the client's base version, the file
						// is queued for download under the response's file token, targeting the
						// stored ObjVerID.
						if (vf.ObjVerID != requests[i].BaseObjVerID)
						{
							vrg.Status = VaultResult.ResetFile;
							VaultIntDnldItem vid = new VaultIntDnldItem(requests[i]);
							vid.ItemPath = requests[i].ItemPath;
							vid.TargetObjVerID = vf.ObjVerID;
							vid.FileDeltaLength = vf.FileDeltaLength;
							dl.Items[vrg.FileToken] = vid;
							dl.FileTokens.Add(vrg.FileToken);
						}
					}
					requests[i].Response = vrg;
				}
			}
		}

		/// <summary>
		/// Applies label promotion items (add, remove, modify) to a label rooted at strItemPath.
		/// Each change is made on the in-memory label structure and logged as delete/add deltas in
		/// an XML string, and the log is written in one transaction. Without import mode, the first
		/// failing item stops the run and its status is returned. With import mode, failures are
		/// recorded in nIdxFailed and the loop continues.
		/// </summary>
		public static int PromoteLabelItems(int nUserID, int nRepID, string strItemPath, bool bTrackChanges, long nLabelID, string strLabelName,
			VaultLabelPromotionItem[] vlpi, VaultDateTime importLabelDate, bool bIsImport, ref VaultDateTime dtLastChange, out int nIdxFailed, out string strRootPathConflict)
		{
			// -1 means no promotion item failed.
			nIdxFailed = -1;
			strRootPathConflict = string.Empty;

			VaultSqlConn sqlConn = null;
			int nResult = VaultServiceAPISystem.GetOpenSqlConn(out sqlConn);

			if (nResult == VaultResult.Success)
			{
				VaultRepository vrep = null;

				// Check user's rights
				nResult = CheckUserRepositoryAccess(sqlConn, nRepID, nUserID, false);

				if (nResult == VaultResult.Success)
				{
					try
					{
						VaultServiceAPISystem.GetCurrentTree(sqlConn, nRepID, ref vrep);

						VaultUserSecurityRights userRights = new VaultUserSecurityRights(nUserID, true);
						nResult = userRights.LoadPermissions(sqlConn, vrep);
						if (nResult == VaultResult.Success)
						{
							// Folder's change permissions
							if (!CheckPermissions(vrep, strItemPath, 7u, userRights))
							{
								nResult = VaultResult.AccessDenied;
							}
						}
					}
					catch (VaultBuildTreeException bte)
					{
						nResult = bte.StatusCode;
					}
					catch (VaultDbException vex)
					{
						nResult = vex.StatusCode;
					}
				}

				// Convert the label's structure (from text) to binary
				if (nResult == VaultResult.Success)
				{
					// Label format conversion runs in its own transaction and is committed before
					// any promotion work. It therefore stays committed even if the promotion later
					// fails.
					if (sqlConn.BeginTransaction() == true)
					{
						nResult = VaultSqlSCC.ConvertLabelFormat(sqlConn, nLabelID);
						if (nResult == VaultResult.Success)
						{
							if (sqlConn.CommitTransaction() == false)
							{
								nResult = VaultResult.UnableCommitTrans;
							}
						}
						else
						{
							sqlConn.RollbackTransaction();
						}
					}
					else
					{
						nResult = VaultResult.UnableBeginTrans;
					}
				}

				if (nResult == VaultResult.Success)
				{
					// vrep is set here, because any tree failure above leaves nResult non-success.
					VaultFindFolderEntry vfff = vrep.GetFFEObjectByPath(VaultServiceSQLSystem.MakeCheckedPath(strItemPath));
					if (vfff != null)
					{
						// Folders are always accepted. A file is accepted only with no promotion
						// items; a file with items returns FolderRequired.
						if (vfff.FSObject.IsFolder() || (vfff.FSObject.IsFile() && (vlpi == null || vlpi.Length == 0)))
						{
							VaultFolder vfLabelDirOut = null;
							VaultFile vfLabelFileOut = null;
							string strLabel = null;
							StringCollection scLabelPaths = null;
							StringCollection scObjLabelPaths = null;
							long nRootObjIDOut = 0;
							// strLabel starts null and is filled by the lookup, then passed on to
							// the final SQL promotion call.
							nResult = VaultServiceSQL.VaultSqlSCC.GetLabelStructure(sqlConn, nUserID, nRepID, ref nLabelID, ref strLabel, strItemPath,
								vfff.FSObject.ID, vfff.FSObject.Type, null, out nRootObjIDOut, out dtLastChange, out scLabelPaths, out scObjLabelPaths,
								out vfLabelDirOut, out vfLabelFileOut);

							if (nResult == VaultResult.Success)
							{
								// The label structure's root must be the very object at
								// strItemPath, checked by ID. Otherwise the result is
								// NotPromotable.
								if (vfff.FSObject.IsFolder() && (vfLabelDirOut.ID == vfff.FSObject.ID) || (vfff.FSObject.IsFile() && vfLabelFileOut.ID == vfff.FSObject.ID))
								{
									// Build the label delta file
									StringBuilder logSB = new StringBuilder();
									// The delta log opens with a root resource string. Each change
									// adds one formatted entry, and the matching closing string is
									// added after the loop.
									logSB.Append(VaultServiceAPISystem.GetResourceString("SqlXmlOpenRoot"));

									// process promotion items if they exist
									if (vlpi != null && vlpi.Length > 0)
									{
										int i = 0;
										int nCnt = 0;
										int nItemResult = 0;
										int j = 0;
										long nBothNameHashLo = 0;
										long nBothNameHashHi = 0;
										long nOldNameHashLo = 0;
										long nOldNameHashHi = 0;
										string sI = null;
										string strDstName = null;
										string strDstNameHash = null;
										string strDstPath = null;
										string strDstPathHash = null;
										VaultLabelPromotionItem vlp = null;
										VaultFolder parentFolder = null;
										VaultFSObject vob = null;
										VaultFSObject vobSrc = null;
										VaultFSObjects fsos = null;
										// Format string for one delta entry. It is used directly
										// by the Modify case and presumably by
										// CreateLabelPromotionDelta, which receives it.
										string strComment = VaultServiceAPISystem.GetResourceString("SqlXmlLabelPromotion");

										for (nCnt = vlpi.Length; i < nCnt; i++)
										{
											// In import mode the item status is reset for each
											// item, so an earlier failure doesn't carry over.
											if (bIsImport == true)
											{
												nItemResult = VaultResult.Success;
											}

											if (fsos != null)
											{
												fsos = null;
											}

											parentFolder = null;
											vob = null;
											vobSrc = null;
											strDstPath = null;
											strDstPathHash = null;
											nBothNameHashHi = nBothNameHashLo = nOldNameHashHi = nOldNameHashLo = 0;

											vlp = vlpi[i];
											vlp.ItemPath = VaultServiceSQLSystem.MakeCheckedPath(vlp.ItemPath);
											// Only paths containing '/' are split into a parent
											// path and a name. Otherwise strDstPath stays null for
											// this item.
											if (vlp.ItemPath.IndexOf('/') != -1)
											{
												try
												{
													VaultServiceAPISystem.ParseAbsoluteName(vlp.ItemPath, out strDstPath, out strDstName);
												}
												catch (VaultParseException vpex)
												{
													// A parse failure stops the loop even in import
													// mode.
													nIdxFailed = i;
													nResult = vpex.StatusCode;
													break;
												}
											}

											// Handle each change type
											switch (vlp.ChangeType)
											{
												case VaultPromoteLabelChangeType.Add:
													// Add: the item's parent path is resolved inside the
													// label folder. fsos is the chain of objects from
													// the label root to that parent, so its last entry
													// is the parent and j its depth.
													nItemResult = VaultFolder.GetObjectsByPath(strDstPath, vfLabelDirOut, out fsos, out j);
													if (nItemResult == VaultResult.Success)
													{
														j = fsos.Count - 1;
														parentFolder = (VaultFolder)fsos[j];
														strDstPathHash = fsos.ObjIDPathStringFromArray(0, fsos.Count);
														try
														{
															// The object is looked up by ObjVerID, except during
															// an import with no ObjVerID. In that case it is
															// looked up by ID as of importLabelDate.
															if (bIsImport == false || vlp.ObjVerID != 0)
															{
																nItemResult = VaultSqlSCC.GetObjectInfo(sqlConn, nRepID, vlp.ObjVerID, out vob);
															}
															else
															{
																nItemResult = VaultSqlSCC.GetObjectInfoByDate(sqlConn, nRepID, vlp.ID, importLabelDate, out vob);
															}
														}
														catch (VaultDbException vdbe)
														{
															nItemResult = vdbe.StatusCode;
														}
													}
													if (nItemResult == VaultResult.Success)
													{
														if (vlp.ItemName != null)
														{
															vob.Name = vlp.ItemName;
														}

														// check for mounted folders too
														if ((parentFolder.GetFolderEntry(vob.Name) == null)
															&& (parentFolder.GetFolderEntry(vob.ID) == null))
														{
															// Ensure the cannonical name isn't longer than MAX_PATH
															if (VaultServiceSQLSystem.CombinePath(strDstPath, vob.Name, false).Length > VaultCommon.MAX_PATH)
															{
																nItemResult = VaultResult.NameTooLong;
															}
														}
														else
														{
															nItemResult = VaultResult.ItemDuplicateName;
														}
													}

													if (nItemResult == VaultResult.Success)
													{
														// get the real object from the cache
														vob = VaultRepUtil.GetObject(vob.ObjVerID, vob.Type, nRepID, VaultCommon.Rev_GetLatest, sqlConn, nUserID, false, null);
														// During an import, an added folder's entries are
														// cleared, so only the folder itself joins the
														// label.
														if (bIsImport == true && vob != null && vob.IsFolder() == true)
														{
															((VaultFolder)vob).FolderEntries.Clear();
														}
														if (vob != null)
														{
															if (vlp.ItemName != null)
															{
																vob.Name = vlp.ItemName;
															}
															parentFolder.AddFolderEntry(null, vob);
															// The parent's ID path and depth j locate the
															// addition in the delta log.
															CreateLabelPromotionDelta(VaultCommon.DeltaChangeType_Add, strDstPathHash, j, vob, strComment, ref logSB);
														}
														else
														{
															nItemResult = VaultResult.CacheAddFailed;
														}
													}
													break;
												case VaultPromoteLabelChangeType.Remove:
													// Remove: fsos runs from the label root to the item
													// itself.
													nItemResult = VaultFolder.GetObjectsByPath(vlp.ItemPath, vfLabelDirOut, out fsos, out j);
													if (nItemResult == VaultResult.Success)
													{
														// A single-object chain means the item is the label
														// root, which can't be removed (LabelRootMod).
														if (fsos.Count > 1)
														{
															j = fsos.Count - 1;
															vob = fsos[j];
															// The ID path covers ancestors only: entries 0 to
															// j-1, leaving out the item.
															strDstPathHash = fsos.ObjIDPathStringFromArray(0, j);
															j = fsos.Count - 2; // back up 1 to parent container
															parentFolder = (VaultFolder)fsos[j];
															// The object found at the path must have the ID the
															// caller gave. Otherwise the result is
															// InvalidItemID.
															if (vob.ID == vlp.ID)
															{
																parentFolder.DeleteFolderEntry(null, vob);
																CreateLabelPromotionDelta(VaultCommon.DeltaChangeType_Delete, strDstPathHash, j, vob, strComment, ref logSB);
															}
															else
															{
																nItemResult = VaultResult.InvalidItemID;
															}
														}
														else
														{
															nItemResult = VaultResult.LabelRootMod;
														}
													}
													break;
												case VaultPromoteLabelChangeType.Modify:
													// Modify covers renaming an item, moving it to
													// another version, or both. Each case is logged as a
													// delete of the old entry followed by an add of the
													// new one.
													nItemResult = VaultFolder.GetObjectsByPath(vlp.ItemPath, vfLabelDirOut, out fsos, out j);
													if (nItemResult == VaultResult.Success)
													{
														j = fsos.Count - 1;

														vob = fsos[j];
														if (fsos.Count > 1)
														{
															strDstPathHash = fsos.ObjIDPathStringFromArray(0, j);
															parentFolder = (VaultFolder)fsos[fsos.Count - 2]; // may be null if vob is the root
															// The parent ID path is hashed with MD5 into two
															// 64-bit halves. These are logged as the old-name
															// hash for both entries.
															VaultLib.Misc.ConvertStringToMD5BufferSqlInt64s(strDstPathHash,
																out nOldNameHashLo, out nOldNameHashHi);
															// For a non-root item, sI is the parent ID path
															// joined with the item's ID. For the label root it
															// is the ID alone.
															sI = VaultServiceSQLSystem.CombinePath(strDstPathHash, vob.ID.ToString(), false);
														}
														else
														{
															sI = vob.ID.ToString();
														}

														if (vob.ID == vlp.ID)
														{
															// The source object is fetched only when the
															// requested version differs from the one in the
															// label.
															if (vob.ObjVerID != vlp.ObjVerID)
															{
																try
																{
																	nItemResult = VaultSqlSCC.GetObjectInfo(sqlConn, nRepID, vlp.ObjVerID, out vobSrc);
																}
																catch (VaultDbException vdbe)
																{
																	nItemResult = vdbe.StatusCode;
																}
															}

															// figure out source and target filenames
															if (vlp.ItemName == null || vlp.ItemName.Length == 0)
															{
																if (vobSrc != null)
																{
																	strDstName = vobSrc.Name;
																	strDstNameHash = vobSrc.SearchName;
																}
																else
																{
																	strDstName = vob.Name;
																	strDstNameHash = vob.SearchName;
																}
															}
															else
															{
																strDstName = vlp.ItemName;
																strDstNameHash = vlp.ItemName.ToLower();
															}

															// A rename under a parent must not clash with a
															// sibling's search name and must fit in MAX_PATH.
															// Renaming the label root only checks the name's own
															// length.
															if (parentFolder != null
																&& strDstNameHash != vob.SearchName)
															{
																// Check for mounted folders and short circuit if this is a mounted folder
																if (parentFolder.GetFolderEntry(strDstNameHash) == null)
																{
																	// Make sure target name is < MAX_PATH
																	if (VaultServiceSQLSystem.CombinePath(strDstPath, strDstNameHash, false).Length > VaultCommon.MAX_PATH)
																	{
																		nItemResult = VaultResult.NameTooLong;
																	}
																}
																else
																{
																	nItemResult = VaultResult.ItemDuplicateName;
																}
															}
															else if (strDstNameHash != vob.SearchName
																&& strDstNameHash.Length > VaultCommon.MAX_PATH)
															{
																nItemResult = VaultResult.NameTooLong;
															}
														}
														else
														{
															nItemResult = VaultResult.InvalidItemID;
														}

														if (nItemResult == VaultResult.Success)
														{
															// Determine whether the name has actually changed
															if (strDstNameHash != vob.SearchName || vob.ObjVerID != vlp.ObjVerID)
															{
																// do the label delta diff and update it
																if (nItemResult == VaultResult.Success)
																{
																	// rare that someone will specify the root of a label
																	j = fsos.Count - 1;

																	// Files log zero for the combined hash. Folders log
																	// the MD5 halves of sI.
																	if (vob.IsFile())
																	{
																		nBothNameHashLo = nBothNameHashHi = 0;
																	}
																	else
																	{
																		VaultLib.Misc.ConvertStringToMD5BufferSqlInt64s(sI, out nBothNameHashLo, out nBothNameHashHi);
																	}
																	if (parentFolder != null)
																	{
																		parentFolder.DeleteFolderEntry(null, vob);
																	}
																	// The delete entry is logged with the old name and
																	// version before the object is changed. The add
																	// entry afterwards carries the new values. Names are
																	// HTML-encoded for the XML log.
																	logSB.AppendFormat(strComment, VaultCommon.DeltaChangeType_Delete, j,
																		nOldNameHashLo, nOldNameHashHi, nBothNameHashLo, nBothNameHashHi,
																		vob.ID, vob.Version, vob.ObjVerID, HttpUtility.HtmlEncode(vob.Name));

																	vob.Name = strDstName;
																	if (vobSrc != null)
																	{
																		vob.ObjVerID = vobSrc.ObjVerID;
																		vob.Version = vobSrc.Version;
																	}

																	if (parentFolder != null)
																	{
																		parentFolder.AddFolderEntry(null, vob);
																	}
																	logSB.AppendFormat(strComment, VaultCommon.DeltaChangeType_Add, j,
																		nOldNameHashLo, nOldNameHashHi, nBothNameHashLo, nBothNameHashHi,
																		vob.ID, vob.Version, vob.ObjVerID, HttpUtility.HtmlEncode(vob.Name));
																}
															}
														}
													}
													break;
												default:
													break;
											}

											// either return the error immediately, or record the failed index and go on
											if (nItemResult != VaultResult.Success)
											{
												nIdxFailed = i;
												if (bIsImport == false)
												{
													nResult = nItemResult;
													break;
												}
											}

											// The path chain is cleared after each item before the
											// next lookup.
											if (fsos != null)
											{
												fsos.Clear();
											}
										}
									}
									logSB.Append(VaultServiceAPISystem.GetResourceString("SqlXmlCloseRoot"));

									if (nResult == VaultResult.Success)
									{
										if (sqlConn.BeginTransaction() == true)
										{
											// The whole delta log is written in one transaction
											// and rolled back if the SQL promotion fails.
											// strRootPathConflict and dtLastChange come back from
											// this call.
											nResult = VaultSqlSCC.PromoteLabelItems(sqlConn, nUserID, nRepID, nLabelID, vfff.FSObject.ID,
												strLabelName, strLabel, bTrackChanges, logSB.ToString(), importLabelDate, ref dtLastChange, out strRootPathConflict);
											if (nResult == VaultResult.Success)
											{
												if (sqlConn.CommitTransaction() == false)
												{
													nResult = VaultResult.UnableCommitTrans;
												}
											}
											else
											{
												sqlConn.RollbackTransaction();
											}
										}
										else
										{
											nResult = VaultResult.UnableBeginTrans;
										}
									}
								}
								else
								{
									nResult = VaultResult.NotPromotable; // root is not able to be promoted
								}
							}
						}
						else
						{
							nResult = VaultResult.FolderRequired;
						}
					}
					else
					{
						nResult = VaultResult.ItemNotFound;
					}

				}
				sqlConn.CloseConn();
			}

			return nResult;
		}

		/// <summary>
		/// Returns the entries of folder nObjID at version nObjVersion as a folder delta. Entries
		/// are filtered by the user's read rights when the repository has security enabled.
		/// </summary>
		public static int GetFolderEntriesDelta(int nUserID, int nRepID, long nObjID, long nObjVersion, out VaultFolderDelta vfdFolder)
		{
			vfdFolder = null;
			VaultSqlConn sqlConn = null;
			int nResult = VaultServiceAPISystem.GetOpenSqlConn(out sqlConn);
			if (nResult == VaultResult.Success)
			{
				VaultRepository vrep = null;
				VaultUserSecurityRights vusr = new VaultUserSecurityRights(nUserID, true);
				StringCollection scPaths = new StringCollection();
				// Check user's rights
				nResult = CheckUserRepositoryAccess(sqlConn, nRepID, nUserID, false);
				if (nResult == VaultResult.Success)
				{
					try
					{
						VaultServiceAPISystem.GetCurrentTree(sqlConn, nRepID, ref vrep);
					}
					catch (VaultBuildTreeException bte)
					{
						nResult = bte.StatusCode;
					}
					catch (VaultDbException vex)
					{
						nResult = vex.StatusCode;
					}
				}

				// The folder needs read rights at its place in the current tree (found by its ID).
				if (nResult == VaultResult.Success)
				{
					VaultFolder vfSearch = new VaultFolder();
					vfSearch.ID = nObjID;
					// A folder object carrying only the ID serves as the search key. Every path
					// where that ID appears in the current tree is collected.
					vrep.Root.FindAllPathsByID(vfSearch, ref scPaths);
					nResult = vusr.LoadPermissions(sqlConn, vrep);
					// Read rights are checked on the first path found. If the ID isn't in the
					// current tree, a null path is checked instead.
					if ((nResult == VaultResult.Success) && !CheckPermissions(vrep, (scPaths.Count > 0) ? scPaths[0] : null, VaultUserRights.Source_FolderTreeNode_Read_Bit, vusr))
					{
						nResult = VaultResult.AccessDenied;
					}
				}

				if (nResult == VaultResult.Success)
				{
					VaultFolder vrfFolderOut = null;
					try
					{
						// The entries come from the requested version, which may differ from the
						// tree used for the rights check.
						nResult = VaultSqlSCC.GetFolderEntries(sqlConn, nRepID, nObjID, nObjVersion, out vrfFolderOut);
					}
					catch (VaultDbException ex)
					{
						nResult = ex.StatusCode;
					}
					catch (VaultDbTreeException ex)
					{
						nResult = ex.StatusCode;
					}

					if (nResult == VaultResult.Success)
					{
						try
						{
							int cnt = 0;
							// The items below are left out where the user may not read them.
							vfdFolder = VaultRepUtil.DiffSubFolders(vrep.SecurityEnabled ? vusr : null, null,
								(scPaths.Count > 0) ? scPaths[0].Substring(0, scPaths[0].LastIndexOf('/') + 1) : "", null, vrfFolderOut, ref cnt);
						}
						catch
						{
							nResult = VaultResult.NoData;
						}
					}
				}
				sqlConn.CloseConn();
			}

			return nResult;
		}
	}

}
