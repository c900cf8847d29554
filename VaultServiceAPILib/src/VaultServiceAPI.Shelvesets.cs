/*
 * Runs server-side repository operations over a SQL connection: preparing a batched download of
 * files as they stood in a label, saving, listing, renaming, reading and deleting shelvesets, and
 * finding versions by CRC. Most public methods open their own connection, check the user's
 * repository access, load the current tree and the user's security rights, and report results as
 * integer status codes. Database exceptions are caught and turned into those codes. Requests go to
 * the database as XML built from resource-string templates placed between open-root and close-root
 * fragments. Shelveset saving takes two calls: BeginSaveShelveSet creates a VaultIntShelve
 * session, and EndSaveShelveSet later writes its items and uploaded files in one transaction.
 */
namespace VaultServiceAPILib
{
	using System;
	using System.Web;
	using VaultLib;
	using VaultServiceBase;
	using VaultServiceSQL;
	
	using System.Collections;
	using System.Text;	
	using System.IO;

	/// <summary>
	/// Encapsulate VaultServiceAPI
	/// </summary>
	public partial class VaultServiceAPI
	{

		#region ServiceVID Methods

		/// <summary>
		/// Checks that the label item exists, is readable and belongs to the label, then checks the
		/// requests against the label in batches of GetFileCheckBatchSize. ProcessCheckLabelResults
		/// folds each batch's results into dl, whose DownloadID is returned in strDownloadID. The
		/// label's format decides how each request's parent path is hashed: an MD5 of an object-id
		/// path, which needs a path-conversion round trip per batch, or a 32-bit hash of the search
		/// path.
		/// </summary>
		public static int PrepareGetLabelFiles(int nUserID, int nRepID, String strPathToLabelItem, long nLabelID, VaultRequestGetFile[] requests, out String strDownloadID, out VaultIntDnld dl)
		{	
			// Both outputs stay null on every failure path; they are assigned only after the label
			// membership check succeeds.
			strDownloadID = null;
			dl = null;

			// A null or empty label item path returns 1206 before any connection is opened.
			if (strPathToLabelItem != null && strPathToLabelItem.Length > 0)
			{
				strPathToLabelItem = VaultServiceSQLSystem.MakeCheckedPath(strPathToLabelItem);
			}
			else
			{
				return 1206;
			}

			//Validate Items in the requests first e.g. filePath etc
			//these should have been validated on the client, but let's be certain...

			int nStatusCode = VaultError.VAULTCLIENTERR_INTERNAL_ERROR;
			
			//don't bother if there are no requests
			
			int nCount = requests.Length;
			// With an empty request array no connection is opened, and the method returns the
			// initial VAULTCLIENTERR_INTERNAL_ERROR.
			if (nCount > 0)
			{
				VaultSqlConn sqlConn = null;

				nStatusCode = VaultServiceAPISystem.GetOpenSqlConn(out sqlConn);
				if (nStatusCode == VaultError.VAULT_SUCCESS)
				{
					VaultRepository vr = null;
					VaultUserSecurityRights vusr = null;

					nStatusCode = CheckUserRepositoryAccess(sqlConn, nRepID, nUserID, false);
					if (nStatusCode == VaultError.VAULT_SUCCESS)
					{
						try
						{
							// If the tree cannot be built, the connection is closed and the status
							// becomes VAULTERR_DB_QUERY, so the later steps are skipped.
							VaultServiceAPISystem.GetCurrentTree(sqlConn, nRepID, ref vr);
						}
						catch (VaultDbException)
						{
							sqlConn.CloseConn();
							nStatusCode = VaultError.VAULTERR_DB_QUERY;
						}
						catch (VaultBuildTreeException)
						{
							sqlConn.CloseConn();
							nStatusCode = VaultError.VAULTERR_DB_QUERY;
						}
					}

					// vusr stays null when the repository has security disabled, and is passed
					// that way to CheckPermissions below.
					if (nStatusCode == VaultError.VAULT_SUCCESS && vr.SecurityEnabled)
					{
						vusr = new VaultUserSecurityRights(nUserID, false);
						nStatusCode = vusr.LoadPermissions(sqlConn, vr);
					}

					if (nStatusCode == VaultError.VAULT_SUCCESS)
					{
						LabelFormat eLabelFormat = LabelFormat.Md5Based;

						VaultFindFolderEntry vffe = vr.GetFFEObjectByPath(strPathToLabelItem);
						if (vffe != null && VaultServiceAPI.CheckPermissions(vr, strPathToLabelItem, VaultPermissions.VPERMISSION_READ, vusr))
						{
							try
							{
								bool bObjExists = false;
								// Besides confirming that the object is in the label, this reports
								// the label's format, which replaces the Md5Based default and
								// picks the loop below.
								nStatusCode = VaultSqlSCC.ObjIDInLabel(sqlConn, nRepID, vffe.FSObject.ID, nLabelID, out eLabelFormat, out bObjExists);
								if (nStatusCode == VaultError.VAULT_SUCCESS && !bObjExists )
								{
									nStatusCode = VaultError.VAULTERR_FILE_NOT_EXIST;
								}
							}
							catch (VaultDbException e)
							{
								nStatusCode = e.StatusCode;
							}

							//Label format 
							if (nStatusCode == VaultError.VAULT_SUCCESS)
							{
								String strXMLCheckLabelFiles = VaultServiceAPISystem.GetResourceString("SqlXmlCheckLabelFiles");
								String strOpenRoot = VaultServiceAPISystem.GetResourceString("SqlXmlOpenRoot");
								String strOpenRootLabelPaths = VaultServiceAPISystem.GetResourceString("SqlXmlConvertLabelPaths");
								String strCloseRoot = VaultServiceAPISystem.GetResourceString("SqlXmlCloseRoot");
								// For each item in the list of files, convert the path to object id paths.  
								int nIndex;
								int cntXmlFiles;
								int startXmlFileInBatch;

								VaultRequestGetFile vrgf;

								startXmlFileInBatch = 0;
								// Batches are flushed when the running count reaches a multiple of
								// this size or the last request. With a size of 100 and 250
								// requests, the database is called after requests 100, 200 and
								// 250.
								cntXmlFiles = VaultServiceAPISystem.GetFileCheckBatchSize();
								
								StringBuilder sbLabelPathXML = new StringBuilder();
								sbLabelPathXML.Append(strOpenRoot);
								int l, currCnt;

								// The download record is created before any batch is sent, because
								// ProcessCheckLabelResults adds each batch's results to it.
								// CurrRevID records which tree revision the download was prepared
								// against.
								dl = new VaultIntDnld();
								strDownloadID = dl.DownloadID;

								//store the current Rep ID
								dl.RepID = nRepID;
								dl.DownloadID = strDownloadID; 
								dl.CurrRevID = vr.RevID; 

								String [] items = null;
								int nCnt = 0;
								byte [] MD5Hash = null;

								long nMD5High  = 0;
								long nMD5Low = 0;
								
								if (eLabelFormat == LabelFormat.Md5Based)
								{
									for (nIndex = 0; nIndex < nCount; nIndex++)
									{
										// l is the 1-based count of requests seen so far. It is
										// used for the batch-boundary test and as the exclusive
										// end of the current batch.
										l = nIndex + 1; //avoid repeating this.

										vrgf = requests[nIndex];
										if (vrgf != null && vrgf.ItemPath != null)
										{
											vrgf.ItemPath = VaultServiceSQLSystem.MakeCheckedPath(vrgf.ItemPath);
											// Each path entry is tagged with its request index so
											// the conversion results can be matched back to
											// positions in requests.
											sbLabelPathXML.AppendFormat(strOpenRootLabelPaths, nIndex, HttpUtility.HtmlEncode(vrgf.SearchItemPath));

											if (l % cntXmlFiles == 0 || l == nCount)
											{  
												sbLabelPathXML.Append(strCloseRoot);

												// The conversion works on the shared requests array,
												// and the loop below reads the ObjIDPath of each
												// request in the batch.
												VaultSqlSCC.ConvertLabelPathsToObjIDPaths(sqlConn, nRepID, nLabelID, sbLabelPathXML.ToString(), ref requests);
												sbLabelPathXML =  new StringBuilder();
												sbLabelPathXML.Append(strOpenRoot);

												// This loop builds the check XML from scratch for
												// the same range of requests whose paths were just
												// converted.
												for(currCnt = startXmlFileInBatch; currCnt < l; currCnt ++)
												{

													nCnt = 0;
													MD5Hash = null;
													vrgf = requests[currCnt];
													if (vrgf.ObjIDPath != null)
													{
														// For an ObjIDPath "/5/17/42", splitting gives "",
														// "5", "17", "42". nCnt is 3, and joining the first
														// three entries gives "/5/17", so the parent's
														// object-id path is hashed and nCnt is its depth.
														items = vrgf.ObjIDPath.Split('/');
														if (items.Length > 1)
														{	//first entry in the array is an empty string because of the way 
															//the string starts with a "/"
															nCnt = items.Length - 1;  
															MD5Hash = Misc.GetStringMD5HashCode(String.Join("/", items, 0, nCnt));
														}
													}

													// The 128-bit digest is passed as two 64-bit values
													// to fit the check XML, which carries them as
													// separate fields.
													Misc.ConvertMD5BufferToSqlInt64s(MD5Hash, out nMD5High, out nMD5Low);
													// Add the file to the new object
													sbLabelPathXML.AppendFormat(strXMLCheckLabelFiles, currCnt, nCnt, nMD5High, nMD5Low, vrgf.ObjID, vrgf.BaseObjVerID, vrgf.TargetObjVerID);
												}
												sbLabelPathXML.Append(strCloseRoot);
											
												VaultFSObjects vroot = null;
												// Each batch overwrites nStatusCode and the loop
												// carries on, so the returned status is the one from
												// the last batch checked.
												nStatusCode = VaultSqlSCC.CheckLabelFiles(sqlConn, nRepID, nLabelID, sbLabelPathXML.ToString(), out vroot);
												ProcessCheckLabelResults(requests, ref dl, vroot);
												sbLabelPathXML = new StringBuilder();
												sbLabelPathXML.Append(strOpenRoot);

												if(vroot != null)
												{
													// The batch result objects are cleared once their
													// contents have been merged into dl.
													vroot.Clear();
												}

												// The next conversion batch starts at the first
												// request after this one.
												startXmlFileInBatch = l; //the next batch starts here.
											}
										}
									}
								}
								else
								{
									// In this format no conversion round trip is needed: each
									// request's own search path is hashed and appended right away,
									// indexed by nIndex.
									for (nIndex = 0; nIndex < nCount; nIndex++)
									{
										l = nIndex + 1; //avoid repeating this.

										vrgf = requests[nIndex];
										if (vrgf != null && vrgf.ItemPath != null)
										{
											vrgf.ItemPath = VaultServiceSQLSystem.MakeCheckedPath(vrgf.ItemPath);

											nCnt = 0;
											nMD5High = nMD5Low = 0;
											MD5Hash = null;
											string temp = vrgf.SearchItemPath;
											// For "/x/y/z", splitting gives "", "x", "y", "z".
											// nCnt is 3 and "/x/y" is hashed, so again the parent
											// path and its depth are sent.
											items = temp.Split('/');
											if (items.Length > 1)
											{	//first entry in the array is an empty string because of the way 
												//the string starts with a "/ "
												nCnt = items.Length - 1;  
												// The cast to uint keeps the 32-bit hash
												// non-negative inside the long: a hash of -1 becomes
												// 4294967295. The high part stays 0.
												nMD5Low = (uint)Misc.GetStringHashCode(String.Join("/", items, 0, nCnt));
											}
											
											sbLabelPathXML.AppendFormat(strXMLCheckLabelFiles, nIndex, nCnt, nMD5High, nMD5Low, vrgf.ObjID, vrgf.BaseObjVerID, vrgf.TargetObjVerID);
											
											if (l % cntXmlFiles == 0 || l == nCount)
											{
												sbLabelPathXML.Append(strCloseRoot);
											
												VaultFSObjects vroot = null;
												nStatusCode = VaultSqlSCC.CheckLabelFiles(sqlConn, nRepID, nLabelID, sbLabelPathXML.ToString(), out vroot);
												ProcessCheckLabelResults(requests, ref dl, vroot);
												sbLabelPathXML = new StringBuilder();
												sbLabelPathXML.Append(strOpenRoot);

												if(vroot != null)
												{
													vroot.Clear();
												}
											}
										}
									}
								}
							}
						}
						else
						{
							// A label item that is found but not readable gives 1206, while a
							// missing one gives VAULTERR_FILE_NOT_LOCATED.
							if (vffe != null) {
								nStatusCode = 1206;
							} else {
								nStatusCode = VaultError.VAULTERR_FILE_NOT_LOCATED;
							}
						}
					}
					// Reached on every path once the connection was opened, including after a
					// tree-load failure.
					sqlConn.CloseConn();
				}
			}
			return nStatusCode;
		}
		#endregion ServiceVID Methods

		#region ShelveSet Methods

		/// <summary>
		/// Starts a shelveset save session. The creator is always the logged-in user, whatever the
		/// caller put in ss. When a shelveset with that creator, repository and name already
		/// exists, it is reused only if bReplace is set: its id is copied into ss so the later save
		/// overwrites it. Otherwise the call returns VAULTERR_SHELVE_EXISTS with vis null. The item
		/// logging runs whatever the outcome.
		/// </summary>
		public static int BeginSaveShelveSet(ShelvesetDetails ss, bool bReplace, out VaultIntShelve vis)
		{
			vis = null;
			long ssid  = 0;

			VaultSqlConn vsqlConn = null;
			int nReturn = VaultServiceAPISystem.GetOpenSqlConn(out vsqlConn);
			if (nReturn == VaultError.VAULT_SUCCESS)
			{
				ss.CreatorId  = VaultLoginInfo.Current.LoginVaultUser.UserID;
				// ShelveSetExists returns 0 when the name is already taken and then supplies that
				// shelveset's id in ssid.
				if (VaultSqlSCC.ShelveSetExists(vsqlConn, ss.CreatorId, ss.RepositoryId, ss.Name, out ssid) == 0)
				{
					//Shelve Set exists, check to see if we should replace it
					if (bReplace)
					{
						ss.ShelvesetId = ssid;
						vis = new VaultIntShelve(ss);
						nReturn = VaultError.VAULT_SUCCESS;
					}
					else
					{
						nReturn = VaultError.VAULTERR_SHELVE_EXISTS;
					}
				}
				else
				{
					vis = new VaultIntShelve(ss);
					nReturn = VaultError.VAULT_SUCCESS;
				}

				vsqlConn.CloseConn();
			}

			if (vis != null)
			{
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFORMATION, "Saving shelveset: " + vis.ShelveSessionID);
			}

			// Each item's repository path is logged with its upload token, printed as "null" when
			// no file was uploaded for it.
			foreach (ShelvesetItem item in ss.Items)
			{
				VaultServiceAPISystem.LogMessage(VaultLogEntryType.INFORMATION, "Shelveset item: " +
					item.RepositoryPath + " has token: " + ((item.FileToken != null) ? item.FileToken : "null"));
			}

			return nReturn;
		}


		/// <summary>
		/// Completes a save started by BeginSaveShelveSet. It builds one XML row per item, checks
		/// access, computes the common ancestor into ss, and then, in one transaction, saves the
		/// shelveset, writes each item's serialized contents, and stores the CRC and bytes of each
		/// uploaded file. Any non-success status rolls the whole save back.
		/// </summary>
		public static int EndSaveShelveSet(VaultIntShelve vis, int nUserID, out long ssid)
		{
			// Every item's repository path is collected here for the common-ancestor computation
			// in step 3.
			ArrayList comonAncestorPaths = new ArrayList();
			ShelvesetDetails ss = vis.ShelvesetDetails;
			int nRepID = ss.RepositoryId;
			ssid = 0;
	
			// 1. Generate XML Paths
			string strXmlShelve  = VaultServiceAPISystem.GetResourceString("SqlXmlShelve");

			StringBuilder sbSqlXml = new StringBuilder();
			sbSqlXml.Append(VaultServiceAPISystem.GetResourceString("SqlXmlOpenRoot"));
			ShelvesetItem item;

			VaultSqlConn vSqlConn = null;
			int nReturn = VaultServiceAPISystem.GetOpenSqlConn(out vSqlConn);

			if (nReturn == VaultError.VAULT_SUCCESS)
			{
				VaultRepository currTree = null;
				VaultServiceAPISystem.GetCurrentTree(vSqlConn, nRepID, ref currTree);

				for (int i = 0; i < ss.Items.GetLength(0); i++)
				{
					item = ss.Items[i];
					comonAncestorPaths.Add(item.RepositoryPath);

					string objFullPath = null;
					bool bObjPathComplete = true;

					// A path that only partly resolves still yields a row: objFullPath holds the
					// ids up to the deepest existing folder, and the flag records that it is
					// incomplete. The status is replaced by the access check below.
					nReturn = GetObjFullPath(item.RepositoryPath, currTree, ref objFullPath, ref bObjPathComplete);

					long lModifiedTime;

					try
					{
						// Modified times are stored as UTC ticks. Any conversion failure stores 0
						// rather than aborting the save.
						DateTime myTime = item.ModifiedDate.ToUniversalDateTime();
						lModifiedTime = myTime.Ticks;
					}
					catch
					{
						lModifiedTime = 0;
					}

					// The row index i becomes the item's key in the database, and the same index
					// is later passed to GetTextPtr and ShelveFileInfo. Free-text fields are
					// HTML-encoded so markup characters in names or comments cannot break the XML.
					sbSqlXml.AppendFormat(strXmlShelve,
						i,
						HttpUtility.HtmlEncode(item.Name),
						HttpUtility.HtmlEncode(item.RepositoryPath),
						HttpUtility.HtmlEncode(item.Details),
						item.Type,
						HttpUtility.HtmlEncode(item.Comment),
						item.ObjVerId,
						HttpUtility.HtmlEncode(objFullPath),
						item.ObjId,
						bObjPathComplete ? 1:0,
						lModifiedTime,
						item.IDEClientRowNum
						);
				}

				sbSqlXml.Append(VaultServiceAPISystem.GetResourceString("SqlXmlCloseRoot"));
				String strSetDetails = sbSqlXml.ToString();

				// 2. Permission checks
				nReturn = CheckUserRepositoryAccess(vSqlConn, nRepID, nUserID, false);
				
				// 3. Compute the common ancestor...
				if (nReturn == VaultError.VAULT_SUCCESS)
				{
					try
					{
						// Fills CommonAncestorPath and CommonAncestorObjPath on ss before it is
						// saved.
						nReturn = GetCommonAncestorPaths(comonAncestorPaths, currTree, ref ss);
					}
					catch (VaultBuildTreeException e)
					{
						nReturn = e.StatusCode;
					}
					catch(VaultDbException e2)
					{
						nReturn = e2.StatusCode;
					}
				}

				if (nReturn == VaultError.VAULT_SUCCESS)
				{
					// If a transaction cannot be started, the status is 1105 and nothing is
					// written.
					if (vSqlConn.BeginTransaction())
					{
						try
						{
							// 5. Save.. 
							nReturn = VaultSqlSCC.SaveShelveSet(vSqlConn, ss, nUserID, strSetDetails, out ssid);

							// 6. Save files..
							if (nReturn == VaultError.VAULT_SUCCESS)
							{
								byte [] dbFileContentID = null;

								for (int i = 0; i < ss.Items.GetLength(0); i++)
								{
									int nItemContentLength = ss.Items[i].SerializedContents.Length;
									int bufsize = VaultServiceAPISystem.GetDBBufferSize();

									// obtain text pointer from serialized items
									nReturn = VaultSqlSCC.GetTextPtr(vSqlConn, ssid, i, ref dbFileContentID);
									if (nReturn == VaultError.VAULT_SUCCESS)
									{
										// write xml to serialized items
										nReturn = VaultSqlSCC.UpdateSerializedShelvesetItems(vSqlConn, dbFileContentID, nItemContentLength, bufsize, ss.Items[i].SerializedContents);
										if (nReturn == VaultError.VAULT_SUCCESS)
										{
											// Save crc and the file contents (if they are uploaded,
											// otherwise the VOPs came from the working folder and
											// have been saved).
											if (ss.Items[i].Type == ShelvesetItemType.NonVaultedNew ||
												ss.Items[i].Type == ShelvesetItemType.OutofDateMerge ||
												ss.Items[i].Type == ShelvesetItemType.OutofDateReplace ||
												ss.Items[i].Type == ShelvesetItemType.Unchanged)
											{
												byte [] dbFileID = null;

												// The session finds the uploaded copy by the item's
												// file token. The CRC and size come from the file on
												// disk at the uploaded path.
												ShelvesetItem vise = vis.Lookup(ss.Items[i].FileToken);
												if (vise.UploadedFilename != null)
												{
													string filename = vise.UploadedFilename;

													FileInfo dfi  = new FileInfo(filename);
													FileCRC32 crc = new FileCRC32();
													uint dwFileCRC = crc.GetCRC(filename);

													long dbfilesize = dfi.Length;
	
													nReturn = VaultSqlSCC.ShelveFileInfo(vSqlConn, nRepID, ssid, i, dbfilesize, dwFileCRC, ref dbFileID);
													// write actual file
													if (nReturn == VaultError.VAULT_SUCCESS)
													{
														nReturn	= VaultSqlSCC.ShelveFileContentsInDB(vSqlConn, 
																											filename, 
																											dbfilesize,  
																											dbFileID,
																											bufsize);
													}
												}
												else
												if (ss.Items[i].Type == ShelvesetItemType.OutofDateMerge)
												{
													// we are done with this item.
												}
												else
												{
													// This was not saved, so it is an error
													nReturn = 1234;
												}
											}
										}
									}
								} // End of loop through contents
							}
						
						} // End of try

						catch (VaultDbException e)
						{
							nReturn = e.StatusCode;
						}
						
						finally
						{
							// Commits only on success, and reports 1100 if the commit fails. Any
							// other status rolls back, including one mapped from a
							// VaultDbException.
							if (nReturn == VaultError.VAULT_SUCCESS)
							{
								if (!vSqlConn.CommitTransaction())
								{
									nReturn = 1100;
								}
							}
							else 
							{
								vSqlConn.RollbackTransaction();
							}

							vSqlConn.CloseConn();
						}	
					}
					else
					{
						nReturn = 1105;
					}
				}
				vSqlConn.CloseConn();
			}
			return nReturn;
		}


		/// <summary>
		/// Calculate the path of object ids for an item in a pending shelveset 
		/// </summary>
		/// <param name="strRepPath"></param>
		/// <param name="vr"></param>
		/// <param name="strObjPath"></param>
		/// <param name="bCompleteObjPath">
		/// true: strObjPath is the path of object ids 
		/// false: objects missing. strObjPath identifies last folder that was found
		/// </param>
		/// <returns></returns>
		static public int GetObjFullPath(String strRepPath, VaultRepository vr, ref String strObjPath, ref bool bCompleteObjPath)
		{		
			int nResult = VaultError.VAULT_SUCCESS;
			VaultFSObjects vroot;
			int cnt;
			nResult = vr.GetObjectsByPath(strRepPath, out vroot, out cnt);
			
			if (nResult != VaultError.VAULT_SUCCESS)
			{
				bCompleteObjPath = false;
				
				// Try to get the parent
				string strCurrPath = "";
				do
				{
					strCurrPath = strRepPath;
					strRepPath = RepositoryPath.GetFolder(strCurrPath);
					nResult = vr.GetObjectsByPath(strRepPath, out vroot, out cnt);
				}
				while (strRepPath != null && nResult != VaultError.VAULT_SUCCESS);
			}

			// Generate object id path
			StringBuilder sbObjFullPath = new StringBuilder();
			foreach (VaultFSObject vfso in vroot)
			{
				if (sbObjFullPath.Length > 0)
				{
					sbObjFullPath.Append("/");
				}
				sbObjFullPath.AppendFormat("{0}", vfso.ID);
			}
			strObjPath = sbObjFullPath.ToString();

			return nResult;
		}

		/// <summary>
		/// Computes the deepest folder shared by all paths. The first path's folder is the seed,
		/// and each later cleaned path narrows it through GetCommonRoot. If the folder does not
		/// exist in the current tree, it walks upward as GetObjFullPath does, then stores both the
		/// path and its object-id path in ss.
		/// </summary>
		static public int GetCommonAncestorPaths(ArrayList alPaths, VaultRepository vr, ref ShelvesetDetails ss)
		{
			int nResult = VaultError.VAULT_SUCCESS;
			StringBuilder sbCommonAncestorPath = new StringBuilder();
			VaultFSObjects vroot;
			int cnt = 0;

			String str = "";

			// 1. Compute the common ancestor... 
			foreach (String strRepPath in alPaths)
			{
				String cleaned = RepositoryPath.CleanPath(strRepPath);

				// An empty running value, either at the start or after GetCommonRoot returned an
				// empty string, is reseeded from the current path's folder.
				if (str.Length == 0)
				{
					str = RepositoryPath.GetFolder(cleaned);
				}
				else
				{
					String common = RepositoryPath.GetCommonRoot(cleaned, str);

					str = common;
				}
			}

			// 2.  Get the objects by path
			nResult = vr.GetObjectsByPath(str, out vroot, out cnt);
			if (nResult != VaultError.VAULT_SUCCESS)
			{
				String previous = "";

				do
				{
					previous = str;
					str = RepositoryPath.GetFolder(previous);
					nResult = vr.GetObjectsByPath(str, out vroot, out cnt);
				}
				while (str != null && nResult != VaultError.VAULT_SUCCESS);
			}

			// 3. Generate object id path
			foreach (VaultFSObject vfso in vroot)
			{
				if (sbCommonAncestorPath.Length > 0)
				{
					sbCommonAncestorPath.Append("/");
				}
				sbCommonAncestorPath.AppendFormat("{0}", vfso.ID);
			}

			// 4. Generate details
			ss.CommonAncestorObjPath = sbCommonAncestorPath.ToString();
			ss.CommonAncestorPath = str;

			return nResult;
		}


		/// <summary>
		/// Deletes the given shelveset
		/// </summary>
		/// <param name="userid"></param>
		/// <param name="repid"></param>
		/// <param name="strShelveSetName"></param>
		/// <returns></returns>
		public static int DeleteShelveSet(int userid, int repid,  String strShelveSetName)
		{
			VaultSqlConn vSqlConn = null;
			int nReturn = VaultServiceAPISystem.GetOpenSqlConn(out vSqlConn);

			if (nReturn == VaultError.VAULT_SUCCESS)
			{
				nReturn = CheckUserRepositoryAccess(vSqlConn, repid, userid, false);
				if (nReturn == VaultError.VAULT_SUCCESS)
				{
					if (vSqlConn.BeginTransaction())
					{
						try
						{
							nReturn = VaultSqlSCC.DeleteShelveSet(vSqlConn, userid, repid, strShelveSetName);
						}
						catch (VaultDbException e)
						{
							nReturn = e.StatusCode;
						}
						finally
						{
							if (nReturn == VaultError.VAULT_SUCCESS)
							{
								if (!vSqlConn.CommitTransaction())
								{
									nReturn = 1100;
								}
							}
							else 
							{
								vSqlConn.RollbackTransaction();
							}
						}	
					}
					else
					{
						nReturn = 1105;
					}
				}
				vSqlConn.CloseConn();
			}
			return nReturn;
		}

		/// <summary>
		/// Gets a list of shelveset summaries for the given user/repository
		/// </summary>
		/// <param name="userid"></param>
		/// <param name="repid"></param>
		/// <param name="ssSummaries"></param>
		/// <returns></returns>
		public static int GetShelveSetList(int userid, int repid, ref ShelvesetSummary[] ssSummaries)
		{
			VaultSqlConn vSqlConn = null;
			ArrayList ssList;
			ArrayList blockedList = new ArrayList();
			int cbSerializedContents = 0;
			int nStatus = VaultServiceAPISystem.GetOpenSqlConn(out vSqlConn);

			if (nStatus == 0)
			{
				VaultRepository vr = null;
				
				// Permissions check (all items in the shelveset)
				nStatus = CheckUserRepositoryAccess(vSqlConn, repid, VaultLoginInfo.Current.LoginVaultUser.UserID, false);
				if (nStatus == 0)
				{
					try
					{
						VaultServiceAPISystem.GetCurrentTree(vSqlConn, repid, ref vr);
					}
					catch (VaultBuildTreeException e)
					{
						nStatus = e.StatusCode;
					}
					catch (VaultDbException e2)
					{
						nStatus = e2.StatusCode;
					}
				}

				if (nStatus == 0)
				{
					VaultUserSecurityRights vusr = new VaultUserSecurityRights(VaultLoginInfo.Current.LoginVaultUser.UserID, false);
					nStatus = vusr.LoadPermissions(vSqlConn, vr);

					if (nStatus == 0)
					{
						try
						{
							nStatus = VaultSqlSCC.GetShelveSetList(vSqlConn, userid, repid, out ssList);

							if (nStatus == 0)
							{
								// Filter the list.
								foreach (ShelvesetSummary summary in ssList)
								{
									if (CheckPermissions(vr, summary.CommonAncestorPath, VaultPermissions.VPERMISSION_READ, vusr) == false)
									{
										ShelvesetDetails ssDetails = null;
										bool deleteItem = true;

										// Item details are fetched only for shelvesets whose
										// common ancestor failed the read check, which avoids
										// loading full details for every summary.
										cbSerializedContents = VaultServiceAPISystem.GetDBBufferSize();

										// If the details cannot be read, deleteItem stays true and
										// the summary is hidden. Each call also overwrites
										// nStatus.
										nStatus = VaultSqlSCC.GetShelveSetDetails(vSqlConn, userid, repid, summary.Name, cbSerializedContents, out ssDetails);

										if (nStatus == 0)
										{
											for (int i =0; i < ssDetails.Items.Length; i++)
											{
												ShelvesetItem item  = ssDetails.Items[i];

												if (item.ObjFullPath != null)
												{
													// Line might have been deleted.
													if (CheckPermissions(vr, item.RepositoryPath, VaultPermissions.VPERMISSION_READ, vusr))
													{
														deleteItem = false;
													}
												}
											}
										}

										if (deleteItem == true)
										{
											blockedList.Add(summary);
										}
									}
								}

								// Remove them from the ssList that we will return
								foreach (Object blockedItem in blockedList)
								{
									// Removal happens after the filtering loop, because changing
									// an ArrayList while it is enumerated throws
									// InvalidOperationException.
									ssList.Remove(blockedItem);
								}

								// If every summary was filtered out, ssSummaries keeps the value
								// the caller passed in.
								if (ssList.Count > 0)
								{
									ssSummaries = (ShelvesetSummary[]) ssList.ToArray(typeof(ShelvesetSummary));
								}
							}
						}
						catch (VaultDbException e)
						{
							nStatus = e.StatusCode;
						}
						finally
						{
							vSqlConn.CloseConn();
						}
					}
				}
				vSqlConn.CloseConn();
			}
			return nStatus;
		}

		/// <summary>
		/// Renames a shelveset of the logged-in user; the userid argument is overwritten. The
		/// rename proceeds only when no shelveset already has the new name. Otherwise
		/// VAULTERR_SHELVE_EXISTS is returned without opening a transaction.
		/// </summary>
		public static int RenameShelveSet(int userid, int repid, string strShelveSetName, string strNewName, ref ShelvesetSummary ssSummary)
		{
			VaultSqlConn vSqlConn = null;

			int nStatus = VaultServiceAPISystem.GetOpenSqlConn(out vSqlConn);

			if (nStatus == 0)
			{
				//ensures we're using the correct user.
				userid = VaultLoginInfo.Current.LoginVaultUser.UserID;
				long tmpSSID = 0;

				if(VaultSqlSCC.ShelveSetExists(vSqlConn, userid, repid, strNewName, out tmpSSID) != 0)
				{
					if (vSqlConn.BeginTransaction())
					{
						try
						{
							nStatus = VaultSqlSCC.RenameShelveSet(vSqlConn, userid, repid, strShelveSetName, strNewName, out ssSummary);
						}
						catch (VaultDbException e)
						{
							nStatus = e.StatusCode;
						}
						finally
						{
							if (nStatus == VaultError.VAULT_SUCCESS)
							{
								if (!vSqlConn.CommitTransaction())
								{
									nStatus = 1100;
								}
							}
							else 
							{
								vSqlConn.RollbackTransaction();
							}
						}	
					}
					else
					{
						nStatus = 1105;
					}
				}
				else
				{
					//use the same error code as before to keep backwards compatibility.
					nStatus = VaultError.VAULTERR_SHELVE_EXISTS;
				}

				vSqlConn.CloseConn();
			}
			return nStatus;
		}

		/// <summary>
		/// Reads a shelveset owned by ssOwnerUserID, but checks access and item read permissions as
		/// retrievingUserID. Unreadable items are removed from the result, and
		/// ContentsPartiallyBlocked is set when any were removed. If none are readable, Items
		/// becomes an empty array rather than null.
		/// </summary>
		public static int GetShelveSetDetails(int retrievingUserID, int ssOwnerUserID, int repid, String strShelveSetName, ref ShelvesetDetails ssDetails)
		{			
			VaultSqlConn vSqlConn = null;
			VaultRepository vr = null;
			int cbSerializedContents = VaultServiceAPISystem.GetDBBufferSize();

			int nStatus = VaultServiceAPISystem.GetOpenSqlConn(out vSqlConn);

			if (nStatus == 0)
			{
				// Permissions check (all items in the shelveset)
				nStatus = CheckUserRepositoryAccess(vSqlConn, repid, retrievingUserID, false);

				if (nStatus == 0)
				{
					VaultUserSecurityRights vusr = new VaultUserSecurityRights(retrievingUserID, false);

					try
					{
						VaultServiceAPISystem.GetCurrentTree(vSqlConn, repid, ref vr);
					}
					catch (VaultBuildTreeException e)
					{
						nStatus = e.StatusCode;
					}
					catch (VaultDbException e)
					{
						nStatus = e.StatusCode;
					}

					if (nStatus == 0)
					{
						nStatus = vusr.LoadPermissions(vSqlConn, vr);
					}
					if (nStatus == 0)
					{
						// The read runs inside a transaction. Any non-success status, including a
						// database exception, rolls it back before the connection closes.
						if (vSqlConn.BeginTransaction())
						{
							try
							{
								nStatus = VaultSqlSCC.GetShelveSetDetails(vSqlConn, ssOwnerUserID, repid, strShelveSetName, cbSerializedContents, out ssDetails);

								// Security check.
								if (nStatus == 0)
								{
									ArrayList permissionList = new ArrayList();
									
									// 2. Access control for all items..
									for (int i =0; i < ssDetails.Items.Length; i++)
									{
										ShelvesetItem item  = ssDetails.Items[i];

										if (CheckPermissions(vr, item.RepositoryPath, VaultPermissions.VPERMISSION_READ, vusr) == true)
										{
											permissionList.Add(item);
										}
									}

									ssDetails.ContentsPartiallyBlocked = (permissionList.Count < ssDetails.Items.Length);

									if (permissionList.Count > 0)
									{
										ssDetails.Items = (ShelvesetItem[]) permissionList.ToArray(typeof(ShelvesetItem));
									}
									else
									{
										ssDetails.Items = new ShelvesetItem[0];
									}
								}
							}
							catch (VaultDbException e)
							{
								nStatus = e.StatusCode;
							}
							finally
							{
								if (nStatus == VaultError.VAULT_SUCCESS)
								{
									if (!vSqlConn.CommitTransaction())
									{
										nStatus = 1100;
									}
								}
								else 
								{
									vSqlConn.RollbackTransaction();
								}
								vSqlConn.CloseConn();
							}	
						}
						else
						{
							nStatus = 1105;
						}
					}
				}
				vSqlConn.CloseConn();
			}
			return nStatus;
		}
		#endregion ShelveSet Methods

		#region FindVersions methods

		/// <summary>
		/// Sends one XML entry per request, made of the object ID and the CRC written as a signed
		/// int, to the database lookup. The lookup updates the same requests array in place. A
		/// tree-load failure closes the connection and returns VAULTERR_DB_QUERY.
		/// </summary>
		public static int FindVersionsByCRCs( int nUserID, int nRepID, ref VaultVersionByCRCRequest [] requests)
		{
			int nStatus = VaultError.VAULT_SUCCESS;

			//open conn
			VaultSqlConn sqlConn = null;

			nStatus = VaultServiceAPISystem.GetOpenSqlConn(out sqlConn);
			if (nStatus == VaultError.VAULT_SUCCESS) {
				VaultRepository vRepo = null;

				//check user access
				nStatus = CheckUserRepositoryAccess( sqlConn, nRepID, nUserID, false);
				if( nStatus == VaultError.VAULT_SUCCESS)
				{
					//get the current tree
					try{
						VaultServiceAPISystem.GetCurrentTree( sqlConn, nRepID, ref vRepo);
					}	
					catch( VaultDbException)
					{
						sqlConn.CloseConn();
						nStatus = VaultError.VAULTERR_DB_QUERY;
					}

					catch( VaultBuildTreeException )
					{
						sqlConn.CloseConn();
						nStatus = VaultError.VAULTERR_DB_QUERY;
					}
				}

				if (nStatus == VaultError.VAULT_SUCCESS)
				{
					//build the XML request blob ( already raw )
					StringBuilder sbRequest = new StringBuilder();
					String strXMLOpenRoot = VaultServiceAPISystem.GetResourceString( "SqlXmlOpenRoot");
					String strXMLFindVersionsByCRCs = VaultServiceAPISystem.GetResourceString( "SqlXmlFindVersionsByCRCs");
					String strXMLCloseRoot = VaultServiceAPISystem.GetResourceString( "SqlXmlCloseRoot");

					sbRequest.Append( strXMLOpenRoot);
					foreach( VaultVersionByCRCRequest request in requests){
						sbRequest.AppendFormat( strXMLFindVersionsByCRCs, request.ObjID, (int)request.CRC);
					}
					sbRequest.Append( strXMLCloseRoot);

					//call findversionsbycrcs
					nStatus = VaultSqlSCC.FindVersionsByCRCs(sqlConn, nRepID, sbRequest.ToString(), ref requests);
				}
				// The connection is closed here on every path once it was opened, whether or not
				// the lookup ran.
				sqlConn.CloseConn();
			}
			return nStatus;
		}	
		#endregion
	}
}
