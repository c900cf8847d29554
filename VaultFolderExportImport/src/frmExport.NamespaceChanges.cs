/*
 * Checks and prepares the namespace changes (renames and moves) in one history transaction during
 * export. CheckForUnsupportedNamespaceChanges collects the topmost renamed or moved source paths
 * and rejects, by logging and rethrowing, any other operation in the same transaction that touches
 * a path under them. BuildPathConverter records each rename and move as an old-to-new path pair
 * and then fills the converter's object paths and reverse mappings from the post-transaction tree.
 * UpdateDependentObjectTxID rewrites the per-object version-to-transaction table in
 * _hdObjectOriginalTxIDs so that versions point at the transaction ID just created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using VltLib = VaultLib;
using VltClientLib = VaultClientNetLib;
using VltOpsLib = VaultClientOperationsLib;
using VltUILib = VaultClientUILib;
using VltLogger = VaultLib.SimpleLogger;


namespace VaultFolderExportImport
{
	/// <summary>
	/// Summary description for frmExport.
	/// </summary>
	public partial class frmExport : VltUILib.FormShiftQuery
	{
        #region "Methods"

		/// <summary>
		/// Request type codes compared against VaultTxDetailHistoryItem.RequestType; only the ones
		/// named here are acted on, and any other code passes through both methods untouched.
		/// </summary>
		const int RequestTypeShare = 6;
		const int RequestTypeDelete = 9;
		const int RequestTypeSnapshot = 11;
		const int RequestTypeMove = 12;
		const int RequestTypePin = 13;
		const int RequestTypeUnpin = 14;
		const int RequestTypeRename = 15;
		const int RequestTypeUndelete = 16;
		const int RequestTypeBranch = 20;
		const int RequestTypeBranchAfterShare = 21;
		const int RequestTypePropChange = 22;
		const int RequestTypeRollback = 23;

		/// <summary>
		/// Returns true as soon as any entry in affectedPaths is reported by
		/// RepositoryPath.IsAncestorOf as an ancestor of path; an empty list always gives false.
		/// </summary>
		static bool IsAnAffectedPath(string path, ArrayList affectedPaths)
		{
			foreach (string opPath in affectedPaths)
			{
				if (VltLib.RepositoryPath.IsAncestorOf(opPath, path))
					return true;
			}

			return false;
		}


		/// <summary>
		/// Throws UnsuportedOperationWithinNamespaceChangeException for the first item whose
		/// operation falls under a renamed or moved path, so the caller must stop exporting this
		/// transaction.
		/// </summary>
		static void CheckForUnsupportedNamespaceChanges(VltOpsLib.VaultTxDetail tx)
		{
			// A transaction with zero or one item cannot mix a namespace change with another
			// operation, so there is nothing to check.
			if (tx.Items.Length <= 1)
				return;

			// Holds only topmost paths: after the loop, no entry was added under an entry already
			// present.
			ArrayList affectedPaths = new ArrayList();

			foreach (VltLib.VaultTxDetailHistoryItem item in tx.Items)
			{
				// Only the source path (ItemPath1) of renames and moves defines the affected
				// subtrees.
				if (item.RequestType != RequestTypeRename && item.RequestType != RequestTypeMove)
					continue;
		
				bool found = false;

				for (int i = 0; i < affectedPaths.Count; ++i)
				{
					// The new path is above an existing entry, so it replaces that entry; for
					// example, $/a replaces $/a/b.
					if (VltLib.RepositoryPath.IsAncestorOf(item.ItemPath1, (string)affectedPaths[i]))
					{
						affectedPaths[i] = item.ItemPath1;
						found = true;
						break;
					}
					// An entry already covers the new path, so the list stays unchanged.
					if (VltLib.RepositoryPath.IsAncestorOf((string)affectedPaths[i], item.ItemPath1))
					{
						found = true;
						break;
					}
				}

				if (found)
					continue;

				affectedPaths.Add(item.ItemPath1);
			}

			// No rename or move was found, so no other operation can conflict.
			if (affectedPaths.Count == 0)
				return;

			// Rename and move items have no case in this switch, so the namespace changes
			// themselves never trigger the exception.
			foreach (VltLib.VaultTxDetailHistoryItem item in tx.Items)
			{
				try
				{
					switch(item.RequestType)
					{
						case RequestTypeRollback:
							if (IsAnAffectedPath(item.ItemPath1, affectedPaths))
								throw new UnsuportedOperationWithinNamespaceChangeException("Rollback", item.ItemPath1);
							break;
						case RequestTypePin:
							if (IsAnAffectedPath(item.ItemPath1, affectedPaths))
								throw new UnsuportedOperationWithinNamespaceChangeException("Pin", item.ItemPath1);
							break;
						case RequestTypeUnpin:
							if (IsAnAffectedPath(item.ItemPath1, affectedPaths))
								throw new UnsuportedOperationWithinNamespaceChangeException("Unpin", item.ItemPath1);
							break;
						// Share, branch and snapshot also check their second path, and each path
						// gets its own label in the message.
						case RequestTypeShare:
							if (IsAnAffectedPath(item.ItemPath1, affectedPaths))
								throw new UnsuportedOperationWithinNamespaceChangeException("Share From", item.ItemPath1);
							if (IsAnAffectedPath(item.ItemPath2, affectedPaths))
								throw new UnsuportedOperationWithinNamespaceChangeException("Share To", item.ItemPath2);
							break;
						case RequestTypeBranch:
							if (IsAnAffectedPath(item.ItemPath1, affectedPaths))
								throw new UnsuportedOperationWithinNamespaceChangeException("Branch", item.ItemPath1);
							if (IsAnAffectedPath(item.ItemPath2, affectedPaths))
								throw new UnsuportedOperationWithinNamespaceChangeException("Branch To", item.ItemPath2);
							break;
						case RequestTypeSnapshot:
							if (IsAnAffectedPath(item.ItemPath1, affectedPaths))
								throw new UnsuportedOperationWithinNamespaceChangeException("Take Snapshot Of", item.ItemPath1);
							if (IsAnAffectedPath(item.ItemPath2, affectedPaths))
								throw new UnsuportedOperationWithinNamespaceChangeException("Snapshot To", item.ItemPath2);
							break;
                        case RequestTypeDelete:
							if (IsAnAffectedPath(item.ItemPath1, affectedPaths))
								throw new UnsuportedOperationWithinNamespaceChangeException("Delete", item.ItemPath1);
							break;
						case RequestTypeUndelete:
							if (IsAnAffectedPath(item.ItemPath1, affectedPaths))
								throw new UnsuportedOperationWithinNamespaceChangeException("Undelete", item.ItemPath1);
							break;
						case RequestTypeBranchAfterShare:
							if (IsAnAffectedPath(item.ItemPath1, affectedPaths))
								throw new UnsuportedOperationWithinNamespaceChangeException("Branch After Share", item.ItemPath1);
							break;
						case RequestTypePropChange:
							if (IsAnAffectedPath(item.ItemPath1, affectedPaths)) 
								throw new UnsuportedOperationWithinNamespaceChangeException("Property Change", item.ItemPath1);
							break;

					}
				}
				catch (UnsuportedOperationWithinNamespaceChangeException ex)
				{
					// Logged at urgent level before rethrowing, so the failing path is recorded
					// even if the caller handles the exception quietly.
					VltLogger.Log.WriteLine_Urgent(ex);
					throw;
				}
			}
		}


        /// <summary>
        /// Items are added in transaction order, and the tree is applied only after all pairs are
        /// recorded.
        /// </summary>
        static PathConverter BuildPathConverter(VltOpsLib.VaultTxDetail tx, VltOpsLib.VaultClientRepository postTxTree)
		{
			PathConverter converter = new PathConverter();

			foreach (VltLib.VaultTxDetailHistoryItem item in tx.Items)
			{
                if (item.RequestType == RequestTypeRename)
				{
					string oldPath = item.ItemPath1;
					// For a rename, ItemPath2 holds only the new name, so it is joined to the old
					// path's folder; renaming $/a/b.txt to c.txt maps to $/a/c.txt.
					string newPath = VltLib.RepositoryPath.Combine(VltLib.RepositoryPath.GetFolder(oldPath), item.ItemPath2);

					converter.AddChange(oldPath, newPath);
				}
                else if (item.RequestType == RequestTypeMove)
				{
					// For a move, ItemPath2 is already the full destination path.
					converter.AddChange(item.ItemPath1, item.ItemPath2);
				}
			}

			//add reverse mappings for new files that was previously ignored

			converter.PopulateObjectPathsAndReverseMappings(postTxTree);

			return converter;
		}

        /// <summary>
        /// Runs only while the export is processing a transaction, and only for objects that
        /// already have a version-to-transaction SortedList in _hdObjectOriginalTxIDs.
        /// </summary>
        private void UpdateDependentObjectTxID(VaultRepositoryDeltaSummary summary, long nTxID)
        {
            if (_esCurrentState != ExportState.ProcessTransaction)
                return;

            //delta start will be transaction id of the modified item. if the item has been modified within the same commit, then the delta start will
            //the id of multiple transactions. If a file is created and deleted within the same commit, dependents that we havent processed will have
            //the id of a transaction we havent created. We need to update these to match what we have created.
            foreach (DictionaryEntry objIterator in summary.SummaryContainer)
            {
                // SummaryContainer keys are object IDs; each value is an ArrayList of
                // VaultRepositoryDeltaSummaryItem.
                long nObjectID = (long)objIterator.Key;

                if (_hdObjectOriginalTxIDs.Contains(nObjectID))
                {
                    foreach (VaultRepositoryDeltaSummaryItem changeItem in (ArrayList)objIterator.Value)
                    {
                        // The delta runs backwards, so the transaction that added the object shows
                        // it deleted: that transaction made its first version.
                        if (changeItem.DeltaNode.Change == VaultRepositoryDeltaChange.Delete && ((SortedList)_hdObjectOriginalTxIDs[nObjectID]).Contains(changeItem.DeltaNode.Version))
                            ((SortedList)_hdObjectOriginalTxIDs[nObjectID])[changeItem.DeltaNode.Version] = nTxID;
                        // Delete entries are used only for the first-version update above and are
                        // not matched against the tree.
                        if (changeItem.DeltaNode.Change == VaultRepositoryDeltaChange.Delete)
                            continue;

                        // Looked up by the delta node's own ID rather than by the container key.
                        SortedList originalTxIDs = (SortedList)_hdObjectOriginalTxIDs[changeItem.DeltaNode.ID];

                        VltOpsLib.VaultClientTreeObject treeObj = _vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath(changeItem.ObjPath);
                        // An object this transaction deleted is not in the tree either.
                        if (treeObj == null)
                            continue;

                        // A non-add change older than the current tree version, or an add at
                        // exactly the current tree version, counts as a version this transaction
                        // produced.
                        if ((changeItem.DeltaNode.Change != VaultRepositoryDeltaChange.Add && changeItem.DeltaNode.Version < treeObj.Version) ||
                             (changeItem.DeltaNode.Change == VaultRepositoryDeltaChange.Add && changeItem.DeltaNode.Version == treeObj.Version))
                        {
                            //in the case of metadata property changes, we can end up with two versions that have the same id
                            //in the case of undelete or rollback for this specific object, the version will also show up as the same id

                            if (originalTxIDs.Contains(treeObj.Version))
                            {
                                //we modified the version. update the id for the current property
                                //most recent version
                                originalTxIDs[treeObj.Version] = nTxID;
                            }
                            else
                            {
                                // When the tree version is not a key, the list is walked in pairs
                                // of neighbouring keys; with fewer than two keys, or a version
                                // above the last key, nothing is changed.
                                for (int nIndex = 0; nIndex < originalTxIDs.Count - 1; ++nIndex)
                                {
                                    //find the gap for the indicated version
                                    long nPrevGapID = (long)originalTxIDs.GetKey(nIndex);
                                    long nNexGapID = (long)originalTxIDs.GetKey(nIndex + 1);

                                    // This can only match at nIndex 0, because later pairs are
                                    // reached only when the version is above the previous upper
                                    // key; the first key is claimed only if it still holds 0, so
                                    // with keys {4:0, 8:x} and version 2, key 4 gets nTxID.
                                    if (treeObj.Version < nPrevGapID)
                                    {
                                        if ((long)originalTxIDs[nPrevGapID] != 0)
                                            break;

                                        originalTxIDs[nPrevGapID] = nTxID;
                                        break;
                                    }

                                    // The gap's lower key takes the new ID; with keys {3:100, 7:0}
                                    // and version 5, key 3 is set to nTxID.
                                    if (nPrevGapID <= treeObj.Version && treeObj.Version <= nNexGapID)
                                    {
                                        originalTxIDs[nPrevGapID] = nTxID;
                                        break;
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }

		
		#endregion

    }
}
