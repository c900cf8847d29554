using System;
using VaultLib;
using System.Data.SqlClient;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Web.Services.Protocols;

namespace VaultServiceBase
{
	public class VaultAffectedShareFolderEntry
		{
			protected VaultFolder _vfFolder;
			protected VaultShareFolderEntry _sfeEntry;
			protected VaultAffectedShareFolderEntryType _asfetType;
			
			public VaultAffectedShareFolderEntry()
			{}

			public VaultAffectedShareFolderEntry(VaultFolder vf, VaultShareFolderEntry sfe, VaultAffectedShareFolderEntryType asfet)
			{
				_vfFolder = vf;
				_sfeEntry = sfe;
				_asfetType = asfet;
			}

			public VaultFolder Folder
			{
				get{return _vfFolder;}
				set{_vfFolder = value;}
			}
			public VaultShareFolderEntry ShareFolderEntry
			{
				get{return _sfeEntry;}
				set{_sfeEntry = value;}
			}
			public VaultAffectedShareFolderEntryType Type
			{
				get{return _asfetType;}
				set{_asfetType = value;}
			}

		}
	/// <summary>
	/// An object used for referencing a Vault repository.
	/// The graph for the repository is preloaded at
	/// login time
	/// </summary>
	public class VaultRepository : IComparable
	{
		protected VaultRepositoryInfo _vrInfo;
		protected VaultFolder _vfRoot;
		protected Hashtable _htSharedItems;
		protected bool _bRequireHashTables;

		/// <summary>
		/// Do-nothing constructor
		/// </summary>
		public VaultRepository()
		{}

		/// <summary>
		/// Object constructor
		/// </summary>
		/// <param name="nID">RepositoryID</param>
		/// <param name="strUniqueRepID">Unique RepositoryID</param>
		/// <param name="strName">Name of the repository</param>
		/// <param name="nRevID">RevisionID this object represents</param>
		/// <param name="bSecEnabled">Is folder sec enabled.</param>
		/// <param name="bReqCheckinComments">Is Checkin comments required.</param>
		/// <param name="bReqExclusiveLocks">Are exclusive locks required.</param>
		/// <param name="nRootVersion">Version number of the root folder.</param>
		/// <param name="bRequireHashes">Require hashtable usage.</param>
		/// <param name="repDefaultAccess">Default security policy</param>
		public VaultRepository(int nID, string strUniqueRepID, string strName, long nRevID, bool bSecEnabled, bool bReqCheckinComments, bool bReqExclusiveLocks, long nRootVersion, bool bRequireHashes, VaultRepositoryAccess repDefaultAccess)
		{
			_vrInfo = new VaultRepositoryInfo(nID, strUniqueRepID, strName, nRevID, bSecEnabled, bReqCheckinComments, bReqExclusiveLocks, nRootVersion, repDefaultAccess);
			_bRequireHashTables = bRequireHashes;
			if (_bRequireHashTables == true)
                _htSharedItems = new Hashtable();
		}

		/// <summary>
		/// Read-only property.  RepositoryID of the this object.
		/// </summary>
		public int RepID
		{
			get{return _vrInfo.RepID;}
		}

		/// <summary>
		/// Read-only property.  Unique RepositoryID of this object.
		/// </summary>
		public string UniqueRepID
		{
			get{return _vrInfo.UniqueRepID;}
		}

		/// <summary>
		/// Read/Write property.  Name of the repository.
		/// </summary>
		public string RepName
		{
			get{return _vrInfo.RepName;}
			set{_vrInfo.RepName = value;}
		}

		public VaultRepositoryInfo RepInfo
		{
			get{return _vrInfo;}
		}

		/// <summary>
		/// RevisionID that this object represents in the time-line.
		/// </summary>
		public long RevID
		{
			get{return _vrInfo.RevID;}
			set{_vrInfo.RevID = value;}
		}

		/// <summary>
		/// Read/Write property.  Root folder of this repository.
		/// </summary>
		public VaultFolder Root
		{
			get{return _vfRoot;}
			set{_vfRoot = value;}
		}

		public bool SecurityEnabled
		{
			get{return _vrInfo.FolderSecurityEnabled;}
			set{_vrInfo.FolderSecurityEnabled = value;}	
		}

		public VaultRepositoryAccess DefaultRepositoryAccess
		{
			get{return _vrInfo.DefaultRepositoryAccess;}
			set{_vrInfo.DefaultRepositoryAccess = value;}
		}

		/// <summary>
		/// Hashtable of shared items.  Can be empty or null.
		/// </summary>
		public Hashtable SharedItems
		{
			get{return _htSharedItems;}
		}

		public bool RequireHashTables
		{
			get{return _bRequireHashTables;}
		}

		public bool RequireCheckinComment
		{
			get{return _vrInfo.RequireCheckInComments;}
		}

		public bool RequireExclusiveLock
		{
			get{return _vrInfo.RequireExclusiveLocks;}
		}
		
		/// <summary>
		/// Returns the root version number
		/// </summary>
		public long RootVersion
		{
			get{return _vrInfo.RootVersion;}
		}

		/// <summary>
		/// Implementation of IComparable, so repository objects can be comparred with each other.
		/// </summary>
		/// <param name="o">Object to compare against.</param>
		/// <returns>Int result of compare.</returns>
		public int CompareTo(object o)
		{
			return _vrInfo.RevID.CompareTo(((VaultRepository)o).RevID);
		}

		/// <summary>
		/// Gets an array of fsobjects based on an absolute path.  To summarize GetFFEObjectByPath, if you don't need
		/// the last folder of the path, you should use this function
		/// rather than GetFFEObjectByPath, since it run faster.
		/// </summary>
		/// <param name="strAbsolutePath">Path to find the last folder of.</param>
		/// <param name="fsoList">OUT Array to place the objects in.</param>
		/// <param name="nPinCount">OUT nCount of how many objects are pinned.</param>
		/// <returns>0 if function succeeds.</returns>
		public int GetObjectsByPath(string strAbsolutePath, out VaultFSObjects fsoList, out int nPinCount)
		{
			fsoList = null;
			nPinCount = 0;
			return VaultFolder.GetObjectsByPath(strAbsolutePath, _vfRoot, out fsoList, out nPinCount);
		}

		/// <summary>
		/// Returns the folder that contains the last part of a path, and the
		/// object found at that location.  For example, if I had a path:
		/// </summary>
		/// <example>
		/// $/foo/bar
		/// </example>
		public VaultFindFolderEntry GetFFEObjectByPath(string strAbsolutePath, out int nPinCount)
		{
			VaultFindFolderEntry ffeReturn = null;
			VaultFSObjects fsoRtn = null;
			nPinCount = 0;

			int nRtn = VaultFolder.GetObjectsByPath(strAbsolutePath, _vfRoot, out fsoRtn, out nPinCount);
			if (nRtn == 0)
			{
				int nLength = fsoRtn.Count;

				if (nLength > 1)
				{
					// With two or more objects on the path, the next-to-last is the folder that
					// holds the last one, so the cast assumes every object except the last is a
					// folder.
					ffeReturn = new VaultFindFolderEntry((VaultFolder)fsoRtn[nLength-2], fsoRtn[nLength-1]);
				}
				else
				{
					// A single-object path such as "$" has no owning folder, so OwnerFolder is
					// left null.
					ffeReturn = new VaultFindFolderEntry(null, fsoRtn[0]);
				}

				// Only the list is emptied. The two objects kept in the entry are still
				// referenced.
				fsoRtn.Clear();
			}	

			return ffeReturn;
		}

		/// <summary>
		/// Overloaded function without pincount out data.
		/// </summary>
		public VaultFindFolderEntry GetFFEObjectByPath(string strAbsolutePath)
		{
			int nPinCount = 0;
			return GetFFEObjectByPath(strAbsolutePath, out nPinCount);
		}

		/// <summary>
		/// Follows strPath down from the root as far as its names exist (names compare without
		/// regard to case). fsoList holds the objects found, the root first; nFoundDepth is their
		/// count, so it equals RepositoryPath.GetParts(strPath).Length when the whole path exists.
		/// nID is the deepest object's ID and strCachedPath its path; both are null, and the
		/// list empty, when not even the root matches.
		/// </summary>
		public void FindClosestMatchingPath(string strPath, out VaultFSObjects fsoList, out int nFoundDepth, out int? nID, out string strCachedPath)
		{
			fsoList = new VaultFSObjects();
			nFoundDepth = 0;
			nID = null;
			strCachedPath = null;

			string[] arParts = RepositoryPath.GetParts(strPath);
			if (_vfRoot == null || arParts.Length == 0 || !_vfRoot.MatchName(arParts[0]))
				return;

			VaultFSObject fso = _vfRoot;
			fsoList.Add(fso);
			strCachedPath = arParts[0];
			for (int n = 1; n < arParts.Length; n++)
			{
				// only a folder has entries to look further in
				VaultFolder vfParent = fso as VaultFolder;
				VaultFSObject fsoNext = (vfParent == null) ? null : vfParent.GetFolderEntry(arParts[n]);
				if (fsoNext == null)
					break;
				fso = fsoNext;
				fsoList.Add(fso);
				strCachedPath = RepositoryPath.Combine(strCachedPath, fso.Name);
			}
			nFoundDepth = fsoList.Count;
			nID = (int)fso.ID;
		}

		/// <summary>
		/// Private function that have been held inline until I get a chance to clean it up.
		/// Creates a copy of a child file.
		/// </summary>
		/// <param name="hdNewRefParents">Hashtable of existing copied folders for quick lookup.</param>
		/// <param name="vfOwners">VaultFolders object containing it's existing owners</param>
		/// <param name="vfOld">The VaultFile object that is being reference copied</param>
		/// <returns>The VaultFile object with the reference.</returns>
		private VaultFile CreateFileReferenceCopy(HybridDictionary hdNewRefParents, VaultFolders vfOwners, VaultFile vfOld)
		{
			// Files are copied with MakeCopy only. Their owners are changed by hand in the loop
			// below, not by the copy itself.
			VaultFile vfNew = (VaultFile)vfOld.ReferenceCopy(VaultObjMoveFlags.MakeCopy);
			
			// Each owner swaps the old file entry for the new one, so from here on the folders
			// hold only the copy.
			foreach (VaultFolder vf in vfOwners)
			{
				vf.DeleteFolderEntry(hdNewRefParents, vfOld);
				vf.AddFolderEntry(hdNewRefParents, vfNew);
			}

			// If a shared entry still points at the old file, it is moved to the copy. Entries
			// already pointing elsewhere are left alone.
			if (_htSharedItems != null && _htSharedItems.Count > 0)
				if (_htSharedItems.ContainsKey(vfNew.ID))
				{
					VaultShareFolderEntry vsfe = (VaultShareFolderEntry)_htSharedItems[vfNew.ID];
					if (vsfe.FSObject == vfOld)
						vsfe.FSObject = vfNew;
				}
			return vfNew;
		}

		/// <summary>
		/// Private function that have been held inline until I get a chance to clean it up.
		/// Creates a copy of a child folder.
		/// </summary>
		/// <param name="hdNewRefParents">Hashtable of existing copied folders for quick lookup.</param>
		/// <param name="vfOwners">VaultFolders object containing it's existing owners</param>
		/// <param name="vfOld">The VaultFolder object that is being reference copied</param>
		/// <returns>The VaultFolder object with the reference.</returns>

        private VaultFolder CreateFolderReferenceCopy(long nRevID, HybridDictionary hdNewRefParents, VaultFolders vfOwners, VaultFolder vfOld)
        {
            // ReplaceFolderEntries and CompressRevParents are passed to ReferenceCopy. What they
            // change is decided there, not here.
            VaultFolder vfNew = (VaultFolder)vfOld.ReferenceCopy(VaultObjMoveFlags.ReplaceFolderEntries | VaultObjMoveFlags.CompressRevParents);

            int nHashCode = vfOld.GetHashCode();

            // hdNewRefParents is keyed by GetHashCode and holds the new parents that were recorded
            // for an object earlier in this copy pass.
            VaultFolders vfRevisionParents = (VaultFolders)hdNewRefParents[nHashCode];

            if (vfRevisionParents != null)
            {
                // The old object's key is removed first, so no later lookup finds the parents
                // under an object that has been replaced.
                hdNewRefParents.Remove(nHashCode);

                vfNew.SetParentFolders(nRevID, vfRevisionParents);

                foreach (VaultFolder vf in vfRevisionParents)
                {
                    vf.DeleteFolderEntry(hdNewRefParents, vfOld);
                    vf.AddFolderEntry(hdNewRefParents, vfNew);
                }
            }
            else
            {
                VaultFolders vfChildRevParents = vfOld.GetParentFolders(nRevID);

                // If no new parents were recorded but the folder still has parents for this
                // revision, the tree is inconsistent and the copy stops with an exception.
                if (vfChildRevParents != null && vfChildRevParents.Count > 0)
                {
                    throw new VaultRefCopyException("Error creating reference copy for: " + vfOld.Name +
                            @".  It claimed to have no parents, but had some for revision " + nRevID + ".");
                }
            }

            // The new folder is stored under its own key, and the value may be null, so later
            // passes find its parents.
            hdNewRefParents[vfNew.GetHashCode()] = vfRevisionParents;


            if (vfNew.FolderEntries != null && vfNew.FolderEntries.Count > 0)
            {
                //Have to replace all of the children folder's parent info.  

                foreach (VaultFSObject fso in vfNew.FolderEntries.Values)
                {

                    // Only child folders keep revision parents. For each one, the old folder is
                    // swapped for the new one in its parent list, and the list is stored under the
                    // child's key.
                    if (fso.Type == VaultFSObjType.Folder)
                    {
                        nHashCode = fso.GetHashCode();
                        vfRevisionParents = (VaultFolders)hdNewRefParents[nHashCode];

                        if (vfRevisionParents == null)
                        {
                            VaultFolder vf = (VaultFolder)fso;

                            // The child's parent list is copied before it is edited, so the
                            // child's own list for this revision is not changed.
                            vfRevisionParents = new VaultFolders(vf.GetParentFolders(nRevID));
                        }

                        vfRevisionParents.Remove(vfOld);
                        vfRevisionParents.Add(vfNew);

                        hdNewRefParents[nHashCode] = vfRevisionParents;
                    }
                }
            }
            
            if (_htSharedItems != null && _htSharedItems.Count > 0)
            {
                if (_htSharedItems.ContainsKey(vfNew.ID))
                {
                    VaultShareFolderEntry vsfe = (VaultShareFolderEntry)_htSharedItems[vfNew.ID];
                    if (vsfe.FSObject == vfOld)
                        vsfe.FSObject = vfNew;

                }

                // Every shared entry that had the old folder as an owner now points at the new
                // folder. This runs over all entries, not only the one with the same ID.
                foreach (VaultShareFolderEntry vsfe in _htSharedItems.Values)
                    vsfe.ReplaceOwnerFolder(vfOld, vfNew);
            }

            return vfNew;
        }


		/// <summary>
		/// Function that builds a list of parents for an object that needs to be reference copied.
		/// </summary>
		/// <param name="vfOrigParents">List of parents to iterate over.</param>
		/// <param name="bDoRefCopy">Is the object provided going to be a reference copy</param>
		/// <param name="fso">FSObject that is to be reference copied.</param>
		/// <param name="bCheckIfPinned">Check to see if the object is being reference copied because it is already.</param>
		/// <returns>VaultRepositoryReferenceCopy object.</returns>
		private VaultRepositoryReferenceCopy GetVaultRepositoryReferenceCopy(VaultFolders vfOrigParents, bool bDoRefCopy, VaultFSObject fso, bool bCheckIfPinned)
		{
			VaultFolders vfOrigParentsCopy = null;
			if (vfOrigParents != null)
			{
				vfOrigParentsCopy = new VaultFolders();

				// When bCheckIfPinned is false, parents are collected whatever the object's pin
				// state.
				if (bCheckIfPinned == false || (bCheckIfPinned == true && fso.PinFromObjVerID == 0))
				{
					foreach (VaultFolder vf in vfOrigParents)
					{
						if (vf.PinFromObjVerID == 0 && vf.PinnedParentObjVerID == 0)
						{
							//If there's a folder with the same name, and its the
							//same as the folder we're trying to reference copy, we have an
							//error on our hands.

							VaultFSObject fsoDup = vf.GetFolderEntry(fso.Name);

							if (Object.ReferenceEquals(fsoDup, fso) == true)
							{
								vfOrigParentsCopy.Add(vf);
							}
						}
					}
				}
			}

			// If vfOrigParents is null, the result has an empty parent list.
			return new VaultRepositoryReferenceCopy(fso, bDoRefCopy, vfOrigParentsCopy);
		}

		/// <summary>
		/// Class that saves important data for reference copying.
		/// </summary>
		private class VaultRepositoryReferenceCopy
		{
			private VaultFSObject _fsoOld;
			VaultFolders _vfParents = new VaultFolders();
			private bool _bRefCopy = true;
			
			/// <summary>
			/// Takes a duplicate of an existing object, assumed holds true
			/// for RefCopy and a new collection of parents
			/// </summary>
			public VaultRepositoryReferenceCopy(VaultFSObject fso)
			{
				_fsoOld = fso;
			}

			public VaultRepositoryReferenceCopy(VaultFSObject fso, bool bRefCopy, VaultFolder vfParent)
			{
				_fsoOld = fso;
				_bRefCopy = bRefCopy;
				if (vfParent != null)
					_vfParents.Add(vfParent);
			}

			public VaultRepositoryReferenceCopy(VaultFSObject fso, bool bRefCopy, VaultFolders vfParents)
			{
				_fsoOld = fso;
				_bRefCopy = bRefCopy;

				if (vfParents != null)
					_vfParents.AddRange(vfParents);
			}

			public VaultFSObject FSObject
			{
				get{return _fsoOld;}
			}
			public bool RefCopy
			{
				get{return _bRefCopy;}
				set {_bRefCopy = value;}
			}
			public VaultFolders Parents
			{
				get{return _vfParents;}
			}
		}
		
		/// <summary>
		/// Used for returns to query for objects.
		/// </summary>
		private class VaultRepositoryRefCopyStackItem
		{
			private VaultFSObject _fso;
			private VaultFolder _vfParent;

			public VaultRepositoryRefCopyStackItem()
			{}

			public VaultRepositoryRefCopyStackItem(VaultFSObject fsoItem)
			{
				_fso = fsoItem;
			}

			public VaultRepositoryRefCopyStackItem(VaultFSObject fsoItem, VaultFSObject fsoParent)
			{
				_fso = fsoItem;
				_vfParent = (VaultFolder)fsoParent;
			}

			public VaultFSObject FSObject
			{
				get{return _fso;}
			}
			public VaultFolder Parent
			{
				get{return _vfParent;}
			}
		}

		/// <summary>
		/// Function that returns a reference copy of an object and all of it's parents.
		/// </summary>
		/// <param name="nRevID">RevisionID that is to be used for the reference copy.</param>
		/// <param name="hdNewRefParents">Hashtable of objects to use for copying object data.</param>
		/// <param name="strAbsolutePath">Path to create reference copy from.</param>
		/// <param name="bRefCopyLastObjectWithAllFolders">Are we to reference copy the last object in 
		/// all of its parents?  Generally used if the last object is a folder.</param>
		/// <param name="fsoList">OUT List of FSObjects that needs reference coping in order to create.</param>
		/// <param name="nPinCount">OUT Number of pinned objects in the list.</param>
		/// <returns>0 on success.</returns>
		public int GetReferenceCopiesByPath(long nRevID, HybridDictionary hdNewRefParents, string strAbsolutePath, bool bRefCopyLastObjectWithAllFolders, out VaultFSObjects fsoList, out int nPinCount)
		{
			int nRtn = VaultOpStatus.VLT_OK;
			fsoList = null;
			nPinCount = 0;

			int nFSObjectPinCount;
			VaultFSObjects fsoOrigList = null;

			//Get all objects in the path
			nRtn = VaultFolder.GetObjectsByPath(strAbsolutePath, _vfRoot, out fsoOrigList, out nFSObjectPinCount);

			//verify that the path exists.
			if (nRtn == VaultOpStatus.VLT_OK)
			{
				VaultFolders vfRevParents;

				//Flag is used to denote if we're on the last object or not.
				bool bOriginalObject = true;
				bool bDoRefCopy = false;
				bool bRefCopy = false;

				//Create a stack, so we can use a for loop traverse the tree
				Stack stkFSObjects = new Stack();
				ArrayList alRefCopyObjects = new ArrayList(fsoOrigList.Count);

				//Push Object handler class on the stack for easy access repeatedly.
				int nMaxIndex = fsoOrigList.Count - 1;
				// A one-object path, the root alone, has no parent to push with it.
				if (nMaxIndex > 0)
					stkFSObjects.Push(new VaultRepositoryRefCopyStackItem(fsoOrigList[nMaxIndex], fsoOrigList[nMaxIndex-1]));
				else
					stkFSObjects.Push(new VaultRepositoryRefCopyStackItem(fsoOrigList[nMaxIndex], null));

				//Pinned objects along the path can't be reference copied.
				bool bPinnedPath = false;
				bool bPinnedLastObject = false;
				// More than one pin, or any pin that is not on the last object, means a pinned
				// folder lies on the path, and copying cannot pass through it.
				if (nFSObjectPinCount > 0)
				{
					if (nFSObjectPinCount > 1)
						bPinnedPath = true;

					if (fsoOrigList[nMaxIndex].PinFromObjVerID != 0)
						bPinnedLastObject = true;
					else
						bPinnedPath = true;
				}

				if (bPinnedPath || (bPinnedLastObject && bRefCopyLastObjectWithAllFolders))
				{
					nPinCount = nFSObjectPinCount;
					// A pinned path returns code 1212 with nPinCount set, before anything is
					// copied.
					return 1212;
				}

				while (stkFSObjects.Count > 0)
				{
					VaultRepositoryReferenceCopy rrOldItem = null;
					VaultRepositoryRefCopyStackItem rrItem = (VaultRepositoryRefCopyStackItem)stkFSObjects.Pop();

					//Is the last of the objects being duplicated?  File's will require all folders while
					//folders won't.
					bDoRefCopy = (rrItem.FSObject.TxAction == VaultFSTxActions.Unchanged && (bRefCopyLastObjectWithAllFolders == true || bOriginalObject == false));
					bRefCopy = (bOriginalObject == false ? true : bRefCopyLastObjectWithAllFolders);

					int nHashCode = rrItem.FSObject.GetHashCode();
					// Where the parents come from, in order of priority: parents already recorded
					// in this pass, then the owners of a shared entry, then the folder's parents
					// for this revision. Only the starting object comes with a Parent.
					if (hdNewRefParents.Contains(nHashCode))
					{
						rrOldItem = GetVaultRepositoryReferenceCopy((VaultFolders)hdNewRefParents[nHashCode], bDoRefCopy, rrItem.FSObject, bRefCopy);
					}
					else if (this._htSharedItems != null && this._htSharedItems.ContainsKey(rrItem.FSObject.ID))
					{
						VaultShareFolderEntry vsfeTemp = (VaultShareFolderEntry)this._htSharedItems[rrItem.FSObject.ID];
						rrOldItem = GetVaultRepositoryReferenceCopy(vsfeTemp.OwnerFolders, bDoRefCopy, rrItem.FSObject, bRefCopy);
					}
					else if (rrItem.Parent == null)
					{
						//If the FSObject is a folder, get the revision parents if there's no shared folder entry.
						if (rrItem.FSObject.Type == VaultFSObjType.Folder)
						{
							VaultFolder vfRefCopy = (VaultFolder)rrItem.FSObject;
							vfRevParents = vfRefCopy.GetParentFolders(nRevID);
							
							if (vfRevParents != null && vfRevParents.Count > 0)
								rrOldItem = GetVaultRepositoryReferenceCopy(vfRevParents, bDoRefCopy, rrItem.FSObject, bRefCopy);
							else
								rrOldItem = new VaultRepositoryReferenceCopy(rrItem.FSObject);

							vfRefCopy = null;
						}
					}
					else
					{
						rrOldItem = new VaultRepositoryReferenceCopy(rrItem.FSObject, bDoRefCopy, rrItem.Parent);
					}

					//If we didn't populate our rr object, stop walking up the tree.
					if (rrOldItem == null)
						break;
					
					//Add the object to the queue for later iteration.
					alRefCopyObjects.Add(rrOldItem); 

					//If it has any parents, push them on the stack.
					if (rrOldItem.Parents.Count > 0)
					{
						// Folders, and every object above the start, climb through all their
						// parents. A file at the start climbs only through the folder it was found
						// in on the path.
						if (bOriginalObject == false || bRefCopyLastObjectWithAllFolders == true)
						{
							//If the last object is a folder, we need to take ALL of its parents, and
							//slap'em on the stack
							foreach (VaultFolder vf in rrOldItem.Parents)
								stkFSObjects.Push(new VaultRepositoryRefCopyStackItem(vf));
						}
						else
						{
							stkFSObjects.Push(new VaultRepositoryRefCopyStackItem(fsoOrigList[nMaxIndex - 1]));
						}
					}
					
					//We're no longer doing the current object.
					bOriginalObject = false;
				}

				if (nRtn == VaultOpStatus.VLT_OK)
				{
					//Create a null object, just to ensure the compiler's happy.
					VaultFSObject fsoResult = null;
					int nKey = 0;
					Hashtable htRevisionParents = new Hashtable(fsoOrigList.Count);
					
					//We're reprocessing all of the objects, and now building
					//reference copies as we go.  for this, we're iterating
					//in a FIFO loop, then we'll do the full path finally.k;
					for (int i = alRefCopyObjects.Count - 1; i >= 0; i--)
					{
						VaultRepositoryReferenceCopy rrItem = (VaultRepositoryReferenceCopy)alRefCopyObjects[i];
						// An object reached through more than one parent is copied only once. The
						// first result is kept under its hash code.
						nKey = rrItem.FSObject.GetHashCode();
						
						//Has this object been reference copied?
						if (htRevisionParents.ContainsKey(nKey) == false)
						{
							//If it needs a reference copy, do one.
							if (rrItem.RefCopy == true)
							{
								//Go through all new parents and assign them to the 
								//current for assignment.  Some objects can be parented by
								//reference copies already done.
								vfRevParents = new VaultFolders(rrItem.Parents.Count);
								foreach (VaultFolder vf in rrItem.Parents)
								{
									int nParentKey = vf.GetHashCode();
									// Parents that were not themselves copied map to themselves in
									// htRevisionParents, so a lookup here always returns the
									// folder that should now hold the child.
									vfRevParents.Add((VaultFolder)htRevisionParents[nParentKey]);
								}

								//depending on whether it's a folder or file, do a different type of copy.
								if (rrItem.FSObject.Type == VaultFSObjType.Folder)
									fsoResult = CreateFolderReferenceCopy(nRevID, hdNewRefParents, vfRevParents, (VaultFolder)rrItem.FSObject);
								else
									fsoResult = CreateFileReferenceCopy(hdNewRefParents, vfRevParents, (VaultFile)rrItem.FSObject);
							}
							else
							{
								fsoResult = rrItem.FSObject;
							}

							htRevisionParents[nKey] = fsoResult;
						}
					}

					//Done.  Finally add the fsObjects in a FIFO order, jsut to be safe.
					if (nRtn == VaultOpStatus.VLT_OK)
					{
						fsoList = new VaultFSObjects(fsoOrigList.Count);

						int nLength = fsoOrigList.Count;
						for (int nCount = 0; nCount < nLength; nCount++)
						{
							// Each object on the original path is replaced by its copy. Copied
							// objects are looked up by the hash code of the original.
							fsoResult = (VaultFSObject)htRevisionParents[fsoOrigList[nCount].GetHashCode()];
							
							if (fsoResult != null)
							{
								fsoList.Add(fsoResult);
							}
							else
							{
								// Every object on the path must have been visited in the walk, or
								// the copy is incomplete and an exception is thrown.
								throw new VaultRefCopyException();
							}
						}

						nPinCount = nFSObjectPinCount;
					}

					htRevisionParents.Clear();
					htRevisionParents = null;
				}

				alRefCopyObjects.Clear();
				alRefCopyObjects = null;
				
				fsoOrigList.Clear();
				fsoOrigList = null;
			}

			return nRtn;
		}

		/// <summary>
		/// Builds a RepositoryReferenceCopy for the entire repository.
		/// </summary>
		/// <param name="nRevID">RevisionID to build the graph for.</param>
		/// <param name="hdNewRefParents">Objects to use for building the tree.</param>
		/// <returns>New repository object.</returns>
		public VaultRepository ReferenceCopy(long nRevID, HybridDictionary hdNewRefParents)
		{
			VaultRepository vrNew = null;

            // Only the copy of the settings, the shared entries and the root happens under the
            // lock. The tree copy below runs on the new object, outside the lock.
            lock (this._vrInfo)
			{
				vrNew = new VaultRepository(this._vrInfo.RepID, this._vrInfo.UniqueRepID, this._vrInfo.RepName, nRevID, this._vrInfo.FolderSecurityEnabled,
									this._vrInfo.RequireCheckInComments,
									this._vrInfo.RequireExclusiveLocks,
									this.Root != null ? this.Root.Version : 0,
									this._bRequireHashTables,
									this._vrInfo.DefaultRepositoryAccess);
				
				if (this._htSharedItems != null && this._htSharedItems.Count > 0)
				{
					foreach (VaultShareFolderEntry vsfe in this._htSharedItems.Values)
					{
						// Shared entries are cloned so that, when copying swaps owners in the new
						// repository, the source's entries are not changed.
						vrNew.SharedItems[vsfe.ID] = vsfe.Clone();
					}
				}

				if (this._vfRoot != null)
					vrNew.Root = this._vfRoot;
			}

			if (vrNew != null && vrNew.Root != null)
			{
				VaultFSObjects fsoTemp = null;
				int nFSObjectPinCount = 0;
				if (vrNew.GetReferenceCopiesByPath(nRevID, hdNewRefParents, "$", true, out fsoTemp, out nFSObjectPinCount) == VaultOpStatus.VLT_OK)
				{
					vrNew.Root = (VaultFolder)fsoTemp[0];
				}
				else
				{
					// Code 1222 is thrown both when there is no root and when the root cannot be
					// copied, for example when it is pinned.
					throw new VaultTxException(1222);
				}
			}
			else
			{
				throw new VaultTxException(1222);
			}
			return vrNew;
		}

		/// <summary>
		///  Returns affected share folder entries
		/// </summary>
		/// <param name="vfFolders"></param>
		/// <param name="bUnpinnedOnly"></param>
		/// <returns></returns>
		public VaultAffectedShareFolderEntries GetShareEntriesContainingFolder(VaultFolders vfFolders, bool bUnpinnedOnly)
		{
			VaultAffectedShareFolderEntries asfes = new VaultAffectedShareFolderEntries();

			if (this._htSharedItems != null && this._htSharedItems.Count > 0)
			{
				foreach (VaultFolder vf in vfFolders)
				{
					// The same folder can show up several times with different Type values: as the
					// shared object itself, as an owner, or as a pinned owner.
					if (this._htSharedItems.ContainsKey(vf.ID))
						asfes.Add(new VaultAffectedShareFolderEntry
									(vf, (VaultShareFolderEntry)this._htSharedItems[vf.ID],
									  VaultAffectedShareFolderEntryType.AffectsFSObject));

				}

				// The loop below runs even when vfFolders is empty. It then adds nothing.
				foreach (VaultShareFolderEntry vsfe in this._htSharedItems.Values)
				{
					if (vsfe.OwnerFolders != null && vsfe.OwnerFolders.Count > 0)
					{
						foreach (VaultFolder vf in vfFolders)
						{
							if (vsfe.OwnerFolders.Contains(vf))
								asfes.Add(new VaultAffectedShareFolderEntry
											(vf, vsfe,
											  VaultAffectedShareFolderEntryType.AffectsOwnerFolder));
						}
					}
					
					if (bUnpinnedOnly == false && vsfe.PinnedOwnerFolders != null && vsfe.PinnedOwnerFolders.Count > 0)
					{
						foreach (VaultFolder vf in vfFolders)
						{
							if (vsfe.PinnedOwnerFolders.Contains(vf))
								asfes.Add(new VaultAffectedShareFolderEntry
											(vf, vsfe,
											  VaultAffectedShareFolderEntryType.AffectsPinnedOwnerFolder));
						}
					}
				}
			}

			return asfes;
		}

		/// <summary>
		/// Function to be called after removing folders from the table of shared items.  
		/// </summary>
		public void CleanShareFolderEntries()
		{
			if (this._htSharedItems != null && this._htSharedItems.Count > 0)
			{
				VaultLongColl vlCleanupIdColl = new VaultLongColl();

				foreach (VaultShareFolderEntry vsfe in this._htSharedItems.Values)
				{
					// IDs are gathered first and removed afterwards, because removing from the
					// Hashtable while enumerating Values would throw.
					if (vsfe.OwnerCount == 0)
						vlCleanupIdColl.Add(vsfe.ID);
				}

				foreach (long n in vlCleanupIdColl)
					this._htSharedItems.Remove(n);

				vlCleanupIdColl.Clear();
				vlCleanupIdColl = null;
			}
		}

		/// <summary>
		/// Remove folders from share items.
		/// </summary>
		/// <param name="nRevID"></param>
		/// <param name="vfRemoveFolders"></param>
		/// <param name="htParentObjects"></param>
		public void RemoveFoldersFromShareOwners(long nRevID, VaultFolders vfRemoveFolders, HybridDictionary htParentObjects)
		{
			if (this._htSharedItems != null && this._htSharedItems.Count > 0 && vfRemoveFolders != null && vfRemoveFolders.Count > 0)
			{
				int nIndex;

				VaultFSObjects vfsoChildren = null;
				VaultFolder vfChildFolder = null;
				VaultFolders vfChildFoldersParents = null;
				VaultFolders vfParentFoldersInRevision = null;
				VaultLongColl vlCleanupIdColl = new VaultLongColl();

				
				foreach (VaultShareFolderEntry vsfe in this._htSharedItems.Values)
				{
					foreach (VaultFolder vf in vfRemoveFolders)
					{
						//Does it have an owner or pinned owner, founded on this removed folder in the current tx
						if (vsfe.OwnerFolders.Contains(vf) == true || vsfe.PinnedOwnerFolders.Contains(vf))
						{
							// The child list is searched by ID. BinarySearch needs the array to be
							// sorted, which the true argument to GetFolderEntryArray appears to
							// request.
							vfsoChildren = vf.GetFolderEntryArray(true);

							nIndex = VaultFolder.BinarySearch(vsfe.ID, vfsoChildren);
							if (nIndex >= 0)
							{
								if (vfsoChildren[nIndex].IsFolder())
								{
									vfChildFolder = (VaultFolder)vfsoChildren[nIndex];
									nIndex = vfChildFolder.GetHashCode();

									vfChildFoldersParents = (VaultFolders)htParentObjects[nIndex];
									vfParentFoldersInRevision = vfChildFolder.GetParentFolders(nRevID);

									if (vfChildFoldersParents == null)
									{
										if (vfParentFoldersInRevision != null)
											vfChildFoldersParents = new VaultFolders(vfParentFoldersInRevision);
									}

									if (vfChildFoldersParents != null)
										vfChildFoldersParents.Remove(vf);
									
									htParentObjects[nIndex] = vfChildFoldersParents;
								}
							}

							vfsoChildren.Clear();

							vsfe.RemoveOwner(vf);

							//Check to see if we ned to kill this item, or just change something.
							if (vsfe.HasUnpinnedInstance() == false)
								vsfe.FSObject = null;

						}
					}
				
					// Entries with zero or one owner are no longer shared and are removed after
					// the loop.
					if (vsfe.OwnerCount == 0 || vsfe.OwnerCount == 1)
					{
						vlCleanupIdColl.Add(vsfe.ID);
					}
				}

				foreach (long n in vlCleanupIdColl)
					this._htSharedItems.Remove(n);
			}
		}

		public void ScanForBubbledFolders(out VaultFolders fsoBubbledFolders)
		{
			fsoBubbledFolders = new VaultFolders();

			if (this._vfRoot != null)
			{
				this._vfRoot.GetBubbledFolders(ref fsoBubbledFolders);
			}
		}

		public void RemoveTreeRevisionParents()
		{
			if (this._vfRoot != null)
			{
				this._vfRoot.RemoveRevisionParents(_vrInfo.RevID);
			}
		}

	}
}
