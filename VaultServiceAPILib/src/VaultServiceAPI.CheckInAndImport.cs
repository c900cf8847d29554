using System;
using System.IO;
using System.Web.Services;
using System.Collections;
using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;

namespace VaultServiceAPILib
{
	/// <summary>
	///               ' VaultServiceAPI contains methods for data manipulation
	/// </summary>
	public partial class VaultServiceAPI
	{
		public static int ProcessModifiedFileForCheckin(int nRepID,
		    VaultRequestCheckIn vrc)
		{
			VaultSqlConn conn = null;
			// This code is returned unchanged when no connection could be opened, because none of
			// the work inside the conn check runs.
			int nReturn = 1101;

			// Get a connection to the DB.
			VaultServiceAPISystem.GetOpenSqlConn(out conn);

			if (conn != null)
			{
				try
				{
					string strFullFileName = null;
					string strTargetFileName = null;

					try
					{
						strFullFileName = VaultServiceAPISystem.GetTempFileName(null);
						strTargetFileName = VaultServiceAPISystem.GetTempFileName(null);

						// All three streams use FileMode.Open, so GetTempFileName must already
						// have created the files. strTargetFileName receives the
						// rebuilt target file, not a delta.
						using (System.IO.FileStream fsSourceFullFile = new System.IO.FileStream(strFullFileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
						using (System.IO.FileStream fsUploadedDeltaFile = new System.IO.FileStream(vrc.UploadedFilename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
						using (System.IO.FileStream fsTargetFullFile = new System.IO.FileStream(strTargetFileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
						{

							string workingFolder = VaultServiceAPISystem.GetWorkingFolder();
							VCDiff.VCDiff obj_VCDiff_Process = new VCDiff.VCDiff();
							bool foundDeltaStreamPosition = false;

							// Rebuild the stored version the delta was made against into the first
							// temp file. Seeking back afterwards matters because CreateFullFile
							// leaves the position at the end, and the VCDiff source must be read
							// from the start.
							// A client with no baseline sends ObjVerID 0 and a delta against
							// nothing (the whole file): the source stays empty.
							if (vrc.ObjVerID == 0)
								nReturn = VaultConstants.VERR_OK;
							else
							nReturn = VaultDelta.CreateFullFile(conn, nRepID, vrc.ObjVerID, null, ref foundDeltaStreamPosition, fsSourceFullFile);
							fsSourceFullFile.Seek(0, System.IO.SeekOrigin.Begin);

							if (nReturn == VaultConstants.VERR_OK)
							{
								obj_VCDiff_Process.SetSource(fsSourceFullFile);
								obj_VCDiff_Process.SetDelta(fsUploadedDeltaFile);
								obj_VCDiff_Process.SetTarget(fsTargetFullFile);
								obj_VCDiff_Process.WorkingFolderPath = workingFolder;
								if (obj_VCDiff_Process.Apply())
								{
									// The rebuilt file is accepted only if its CRC equals the
									// checksum the client sent with the checkin. A mismatch means
									// the delta did not reproduce the client's file.
									if (obj_VCDiff_Process.TargetCRC == vrc.FileCRC)
										nReturn = VaultConstants.VERR_OK;
									else
										nReturn = 1505;
								}
								else
								{
									nReturn = 2001;
								}
							}

							if (nReturn == VaultConstants.VERR_OK)
							{
								// Apply left the target stream positioned at its end. It must be
								// rewound so Create reads the whole rebuilt file.
								fsTargetFullFile.Seek(0, System.IO.SeekOrigin.Begin);
								vrc.NewFullDeltaFileName = VaultServiceAPISystem.GetTempFileName(null);
								using (System.IO.FileStream fsTheirNewDeltaFile = new System.IO.FileStream(vrc.NewFullDeltaFileName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
								{
									// No source is set, so the delta built here describes the
									// rebuilt file alone rather than a difference from the stored
									// version. The name NewFullDeltaFileName follows from that.
									obj_VCDiff_Process.SetSource();
									obj_VCDiff_Process.SetDelta(fsTheirNewDeltaFile);
									obj_VCDiff_Process.SetTarget(fsTargetFullFile);
									obj_VCDiff_Process.WorkingFolderPath = workingFolder;
									if (obj_VCDiff_Process.Create())
									{
										nReturn = VaultConstants.VERR_OK;
									}
									else
									{
										nReturn = 2000;
									}
								}

							}
						}
					}
					finally
					{
						// Delete the old file.
						if (strFullFileName != null && System.IO.File.Exists(strFullFileName))
							System.IO.File.Delete(strFullFileName);
						// Both work files are removed on success and on failure. The new delta
						// file is not removed here, because on success the caller reads it through
						// vrc.NewFullDeltaFileName.
						if (strTargetFileName != null && System.IO.File.Exists(strTargetFileName))
							System.IO.File.Delete(strTargetFileName);
					}

				}
				finally
				{
					// Close the connection
					conn.CloseConn();
				}
			}

			// On any failure the partly written delta is deleted and the property is cleared, so
			// the caller never sees a file name for a delta that was not completed.
			if (nReturn != VaultConstants.VERR_OK)
			{
				// Delete the new file.
				if (vrc.NewFullDeltaFileName != null && System.IO.File.Exists(vrc.NewFullDeltaFileName))
				{
					System.IO.File.Delete(vrc.NewFullDeltaFileName);
					vrc.NewFullDeltaFileName = null;
				}
			}

			// The status is stored on the response as well as returned, so both paths report the
			// same code.
			vrc.Response.Status = nReturn;
			return nReturn;
		}


		/// <summary>
		/// Checks that a folder's memory and database copies agree on version, objverid, pin, type
		/// and parent folders. It throws on the first mismatch found, with strPostFix added to the
		/// message.
		/// </summary>
		private static void VerifyTreeSharedOwnerFolders(long nRevID,
			VaultFolder vfMemParent, VaultFolder vfDBParent, string strPostFix)
		{
			if (vfDBParent.Version != vfMemParent.Version)
			{
				throw new Exception(string.Format("VerifyTree:  The memory and database instances of an object did not have the same version number. {0}", strPostFix));
			}

			if (vfDBParent.ObjVerID != vfMemParent.ObjVerID)
			{
				throw new Exception(string.Format("VerifyTree:  The memory and database instances of an object did not have the same objverid. {0}", strPostFix));
			}

			if (vfDBParent.PinFromObjVerID != vfMemParent.PinFromObjVerID)
			{
				throw new Exception(string.Format("VerifyTree:  The memory and database instances of an object were not pinned to the same version. {0}", strPostFix));
			}

			if (vfDBParent.Type != vfMemParent.Type)
			{
				throw new Exception(string.Format("VerifyTree:  The memory and database instances of an object did not have the same type. {0}", strPostFix));
			}

			// Pinned parent ids are compared only as zero versus nonzero, because exact values are
			// not required to match here.
			if ((vfDBParent.PinnedParentObjVerID != 0 && vfMemParent.PinnedParentObjVerID == 0)
				 || (vfDBParent.PinnedParentObjVerID == 0 && vfMemParent.PinnedParentObjVerID != 0))
			{
				throw new Exception(string.Format("VerifyTree:  The memory and database instances of an object did not have the same pinned parent id. {0}", strPostFix));
			}

			// Only the root folder "$" may have no parent folders at this revision.
			if (vfMemParent.GetParentFolders(nRevID) == null && vfMemParent.Name != "$")
			{
				throw new Exception(string.Format("I don't understand how this happened.  ParentFolders is null, but the node wasn't root.{0}", strPostFix));
			}

			// The case where one copy has a parent list and the other has none is rejected first,
			// so the count comparison below only runs when both lists exist.
			if ((vfDBParent.GetParentFolders(nRevID) != null && vfMemParent.GetParentFolders(nRevID) == null)
				 || (vfDBParent.GetParentFolders(nRevID) == null && vfMemParent.GetParentFolders(nRevID) != null))
			{
				throw new Exception(string.Format("VerifyTree:  The owner folder's folder in one share was null, but the other was not. {0}", strPostFix));
			}

			if (vfDBParent.GetParentFolders(nRevID) != null && vfMemParent.GetParentFolders(nRevID) != null
				 && vfDBParent.GetParentFolders(nRevID).Count != vfMemParent.GetParentFolders(nRevID).Count)
			{
				throw new Exception(string.Format("VerifyTree:  The owner folder's folder counts did not match. {0}", strPostFix));
			}
		}

		/// <summary>
		/// Walks the memory and database trees in parallel from the given pair down. It throws on
		/// the first difference, and strPostFix is the path of the parent, empty at the root.
		/// </summary>
		private static void CompareObjectsRecursive(long nRevID,
		    VaultFSObject vfMem, VaultFSObject vfDB, string strPostFix)
		{
			string strPath = "";

			// Calculate the full path of the current object.
			if (strPostFix == "")
			{
				strPath = vfMem.Name;
			}
			else
			{
				strPath = string.Concat(strPostFix, '/', vfMem.Name);
			}

			// A value of -1 in either pin field is treated as a corrupt object in either copy, and
			// is rejected before the two copies are compared.
			if (vfMem.PinnedParentObjVerID == -1)
			{
				throw new Exception("Memory Object had -1 for PinnedFromParentObjVerID " + strPath);
			}

			if (vfMem.PinFromObjVerID == -1)
			{
				throw new Exception("Memory Object had -1 for PinFromObjVerID " + strPath);
			}

			if (vfDB.PinnedParentObjVerID == -1)
			{
				throw new Exception("DB Object had -1 for PinnedFromParentObjVerID " + strPath);
			}

			if (vfDB.PinFromObjVerID == -1)
			{
				throw new Exception("DB Object had -1 for PinFromObjVerID " + strPath);
			}

			if (vfDB.Version != vfMem.Version)
			{
				throw new Exception(string.Format("VerifyTree:  The memory and database instances of an object did not have the same version number. {0}", strPath));
			}

			if (vfDB.ObjVerID != vfMem.ObjVerID)
			{
				throw new Exception(string.Format("VerifyTree:  The memory and database instances of an object did not have the same objverid. {0}", strPath));
			}

			if (vfDB.PinFromObjVerID != vfMem.PinFromObjVerID)
			{
				throw new Exception(string.Format("VerifyTree:  The memory and database instances of an object were not pinned to the same version. {0}", strPath));
			}

			if (vfDB.Type != vfMem.Type)
			{
				throw new Exception(string.Format("VerifyTree:  The memory and database instances of an object did not have the same type. {0}", strPath));

			}

			// As with the shared-owner check, pinned parents need only agree on whether they are
			// zero.
			if ((vfDB.PinnedParentObjVerID != 0 && vfMem.PinnedParentObjVerID == 0)
				 || (vfDB.PinnedParentObjVerID == 0 && vfMem.PinnedParentObjVerID != 0))
			{
				throw new Exception(string.Format("VerifyTree:  The memory and database instances of an object did not have the same pinned parent id. {0}", strPath));
			}

			// The casts are valid because the types were already required to be equal above, so a
			// memory folder implies a database folder.
			if (vfMem.IsFolder())
			{
				VaultFolder vfMemCur = (VaultFolder)(vfMem);
				VaultFolder vfDBCur = (VaultFolder)(vfDB);

				// Verify that folder contents are correct
				VerifyThatParentListContainsCorrectEntries(nRevID, vfMemCur, strPath);
				// Both copies are checked, so an orphan is reported whichever side holds it.
				VerifyThatParentListContainsCorrectEntries(nRevID, vfDBCur, strPath);

				if ((vfDBCur.GetParentFolders(nRevID) != null && vfMemCur.GetParentFolders(nRevID) == null)
					 || (vfDBCur.GetParentFolders(nRevID) == null && vfMemCur.GetParentFolders(nRevID) != null))
				{
					throw new Exception(string.Format("VerifyTree:  The owner folder's folder in one share was null, but the other was not. {0}", strPath));
				}


				if (vfDBCur.GetParentFolders(nRevID) != null && vfMemCur.GetParentFolders(nRevID) != null
					 && vfDBCur.GetParentFolders(nRevID).Count != vfMemCur.GetParentFolders(nRevID).Count)
				{
					// The parent lists are dumped into the message to show which parents differ
					// when the counts disagree.
					VaultFolders vfs = null;
					System.Text.StringBuilder sbMemParents = new System.Text.StringBuilder();
					System.Text.StringBuilder sbDBParents = new System.Text.StringBuilder();

					vfs = vfMemCur.GetParentFolders(nRevID);
					if (vfs != null)
					{
						foreach (VaultFolder vf in vfs)
						{
							sbMemParents.AppendLine(string.Format("Parent name: {0} version: {1} hashCode: {2} objverid: {3} txDate: {4}",
															 vf.Name,
															 vf.Version,
															 vf.GetHashCode(),
															 vf.ObjVerID,
															 vf.TxDate));
						}
					}

					vfs = vfDBCur.GetParentFolders(nRevID);
					if (vfs != null)
					{
						foreach (VaultFolder vf in vfs)
						{
							sbDBParents.AppendLine(string.Format("Parent name: {0} version: {1} hashCode: {2} objverid: {3} txDate: {4}",
															 vf.Name,
															 vf.Version,
															 vf.GetHashCode(),
															 vf.ObjVerID,
															 vf.TxDate));
						}
					}

					throw new Exception(string.Format("VerifyTree:  The owner folder's folder counts did not match. {0}\nMemory:\n{1}\nDB:\n{2}", strPath, sbMemParents, sbDBParents));
				}

				// Entries are compared only when both copies have an entry table. If either table
				// is null, the children are not checked.
				if (vfMemCur.FolderEntries != null && vfDBCur.FolderEntries != null)
				{
					if (vfMemCur.FolderEntries.Count != vfDBCur.FolderEntries.Count)
					{
						throw new Exception(string.Format("VerifyTree:  The owner folder's entry counts did not match. {0}", strPath));
					}
					else
					{
						bool bFound = false;
						// Children are paired by ID rather than by position, because the order of
						// the two entry tables may differ. Each match recurses with this folder's
						// path as the new prefix.
						foreach (VaultFSObject vfMemChild in vfMemCur.FolderEntries.Values)
						{
							bFound = false;
							foreach (VaultFSObject vfDBChild in vfDBCur.FolderEntries.Values)
							{

								if (vfMemChild.ID == vfDBChild.ID)
								{
									bFound = true;
									// Recurse down and check sub items.
									CompareObjectsRecursive(nRevID, vfMemChild, vfDBChild, strPath);
									break;
								}
							}
							if (!bFound)
							{
								throw new Exception(string.Format("VerifyTree:  The memory copy of the tree contained an item which was not in the DB. {0}", strPath));
							}
						}
					}

				}

			}
		}

		/// <summary>
		/// This function verifies that for each item in the tree, 
		/// if the parent is a shared folder, then the item is listed
		/// in the parents folder entry list.
		/// </summary>
		private static void VerifyThatParentListContainsCorrectEntries(long nRevID, VaultFolder vfCheckMe, string strPostFix)
		{
			// Unlike CompareObjectsRecursive, the name is not appended here, because callers pass
			// a path that already ends with this folder.
			string strPath = "";

			// Calculate the full path of the current object.
			if (strPostFix == "")
			{
				strPath = vfCheckMe.Name;
			}
			else
			{
				strPath = strPostFix;
			}


			VaultFolders vfParents = vfCheckMe.GetParentFolders(nRevID);

			if (vfParents != null)
			{
				bool foundMe = false;
				foreach (VaultFolder vfParent in vfParents)
				{
					VaultFSObject vfMeInParent = vfParent.GetFolderEntry(vfCheckMe.ID);
					if (!ReferenceEquals(vfCheckMe, vfMeInParent))
					{
						foundMe = true;
						break;
					}
				}
				// Before throwing, the object, each parent and the entry each parent holds for
				// this ID are logged, so the log shows which instance differs.
				if (foundMe)
				{
					VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, string.Format("Me name: {0} version: {1} hashCode: {2} objverid: {3} txDate: {4}",
															 vfCheckMe.Name,
															 vfCheckMe.Version,
															 vfCheckMe.GetHashCode(),
															 vfCheckMe.ObjVerID,
															 vfCheckMe.TxDate));
					foreach (VaultFolder vfParent in vfParents)
					{
						if (vfParent != null)
						{
							VaultFSObject vfMeInParent = vfParent.GetFolderEntry(vfCheckMe.ID);
							VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, string.Format("Parent name: {0} version: {1} hashCode: {2} objverid: {3} txDate: {4}",
															 vfParent.Name,
															 vfParent.Version,
															 vfParent.GetHashCode(),
															 vfParent.ObjVerID,
															 vfParent.TxDate));
							if (vfMeInParent != null)
							{
								VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, string.Format("MeInParent name: {0} version: {1} hashCode: {2} objverid: {3} txDate: {4}",
																vfMeInParent.Name,
																vfMeInParent.Version,
																vfMeInParent.GetHashCode(),
																vfMeInParent.ObjVerID,
																vfMeInParent.TxDate));
							}
							else
							{
								VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, "vfMeInParent is null.");
							}

						}
						else
						{
							VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, "vfParent is null.");
						}
					}
					throw new Exception(string.Format("VerifyTree:  The item is an orphan. {0}", strPath));

				}

			}
		}

      /// <summary>
      ///     List all our external sources
      /// </summary>
      ///
      /// <param name="sources">                the list of external sources </param>
      ///
      /// <returns>
      ///     The error code
      /// </returns>
      ///
      ///-------------------------------------------------------------------------------------------------

      public static int ListExternalSources(out VaultExternalSource[] sources ) {
         VaultSqlConn conn = null;
         int ret = VaultServiceAPISystem.GetOpenSqlConn(out conn);
         // sources stays null when no connection is available.
         sources = null;

         if (ret == VaultConstants.VERR_OK) {
            try {
               ret = VaultSqlSystem.ListExternalSources(conn, out sources);
            } catch (VaultDbException e) {
               ret = e.StatusCode;
            }
            conn.CloseConn();
         }

         return ret;
      }

      ///-------------------------------------------------------------------------------------------------
      /// <summary>      Add or update an external source </summary>
      ///
      /// <param name="source">   [in,out] source </param>
      ///
      /// <returns>   The error code. </returns>
      ///-------------------------------------------------------------------------------------------------

      public static int AddOrEditExternalSource( ref VaultExternalSource source ) {
         VaultSqlConn conn = null;
         int ret = VaultServiceAPISystem.GetOpenSqlConn(out conn);

         // Add or edit our repository
         if (ret == VaultConstants.VERR_OK) {
            try {
               ret = VaultSqlSystem.AddOrEditExternalSource(conn, source);
               if (ret == VaultConstants.VERR_OK) {
                  VaultExternalSource[]    sources = null;
                  // The list is reloaded so the caller gets the stored record, including values
                  // the database filled in. The loop runs from the end and keeps assigning
                  // matches, so the match with the lowest index wins when paths repeat.
                  ListExternalSources(out sources);
                  if (sources != null) {
                     for (int i = sources.Length - 1; i >= 0; --i) {
                        if (sources[i].Path == source.Path) {
                           source = sources[i];
                        }
                     }
                  }
               }
            } catch (VaultDbException e) {
               ret = e.StatusCode;
            }
            conn.CloseConn();

         }

         return ret;
      }


      /// <summary>
      ///     Add import run.
      /// </summary>
      ///
      /// <param name="userid">            Identifier for the user </param>
      /// <param name="repid">             Identifier for the repo </param>
      /// <param name="externid">          The external identifier </param>
      /// <param name="importTime">        The import time </param>
      /// <param name="srcsafeImportRoot"> The source safe import root </param>
      /// <param name="vaultDestinationPath">      The vault destination path </param>
      /// <param name="importRunID">       [in,out] The importRun identifier </param>
      ///
      /// <returns>
      ///     The error code.
      /// </returns>
      ///
      ///-------------------------------------------------------------------------------------------------

      public static int AddImportRun( int userid, int repid, int externid, VaultDateTime importTime, string srcsafeImportRoot, string vaultDestinationPath, ref int importRunID ) {
         VaultSqlConn conn = null;
         int ret = VaultServiceAPISystem.GetOpenSqlConn( out conn );
         if (ret == VaultConstants.VERR_OK) {
            try {
               ret = VaultSqlSystem.AddImportRun( conn, userid, repid, externid, importTime, srcsafeImportRoot, vaultDestinationPath, ref importRunID );
            } catch (VaultDbException e) {
               ret = e.StatusCode;
            }
            conn.CloseConn();
         }

         return ret;
      }

      /// <summary>
      ///     Gets external properties.
      /// </summary>
      ///
      /// <param name="nRepID">       The repo identifier </param>
      /// <param name="nUserID">      Identifier for the user </param>
      /// <param name="path">         Full pathname of the file </param>
      /// <param name="externInfo">   [out] information describing the external </param>
      ///
      ///-------------------------------------------------------------------------------------------------

      public static int GetExternalProperties( int nRepID, int nUserID, string path, out VaultItemExternInfo externInfo ) {
         VaultSqlConn conn = null;
         externInfo = null;
         int ret = VaultServiceAPISystem.GetOpenSqlConn( out conn );
         if (ret == VaultConstants.VERR_OK) {
            try {
               ret = CheckUserRepositoryAccess( conn, nRepID, nUserID, false );
               if (ret == VaultConstants.VERR_OK) {
                  VaultRepository curTree = null;
                  try {
                     // If the tree cannot be built, curTree stays null. ret is then still the OK
                     // code from the access check, and externInfo stays null.
                     VaultServiceAPISystem.GetCurrentTree(conn, nRepID, ref curTree);
                  } catch (VaultBuildTreeException) {
                     curTree = null;
                  } catch (VaultDbException) {
                     curTree = null;
                  }
                  if (curTree != null) {
                     VaultUserSecurityRights user = new VaultUserSecurityRights(nUserID, true);

                     // Load the permissions for the document.
                     ret = user.LoadPermissions(conn, curTree);

                     // There were no problems loading the permissions for the file (prereq), so
                     // check that the right of "Read" is granted.
                     if (ret == VaultConstants.VERR_OK) {
                        // Check the permissions for the rights.
                        if (!CheckPermissions(curTree, path, 1u, user)) {
                           // Returning from inside try still runs the finally block, so the
                           // connection is closed.
                           return (1009);
                        }

                        VaultFSObjects objs = new VaultFSObjects( );
                        int start = 0;
                        ret = curTree.GetObjectsByPath( path, out objs, out start );
                        if ( ret == VaultConstants.VERR_OK ) {
                           try {
                              // The last object in the path list is the item itself; the earlier
                              // objects are its parent folders.
                              ret = VaultSqlSCC.GetExternalProperties( conn, objs[objs.Count-1].ID, out externInfo );
                           } catch (VaultDbException e) {
                              ret = e.StatusCode;
                           }
                        }
                     }
                  }
               }
            } finally {
               conn.CloseConn();
            }
         }

         return ret;
      }

      /// <summary>
      ///     Query external history.
      /// </summary>
      ///
      /// <param name="nRepID">           The repo identifier </param>
      /// <param name="nUserID">          Identifier for the user </param>
      /// <param name="path">             Full pathname of the file </param>
      /// <param name="historyResults">   [out] The history results </param>
      ///
      ///-------------------------------------------------------------------------------------------------

      public static int QueryExternalHistory( int nRepID, int nUserID, string path, out VaultExternalHistoryItem[] historyResults ) {
         VaultSqlConn conn = null;
         VaultItemExternInfo externInfo = new VaultItemExternInfo();
         // Callers get an empty array, never null, when no history is found.
         historyResults = new VaultExternalHistoryItem[0];
         int ret = VaultServiceAPISystem.GetOpenSqlConn(out conn);
         if (ret == VaultConstants.VERR_OK) {
            try {
               // Check if the user has some kind of repo access (read will do).
               ret = CheckUserRepositoryAccess(conn, nRepID, nUserID, false);
               if (ret == VaultConstants.VERR_OK) {
                  VaultRepository curTree = null;
                  try {
                     VaultServiceAPISystem.GetCurrentTree(conn, nRepID, ref curTree);
                  } catch (VaultBuildTreeException) {
                     curTree = null;
                  } catch (VaultDbException) {
                     curTree = null;
                  }

                  // If we got a tree, check the user's access and grab the history.
                  if (curTree != null) {
                     VaultUserSecurityRights user = new VaultUserSecurityRights(nUserID, true);

                     // Load the permissions for the document.
                     ret = user.LoadPermissions(conn, curTree);

                     // There were no problems loading the permissions for the file (prereq), so
                     // check that the right of "Read" is granted.
                     if (ret == VaultConstants.VERR_OK) {
                        // Check the permissions for the rights.
                        if (!CheckPermissions(curTree, path, 1u, user)) {
                           return (1009);
                        }

                        VaultFSObjects objs = new VaultFSObjects();
                        int start = 0;
                        ret = curTree.GetObjectsByPath(path, out objs, out start);
                        if (ret == VaultConstants.VERR_OK) {
                           try {
                              ret = VaultSqlSCC.GetExternalProperties(conn, objs[objs.Count - 1].ID, out externInfo);
                           } catch (VaultDbException e) {
                              ret = e.StatusCode;
                           }
                           // Only sources of ExternType 1 with a nonempty path are queried.
                           if (ret == VaultConstants.VERR_OK && externInfo.ExternType != 0 && externInfo.ExternPath != "" && externInfo.ExternType == 1) {
                              VaultExternalSource[]    sources = null;
                              ret = VaultSqlSystem.ListExternalSources(conn, out sources );
                              VSSOperations    ops = new VSSOperations();
                              try {
                                 // Only the first source whose ExternalID matches is opened, and
                                 // the loop stops after reading its history.
                                 foreach (VaultExternalSource source in sources) {
                                    if ( source.ExternalID == externInfo.ExternID ) {
                                       if (source.ImpersonatedUser != null && source.ImpersonatedUser != string.Empty) {
                                          ops.ImpersonationUser = source.ImpersonatedUser;
                                          ops.ImpersonatedPassword = source.ImpersonatedPassword;
                                          ops.DoImpersonation = true;
                                       }
                                       ops.ConnectToVSSDatabase( source.Path, source.Username, source.Password );
                                       historyResults = ops.GetFileHistory( externInfo.ExternPath );
                                       break;
                                    }
                                 }
                              } finally {
                                 if (ops != null)
                                    ((IDisposable)ops).Dispose();
                              }
                           }
                        }
                     }
                  }
               }
            } finally {
               conn.CloseConn();
            }
         }

         return ret;
      }


      /// <summary>
      ///     Handoff the import
      /// </summary>
      ///
      /// <param name="externalID">
      ///     The external identifier into the external table.
      /// </param>
      /// <param name="repid">
      ///     Identifier for the repo.
      /// </param>
      /// <param name="userid">
      ///     Identifier for the user.
      /// </param>
      /// <param name="srcsafeImportRoot">
      ///     The source safe import root (eg,
      ///     $/our_source_directory).
      /// </param>
      /// <param name="vaultDestinationPath">
      ///     The vault destination path (eg,
      ///     $/project/our_destination_directory).
      /// </param>
      /// <param name="message">
      ///     The VSSImportProgressMessage delegate function 
      ///     used  to display details about 
      ///     what is happening during the import
      /// </param>
      /// <param name="error">
      ///     The VSSImportErrorMessage delegate function 
      ///     used  to report errors to the app
      ///     during the import.
      /// </param>
      ///
      ///-------------------------------------------------------------------------------------------------

      public static void RunCannedImport( int externalID, int repid, int userid,
    string srcsafeImportRoot, string vaultDestinationPath,
    VSSImportProgressMessage message, VSSImportErrorMessage error )
      {
         // Get our external 
         VaultExternalSource[]    arrayExternal;
         VaultExternalSource      external = null;
         string   path = null, username = null, password = null;

         VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, "Handoff started.");


         // Find our external record so we can get our repository and other options
         int ret = ListExternalSources(out arrayExternal);

         // Prep our paths
         if (srcsafeImportRoot == "$") {
            // A bare "$" is turned into "$/" so that both roots have the same form as subfolder
            // paths.
            srcsafeImportRoot = "$/";
         }
         if (vaultDestinationPath == "$") {
            vaultDestinationPath = "$/";
         }

         // Find our external record
         if (ret == VaultConstants.VERR_OK) {
            if (arrayExternal != null && arrayExternal.Length > 0 ) {
               foreach (VaultExternalSource source in arrayExternal) {
                  if ( source.ExternalID == externalID ) {
                     external = source;
                     break;
                  }
               }
            }
         }

         // externalID must match a listed source, because its fields are read here without a null
         // check.
         path = external.Path;
         username = external.Username;
         password = external.Password;

         VaultRepositoryOptions  options = new VaultRepositoryOptions();
         options.RepID = repid;
         VaultAdminServiceAPI.ListRepositoryOptions(options);

         VSSOperations    ops = new VSSOperations();
         ops._nRepID = repid;
         ops._nUserID = userid;
         ops.ExternID = external.ExternalID;  // Our external ID math
         ops.RepositoryMergeableFiles = options.MergeableFileExtensions;   // Only verify that the merge extensions are correct.
         ops.ProgressFunc = message;
         ops.ErrorFunc = error;
         if (external.ImpersonatedUser != null && external.ImpersonatedUser != string.Empty) {
            ops.ImpersonationUser = external.ImpersonatedUser;
            ops.ImpersonatedPassword = external.ImpersonatedPassword;
            ops.DoImpersonation = true;
         }

         // Connect to the VSS Database                  
         ops.ConnectToVSSDatabase( path, username, password );

         // Start our handoff
         ArrayList requests = new ArrayList();

         int importRunID = 0;
         // The run id set here is passed to ImportProject to tag the imported items.
         AddImportRun( userid, repid, external.ExternalID, VaultDateTime.Now, srcsafeImportRoot, vaultDestinationPath, ref importRunID );

         // Create a changeset for the deltas.
         ops.ImportProject( srcsafeImportRoot, vaultDestinationPath, false, importRunID, ref requests );

         // Projects are committed first so the folders and files exist before shares, checkins and
         // pins refer to them.
         CommitRequests(userid, repid, requests, message, "Continued from VSS");
         requests.Clear();

         // Create requests for shared folders
         ops.CreateShareChanges( srcsafeImportRoot, vaultDestinationPath, importRunID, ref requests);
         ArrayList checkInRequests = new ArrayList();
         ArrayList shareRequests = new ArrayList();
         // Share-change requests are split three ways. Checkins and shares are held back and
         // committed later, and everything else is committed now.
         foreach (VaultRequestItem req in requests) {
            if (req is VaultRequestCheckIn)
               checkInRequests.Add(req);
            else if (req is VaultRequestShare)
               shareRequests.Add(req);
         }
         foreach (VaultRequestItem req in checkInRequests) {
            requests.Remove(req);
         }
         foreach (VaultRequestItem req in shareRequests) {
            requests.Remove(req);
         }
         CommitRequests(userid, repid, requests, message, "Continued from VSS");

         VaultRepository repCurrent = ReloadRepository(repid);
         // After each commit the tree is reloaded and new ObjVerIDs are mapped to their VSS
         // versions, so the pin requests below can be matched.
         AnalyzePostTX(repCurrent, requests);

         //Make our lifeboat train... Commit some checkins, break the delta chain, and then the rest
         ArrayList requestSmall = new ArrayList();

          if (message != null && checkInRequests.Count > 1)
            message("Committing " + checkInRequests.Count + " checkin requests.  This may take a while.");

         // Each checkin is committed on its own. The next one must be based on the version the
         // previous commit created.
         foreach (VaultRequestItem req in checkInRequests) {
            // The request's ID and ObjVerID are refreshed from the current tree, because earlier
            // commits have replaced the versions the request was built against.
            CorrectCheckinRequest( repid, (VaultRequestCheckIn)req );
            requestSmall.Clear();
            requestSmall.Add(req);
            CommitRequests(userid, repid, requestSmall, message, "Continued from VSS");
            repCurrent = ReloadRepository(repid);
            AnalyzePostTX(repCurrent, requestSmall);
         }

         requests.Clear();
         // Shares are committed after all checkins, so each share sees the full history of its
         // source.
         CommitRequests(userid, repid, shareRequests, message, "Continued from VSS");

         repCurrent = ReloadRepository(repid);
         AnalyzePostTX(repCurrent, shareRequests);
         requests.Clear();

         // Pins are created last, because they refer to versions that exist only after the commits
         // above.
         ops.CreatePinChanges( srcsafeImportRoot, vaultDestinationPath, ref requests );

         // The pin changes have a Vault version on their descriptions.  Vault stores pins
         // by guid, so match up the guids that were hashed into VaultServerAPI.cs with
         // the pin requests.
         repCurrent = ReloadRepository(repid);
         // Each pin request is corrected against the reloaded tree before it is committed.
         foreach (VaultRequestItem request in requests) {
            CorrectPinRequest(userid, repCurrent, (VSSOperations.VaultRequestVSSPin)request);
         }
         
         CommitRequests(userid, repid, requests, message, "Continued from VSS");
         if (message != null)
            message("The Handoff is complete.");
         VaultServiceAPISystem.LogMessage(VaultLogEntryType.Error, "Handoff finished.");
      }

      /// <summary>
      ///     Reload repository.
      /// </summary>
      ///
      /// <param name="repid">    Identifier for the repo </param>
      ///
      /// <returns>
      ///     The new repository.
      /// </returns>
      ///
      ///-------------------------------------------------------------------------------------------------

      private static VaultRepository ReloadRepository(int repid) 
      { 
         VaultRepository repDBcopy = null;
         VaultSqlConn conn = null;
         // Returns null when no connection is available. Tree errors are rethrown after the
         // connection is closed.
         VaultTreeManager treeManager = (VaultTreeManager) VaultServiceBase.ApplicationState.Instance["TreeManager"];

            // Get a connection to the database, validate the user.
         int nReturn = VaultServiceAPISystem.GetOpenSqlConn(out conn);

         if (nReturn == VaultConstants.VERR_OK)
         {

            try
            {
               treeManager.GetCurrentTree(conn, repid, out repDBcopy);
               conn.CloseConn();
            }
            catch (VaultBuildTreeException)
            {
               conn.CloseConn();
               throw;
            }
            catch (VaultDbException)
            {
               conn.CloseConn();
               throw;
            }
            return repDBcopy;

         }
         else
            return null;
    
      }

      /// <summary>
      ///     Analyse post TX.
      /// </summary>
      ///
      /// <param name="repCurrent">     Current repository. </param>
      /// <param name="requests">       The requests. </param>
      ///
      ///-------------------------------------------------------------------------------------------------

      private static void AnalyzePostTX( VaultRepository repCurrent, ArrayList requests ) {
         // Records, for each request that resolves to an item and carries a nonzero VSS version,
         // the item's current ObjVerID mapped to that version. Requests whose path does not
         // resolve are skipped.
         int ret = 1;


         if ( repCurrent != null ) {
            VaultFSObjects    objs = null;
            int start = 0;
            foreach (VaultRequestItem request in requests) {
               ret = repCurrent.GetObjectsByPath(request.ItemPath, out objs, out start);
               if (ret == VaultConstants.VERR_OK) {
                  int vss = 0;
                  if ( request is VSSOperations.VaultRequestVSSAddFile ) {
                     vss = ((VSSOperations.VaultRequestVSSAddFile)request).VSSVersion;
                  } else if (request is VSSOperations.VaultRequestVSSCheckIn) {
                     vss = ((VSSOperations.VaultRequestVSSCheckIn)request).VSSVersion;
                  } else if (request is VSSOperations.VaultRequestVSSPin) {
                     vss = ((VSSOperations.VaultRequestVSSPin)request).VSSVersion;
                  }

                  // The last object in the path list is the item named by the request.
                  VaultFSObject   file = objs[ objs.Count - 1 ];
                  if ( vss != 0 )
                     hashTableForPins[file.ObjVerID] = vss;
               }
            }
         }

      }

      /// <summary>
      ///     Corrects the checkin request.
      /// </summary>
      ///
      /// <param name="nRepID">     The repo identifier </param>
      /// <param name="request">    The request </param>
      ///
      ///-------------------------------------------------------------------------------------------------

      private static void CorrectCheckinRequest( int nRepID, VaultRequestCheckIn request ) {
         VaultRepository repDBcopy = null;
         VaultSqlConn conn = null;
         VaultTreeManager treeManager = (VaultTreeManager) VaultServiceBase.ApplicationState.Instance["TreeManager"];

         // Get a connection to the database, validate the user.
         int ret = VaultServiceAPISystem.GetOpenSqlConn(out conn);

         if (ret == VaultConstants.VERR_OK)
         {

            try
            {
               treeManager.GetCurrentTree(conn, nRepID, out repDBcopy);
               conn.CloseConn();
            }
            catch (VaultBuildTreeException)
            {
               conn.CloseConn();
               throw;
            }
            catch (VaultDbException)
            {
               conn.CloseConn();
               throw;
            }

         }

         // If no connection or no tree was obtained, the request is left unchanged. Its ID and
         // ObjVerID are updated only when the path resolves.
         if ( repDBcopy != null ) {
            VaultFSObjects    objs = null;
            int start = 0;
            ret = repDBcopy.GetObjectsByPath( request.ItemPath, out objs, out start );
            if ( ret == VaultConstants.VERR_OK ) {
               VaultFSObject   file = objs[objs.Count-1];
               request.ID = file.ID;
               request.ObjVerID = file.ObjVerID;
            }
         }
      }
	}
}
