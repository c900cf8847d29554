namespace VaultFolderExportImport
{
	public partial class frmExport : VaultClientUILib.FormShiftQuery
	{
		/// <summary>
		/// Picks the summary item matching a change. The order is: a lone item, then an exact path
		/// match for "$" paths, then the first match under the preferred object path, then the
		/// shortest-path match. Returns null when nothing qualifies.
		/// </summary>
		private VaultRepositoryDeltaSummaryItem PickDeltaSummaryItem(System.Collections.ArrayList alSummaryItems, string strItemPath,
			int nChange, PinStatus ps, long nObjVerID, string strPrefObjPath, string strPrefObjPathWithSlash)
		{
			VaultLib.SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + " " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " started.");

			VaultRepositoryDeltaSummaryItem vrdsiToReturn = null;
			VaultRepositoryDeltaSummaryItem vrdsiToReturnFallback = null;
			int nShortestDeltaPath = System.Int32.MaxValue;

            // If there is just one summary item, return it, as it's trivial what we'll return:
            //
            if (alSummaryItems.Count == 1)
            {
                // A single item is returned without checking change type, object version or pin
                // status.
                vrdsiToReturn = (VaultRepositoryDeltaSummaryItem)alSummaryItems[0];
            }
            // Else if strItemPath was specified, and it starts with "$", we can trivially calculate it:
            //
            else
            {
                // The exact path shortcut applies only to paths starting with "$". The comparison
                // ignores case.
                if (strItemPath != null && strItemPath.Length > 0 && strItemPath[0] == '$')
                {
                    // Iterate the item list to see which we'll return:
                    //
                    foreach (VaultRepositoryDeltaSummaryItem vrdsi in alSummaryItems)
                    {
                        // If we get a path match and the change type matches, return it:
                        //
                        if (System.String.Compare(vrdsi.Path, strItemPath, true) == 0)
                        {
                            if (vrdsi.DeltaNode.Change == nChange || // Or simply change types match, or
                                nChange != 2)  // this is not a path change, i.e., name or dir or both, return the item.
                            {
                                vrdsiToReturn = vrdsi;
                                break;
                            }
                        }
                    }
                }
            }

            // Not simple case, determine what to return - iterate the item list to see which we'll return:
            //
            if (vrdsiToReturn == null)
            {
                foreach (VaultRepositoryDeltaSummaryItem vrdsi in alSummaryItems)
                {
                    bool bItemMatches = (vrdsi.DeltaNode.Change == nChange ||      // Change type matches
                        (nChange == 5 && vrdsi.DeltaNode.Change == 4) ||
                        ((nChange == 5 || nChange == 4) && vrdsi.DeltaNode.Change == 1));

                    // No change type match - compare the object version ID, if one was specified:
                    //
					if (bItemMatches == false)
					{
                        // -1 means no object version was given. The overload below passes it, so
                        // every item passes this test.
                        if (nObjVerID == -1)    // No object version ID matching, set to true:
                        {
                            bItemMatches = true;
                        }
                        else if (vrdsi.DeltaNode.Change == 5 || vrdsi.DeltaNode.Change == 4)
                        {
                            // The item's current version is looked up in the export repository
                            // tree, not in the delta itself.
                            VaultClientOperationsLib.VaultClientTreeObject vfToCompare = _vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath(
                                vrdsi.ObjPath);

                            // If this is null, the item is no longer in the tree, which counts as a match:
                            bItemMatches = (vfToCompare == null || vfToCompare.ObjVerID == nObjVerID);
                        }
                        else
                        {
                            bItemMatches = (nObjVerID == vrdsi.DeltaNode.ObjVerID);
                        }
					}

                    // Do the real transaction identification stuff now:
                    //
                    if (bItemMatches == true)
                    {
                        // The preferred object path is honoured only while processing a
                        // transaction. The prefix with a trailing slash stops a sibling like
                        // ".../12" from matching ".../1".
                        if (_esCurrentState == ExportState.ProcessTransaction)
                        {
                            if (vrdsi.ObjPath.StartsWith(strPrefObjPathWithSlash) ||
                                vrdsi.ObjPath == strPrefObjPath)
                            {
                                // Peculiarity here - if we're processing a transaction AND found a matching object,
                                // return it immediately - no need to look for additional matching items:
                                //
                                vrdsiToReturn = vrdsi;
                            }
                        }

                        if (vrdsiToReturn == null)   // No preferred returned item, let's get a shortest path matching item:
                        {
                            // Check the shortest path matching PinStatus to see if we should continue - we need to match the
                            // pin status, if specified:
                            //
                            bool bPinStatusIsGood = (ps == PinStatus.DontCare || 
                                                     (ps == PinStatus.Unpinned && vrdsi.IsDeltaNodePinnable() == true) ||
                                                     (ps != PinStatus.Unpinned && vrdsi.IsDeltaNodePinnable() == false));

                            // Do the real shortest path stuff now: save the item if the value represents the shortest path found
                            // so far & the pinstatus matching (which we don't need to save if we just got a vrdsiToReturn):
                            //
                            if (bPinStatusIsGood)
                            {
                                if (vrdsiToReturnFallback == null)
                                {
                                    vrdsiToReturnFallback = vrdsi;
                                    // The first qualifying item seeds the fallback. Later items
                                    // replace it only when strictly shorter, so on equal lengths
                                    // the earliest wins. For example, lengths 10, 8, 8 keep the
                                    // first 8.
                                    nShortestDeltaPath = vrdsi.Path.Length;
                                }
                                else if (vrdsi.Path.Length < nShortestDeltaPath)
                                {
                                    vrdsiToReturnFallback = vrdsi;
                                    nShortestDeltaPath = vrdsi.Path.Length;
                                }
                            }
                        }
                    }

                    // We need outer loop break if we've found what we're looking for:
                    //
                    if (vrdsiToReturn != null)
                        break;
                }

                // Got nada - assign the fallback thing, the shortest path thing, to simulate our original
                // path minimization algorithm:
                //
                if (vrdsiToReturn == null)
                    vrdsiToReturn = vrdsiToReturnFallback;
            }

			VaultLib.SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + " " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " finished.");

			return vrdsiToReturn;
		}
        /// <summary>
        /// Same as the full overload, without object version matching.
        /// </summary>
        private VaultRepositoryDeltaSummaryItem PickDeltaSummaryItem(System.Collections.ArrayList alSummaryItems, string strItemPath,
	        int nChange, PinStatus ps, string strPrefObjPath, string strPrefObjPathWithSlash)
        {
            return PickDeltaSummaryItem(alSummaryItems, strItemPath, nChange, ps, -1, strPrefObjPath, strPrefObjPathWithSlash);
        }
        
        /// <summary>
        /// Returns the match with the fewest slashes in its object path, taken only from items
        /// under the main export folder. An empty list gives null.
        /// </summary>
        private VaultRepositoryDeltaSummaryItem PickDeltaSummaryItem(System.Collections.ArrayList alSummaryItems,
	        long nObjVerID, int nChangeType, int nDeltaObjectType)
        {
			VaultRepositoryDeltaSummaryItem vrdsiFound = null;
			int nNumPathSlashes = System.Int32.MaxValue;

            // If there are any summary items to look through, look for an exact thing, if one doesn't exist, return null:
            //
            if (alSummaryItems.Count > 0)
            {
                // Iterate the item list to see which we'll return:
                //
                foreach (VaultRepositoryDeltaSummaryItem vrdsi in alSummaryItems)
                {
                    if (vrdsi.DeltaNode.ObjVerID == nObjVerID &&
                        vrdsi.DeltaNode.Change == nChangeType &&
                        VaultLib.RepositoryPath.IsAncestorOf(_strMainFolderObjPathWithSlash, vrdsi.ObjPath))
                    {
                        // A type below Folder disables the file/folder type check.
                        if (nDeltaObjectType < (int)VaultLib.DeltaObjectType.Folder ||
                            (nDeltaObjectType == (int)VaultLib.DeltaObjectType.File && vrdsi.DeltaNode is VaultLib.VaultFileDelta) ||
                            (nDeltaObjectType == (int)VaultLib.DeltaObjectType.Folder && vrdsi.DeltaNode is VaultLib.VaultFolderDelta))
                        {
                            int nSlashCount = VaultLib.RepositoryPath.GetPathDepthBySlashes(vrdsi.ObjPath);
                            // Strictly fewer is required, so on a tie the first item found is
                            // kept.
                            if (nSlashCount < nNumPathSlashes)
                            {
                                vrdsiFound = vrdsi;
                                nNumPathSlashes = nSlashCount;
                            }
                        }
                    }
                }
            }

            return vrdsiFound;
        }
		/// <summary>
		/// The check includes vcf itself, then walks up through the parents until null. A null
		/// start gives false.
		/// </summary>
		private bool FoundMatchingParentForMove(VaultClientOperationsLib.VaultClientFolder vcf, System.Collections.Specialized.HybridDictionary hd)
		{
			bool bFoundMatchInCollection = false;

			if (vcf != null)
			{
				bFoundMatchInCollection = hd.Contains(vcf.ID);
				if (bFoundMatchInCollection == false)	// Recurse if we don't find the item ID:
				{
					bFoundMatchInCollection = FoundMatchingParentForMove(vcf.Parent, hd);
				}
			}

			return bFoundMatchInCollection;
		}
		/// <summary>
		/// The check includes the object itself and then searches its whole subtree. Files are
		/// checked directly; folders are checked and then searched in turn.
		/// </summary>
		private bool FoundMatchingSubItemsForMove(VaultClientOperationsLib.VaultClientTreeObject to, System.Collections.Specialized.HybridDictionary hd)
		{
			bool bFoundMatchInCollection = false;

			if (to != null)
			{
				bFoundMatchInCollection = hd.Contains(to.ID);
				if (bFoundMatchInCollection == false)	// Recurse if we don't find the item ID:
				{
					if (to is VaultClientOperationsLib.VaultClientFolder)
					{
						VaultClientOperationsLib.VaultClientFolder vcf = (VaultClientOperationsLib.VaultClientFolder)to;

						// Iterate through the files and try to find a match:
						//
						if (vcf.Files != null && vcf.Files.Count > 0)
						{
							foreach (VaultClientOperationsLib.VaultClientFile vcfile in vcf.Files)
							{
								if (hd.Contains(vcfile.ID))
								{
									bFoundMatchInCollection = true;
									break;
								}
							}
						}

						// Iterate through the folders and recurse to see if the item ID is found:
						//
						if (bFoundMatchInCollection == false && vcf.Folders != null && vcf.Folders.Count > 0)
						{
							foreach (VaultClientOperationsLib.VaultClientFolder sf in vcf.Folders)
							{
								// A folder whose own ID matches ends the search without descending
								// into it.
								if (hd.Contains(sf.ID) == false)	// Don't recurse if we find item ID, get out of foreach loop.
									bFoundMatchInCollection = FoundMatchingSubItemsForMove(sf, hd);
								else
									bFoundMatchInCollection = true;

								if (bFoundMatchInCollection == true)
									break;
							}
						}
					}
				}
			}

			return bFoundMatchInCollection;
		}
		/// <summary>
		/// Adds the object and, for a folder, everything below it to the collection.
		/// </summary>
		private void AddSubItemsForMove(VaultClientOperationsLib.VaultClientTreeObject to, System.Collections.Specialized.HybridDictionary hd)
		{
			hd[to.ID] = to.ID;
			if (to is VaultClientOperationsLib.VaultClientFolder)
			{
				foreach (VaultClientOperationsLib.VaultClientFile vcfile in ((VaultClientOperationsLib.VaultClientFolder)to).Files)
				{
					hd[vcfile.ID] = vcfile.ID;
				}
				foreach (VaultClientOperationsLib.VaultClientFolder sf in ((VaultClientOperationsLib.VaultClientFolder)to).Folders)
				{
					AddSubItemsForMove(sf, hd);
				}
			}
		}
		private void CreateAddChangeSetItemsFromTreeObject_ProcessTransaction(ChangeSet_Transaction csTx, VaultLib.VaultTxDetailHistoryItem txDetailItem,
			string strParentPath, string strParentObjPath, VaultClientOperationsLib.VaultClientFolder vcf)
		{
			VaultLib.SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + " " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " started.");

			// This runs even when vcf is null.
			CheckObjPathForIndirectParentObjectIDs(strParentObjPath);

			if (vcf != null)
			{
				string strTreePath = VaultLib.RepositoryPath.Combine(strParentPath, vcf.Name);
				string strTreeObjPath = VaultLib.RepositoryPath.Combine(strParentObjPath, vcf.ID.ToString());

				ChangeSetItem_CreateFolder_ImpExp csi_CreateFolder =
					new ChangeSetItem_CreateFolder_ImpExp(txDetailItem.TxItem, txDetailItem.ModDate, vcf.ID, txDetailItem.Comment, null, strTreePath, strTreeObjPath);
				csTx.Add(csi_CreateFolder);

				// Add all files:
				//
				if (vcf.Files != null)
				{
					foreach (VaultClientOperationsLib.VaultClientFile vcfile in vcf.Files)
					{
						ChangeSetItem_AddFile_ImpExp csi_AddFile = new ChangeSetItem_AddFile_ImpExp(txDetailItem.TxItem, txDetailItem.ModDate, vcfile.ID, vcfile.Version, vcfile.ObjVerID, vcfile.FileLength, vcfile.FileCRC,
							txDetailItem.Comment, null, VaultLib.RepositoryPath.Combine(strTreePath, vcfile.Name), VaultLib.RepositoryPath.Combine(strTreeObjPath, vcfile.ID.ToString()));
						csTx.Add(csi_AddFile);
					}
				}

				// Add all folders and contained items:
				//
				if (vcf.Folders != null)
				{
					foreach (VaultClientOperationsLib.VaultClientFolder vf in vcf.Folders)
					{
						// Recursion gives depth-first order, with each folder created before its
						// files and subfolders.
						CreateAddChangeSetItemsFromTreeObject_ProcessTransaction(csTx, txDetailItem, strTreePath, strTreeObjPath, vf);
					}
				}
			}

			VaultLib.SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + " " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " finished.");
		}

		/// <summary>
		/// Returns true when this folder or any descendant produced items. The items land in csTx
		/// in reverse order.
		/// </summary>
		private bool CreateAddChangeSetItemsFromTreeObject_ProcessIndirectFolderTransaction(bool bCreateAddFiles, ChangeSet_Transaction csTx, VaultLib.VaultTxDetailHistoryItem txDetailItem,
			string strParentPath, string strParentObjPath, VaultClientOperationsLib.VaultClientFolder vcf, System.Collections.Specialized.HybridDictionary hdObjectIDsToExport)
		{
			bool bAddedItem = false;
			VaultLib.SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + " " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " started.");

			if (vcf != null)
			{
				string strTreePath = VaultLib.RepositoryPath.Combine(strParentPath, vcf.Name);
				string strTreeObjPath = VaultLib.RepositoryPath.Combine(strParentObjPath, vcf.ID.ToString());
				ChangeSetItem_CreateFolder_ImpExp csi_CreateFolder = null;

				// Iterate through sub items:
				//
				if (vcf.Folders != null)
				{
					foreach (VaultClientOperationsLib.VaultClientFolder svcf in vcf.Folders)
					{
						// Subfolders are visited before this folder is decided. Any added
						// descendant sets bAddedItem, which forces this folder to be created too,
						// so the path to that descendant exists on import.
						bAddedItem |= CreateAddChangeSetItemsFromTreeObject_ProcessIndirectFolderTransaction(bCreateAddFiles, csTx, txDetailItem, strTreePath, strTreeObjPath, svcf, hdObjectIDsToExport);
					}
				}

				// Add folder (and perhaps contained files?):
				//
				if (hdObjectIDsToExport.Contains(vcf.ID) || 
					_hdObjectDeltasToExport.Contains(vcf.ID) ||
				    _hdAllIndirectExportedObjectIDs.Contains(vcf.ID))
				{
					csi_CreateFolder = new ChangeSetItem_CreateFolder_ImpExp(txDetailItem.TxItem, txDetailItem.ModDate, vcf.ID, txDetailItem.Comment, null, strTreePath, strTreeObjPath);

					// Only folders found in an export set check their parent object path. Folders
					// created just as ancestors skip this check.
					CheckObjPathForIndirectParentObjectIDs(strParentObjPath);
					
					bAddedItem = true;
				}
				else if (bAddedItem == true)
				{
					// This folder is not itself exported, but it is created because a descendant
					// was, so the descendant has a parent. Its files are still filtered by
					// _hdObjectDeltasToExport below.
					csi_CreateFolder = new ChangeSetItem_CreateFolder_ImpExp(txDetailItem.TxItem, txDetailItem.ModDate, vcf.ID, txDetailItem.Comment, null, strTreePath, strTreeObjPath);
				}

				if (csi_CreateFolder != null)
				{
					// Add all files:
					//
					if (bCreateAddFiles == true && vcf.Files != null)
					{
						ChangeSetItem_AddFile_ImpExp csi_AddFile = null;
						foreach (VaultClientOperationsLib.VaultClientFile vcfile in vcf.Files)
						{
							if (_hdObjectDeltasToExport.Contains(vcfile.ID))
							{
								csi_AddFile = new ChangeSetItem_AddFile_ImpExp(txDetailItem.TxItem, txDetailItem.ModDate, vcfile.ID, vcfile.Version, vcfile.ObjVerID, vcfile.FileLength, vcfile.FileCRC,
									txDetailItem.Comment, null, VaultLib.RepositoryPath.Combine(strTreePath, vcfile.Name), VaultLib.RepositoryPath.Combine(strTreeObjPath, vcfile.ID.ToString()));
								csTx.Add(csi_AddFile);
							}
						}
					}

					// The folder is added after its files. The caller's Reverse restores
					// parent-before-child order.
					csTx.Add(csi_CreateFolder);
				}
			}

			VaultLib.SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + " " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " finished.");
			return bAddedItem;
		}

		private void CreateAddChangeSetItemsFromTreeObject(bool bCreateAddFiles, ChangeSet_Transaction csTx, VaultLib.VaultTxDetailHistoryItem txDetailItem,
			string strParentPath, string strParentObjPath, VaultClientOperationsLib.VaultClientFolder vcf, System.Collections.Specialized.HybridDictionary hdObjectIDsToExport)
		{
			if (_esCurrentState == ExportState.ProcessTransaction)
			{
				CreateAddChangeSetItemsFromTreeObject_ProcessTransaction(csTx, txDetailItem, strParentPath, strParentObjPath, vcf);
			}
			else
			{
				// This is a separate transaction with the same header, so the items built for this
				// folder can be reversed as a group without reordering whatever csTx already
				// holds.
				ChangeSet_Transaction csTxFolder = new ChangeSet_Transaction(csTx.TxID, csTx.TxUserID, csTx.BeginTx, csTx.EndTx, csTx.Comment);
				if (CreateAddChangeSetItemsFromTreeObject_ProcessIndirectFolderTransaction(bCreateAddFiles, csTxFolder, txDetailItem, 
					strParentPath, strParentObjPath, vcf, hdObjectIDsToExport) == true)
				{
					// The indirect builder adds children first, then this folder's files, and the
					// folder itself last. Reversing puts each folder's creation ahead of its files
					// and subfolders. For example, built [subfolder, file, folder] becomes
					// [folder, file, subfolder].
					csTxFolder.Reverse();
					csTx.AddRange(csTxFolder);
				}
				else
				{
					// Nothing below was added, but the folder is still created on its own. When
					// vcf is null, nothing is added at all.
					if (vcf != null)
					{
						string strTreePath = VaultLib.RepositoryPath.Combine(strParentPath, vcf.Name);
						string strTreeObjPath = VaultLib.RepositoryPath.Combine(strParentObjPath, vcf.ID.ToString());

						// Add folder only - it's indirectly referenced or needed for the CRUD process to work
                        ChangeSetItem_CreateFolder_ImpExp ccsi = new ChangeSetItem_CreateFolder_ImpExp(
                            txDetailItem.TxItem, txDetailItem.ModDate, vcf.ID, txDetailItem.Comment, null, strTreePath, strTreeObjPath);
						csTx.Add(ccsi);
					}
				}
			}
		}

		/// <summary>
		/// Always returns true when it returns. A write failure propagates instead of returning
		/// false.
		/// </summary>
		private bool WriteChangeSetTransactionToTempFile(System.IO.BinaryWriter bw, ChangeSet_Transaction csTx)
		{
			bool bWroteItems = false;

			VaultLib.SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + " " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " started.");

			try
			{
				long nStartPos = bw.BaseStream.Position;
				csTx.WriteImportExport(bw, true);

				// The length is written after the transaction body, not before it, and counts only
				// the body bytes, not the 4-byte length itself. A body of 120 bytes writes 120, so
				// the stream grows by 124. A reader has to take the trailing int to step back over
				// the body. The cast to int truncates bodies of 2 GB or more.
				bw.Write((int)(bw.BaseStream.Position - nStartPos));

				bWroteItems = true;
			}
			catch (System.Exception)
			{
				throw;
			}

			VaultLib.SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + " " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " finished.");

			return bWroteItems;
		}

		private void WriteTxUsersToExportFile()
		{
			VaultLib.SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + " " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " started.");

			try
			{
				System.IO.BinaryWriter bw = _fsbrwExportFile.GetBinaryWriter();
				// The count is written first, then one int key and one string value per user. The
				// reader must use the same order. A key that is not an int, or a value that is not
				// a string, throws an invalid cast partway through the write.
				bw.Write(_hdTxLblUsers.Count);
				foreach (System.Collections.DictionaryEntry de in _hdTxLblUsers)
				{
					bw.Write((int)de.Key);
					bw.Write((string)de.Value);
				}
			}
			catch
			{
				throw;
			}

			VaultLib.SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + " " + System.Reflection.MethodInfo.GetCurrentMethod().Name + " finished.");
		}
	}

}
