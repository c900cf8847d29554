using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace VaultServiceBase
{
    public class VaultFolder : VaultFSObject
    {
        protected Hashtable _htFolderEntries;
        protected VaultFolderHistoryItems	_vfhiHistoryItems;
        protected ArrayList _alParentFolders = new ArrayList();
        private readonly object _parentlistsync = new object();

        public VaultFolder()
        {
            _nType = 1;
        }

        // table containing all folders and files
        // keyed by searchname
        // FSObjects values
        public Hashtable FolderEntries
        {
            get
            {
                return _htFolderEntries;
            }
            set { _htFolderEntries = value; }
        }

        public VaultFolderHistoryItems HistoryItems
        {
            get
            {
                return _vfhiHistoryItems;
            }
            set { _vfhiHistoryItems = value; }
        }

        /// <summary>
        /// This adds vfNewParent to the parent set that covers nRevID. If no range covers nRevID, a
        /// new open range is created first. It returns whatever VaultFolders.Add returns.
        /// </summary>
        public int AddParentFolder(long nRevID, VaultFolder vfNewParent)
        {
            VaultFolders vfParents = GetParentFolders(nRevID);
            if (vfParents == null)
            {
                vfParents = new VaultFolders();
                lock (_parentlistsync)
                {
                    // A new revision range opens at nRevID with ceiling long.MaxValue, so it also
                    // covers every later revision until SetParentFolders or CloseOutParentFolder
                    // closes it.
                    _alParentFolders.Add(new VaultFolderParents(nRevID, long.MaxValue, vfParents));
                }
            }
            return vfParents.Add(vfNewParent);
        }

        /// <summary>
        /// Children are keyed by SearchName. A second entry with the same search name is ignored
        /// and the first one stays. The per-revision parent list is updated only for a child that
        /// is actually inserted.
        /// </summary>
        public void AddFolderEntryForBuild(long nRevID, VaultFSObject fso)
        {
            if (_htFolderEntries != null)
            {
                if (_htFolderEntries.ContainsKey(fso.SearchName)) // duplicate path
                    return;
            }
            else
                _htFolderEntries = new Hashtable();

            _htFolderEntries[fso.SearchName] = fso;

            if (fso.Type == VaultFSObjectType.Folder)
                ((VaultFolder)fso).AddParentFolder(nRevID, this);
        }

        /// <summary>
        /// This works like AddFolderEntryForBuild, but the back link from the child folder goes
        /// into htParentObjects, keyed by the child's hash code, and not into its revision parent
        /// list. A parent appears at most once in that set, and with a null htParentObjects no back
        /// link is recorded.
        /// </summary>
        public void AddFolderEntry(HybridDictionary htParentObjects, VaultFSObject fso)
        {
            if (_htFolderEntries != null)
            {
                if (_htFolderEntries.ContainsKey(fso.SearchName)) // duplicate path
                    return;
            }
            else
                _htFolderEntries = new Hashtable();

            _htFolderEntries[fso.SearchName] = fso;

            if (fso.Type == VaultFSObjectType.Folder && htParentObjects != null)
            {
                // add reference link back to parent folder (this folder)
                VaultFolder vf = (VaultFolder)fso;
                // The key is the object's GetHashCode. DeleteFolderEntryByName, GetParentArray and
                // BubbleChange must look the parents up by the same value.
                int nHashCode = vf.GetHashCode();
                VaultFolders vfParents = (VaultFolders)htParentObjects[nHashCode];
                if (vfParents == null)
                    vfParents = new VaultFolders(1);

                if (!vfParents.Contains(this))
                    vfParents.Add(this);

                htParentObjects[nHashCode] = vfParents;
            }

        }

        protected void CloneMembers(VaultFolder vf, int nTxAction)
        {
            base.CloneMembers(vf, nTxAction);
        }
        
        protected void CloneMembers(VaultFolder vf)
        {
            CloneMembers(vf, 0);
        }

        // Recursive
        // htSharedItems is a hastable, keyed by folder objid, containing clone shares if applicable
        // htShareClone is a hashtable of clone shares, populated as we go along
        public VaultFolder Clone(long nRevID, HybridDictionary hdNewParents, int nTxAction, Hashtable htOrigShares, ref Hashtable htShareClone)
        {
            VaultFolder vfClone = Clone(nTxAction);

            if (_htFolderEntries != null && _htFolderEntries.Count > 0)
            {
                VaultFile vfChild = null;
                VaultFolder vfChildFolder = null;
                VaultShareFolderEntry vsfe = null;
                bool IsSharedSourceItem = false;
                foreach (VaultFSObject fsoCurrentItem in _htFolderEntries.Values)
                {
                    vfChild = null;
                    vfChildFolder = null;
                    vsfe = null;
                    IsSharedSourceItem = false;

                    if (htOrigShares != null)
                    {
                        // Only unpinned shared items take part in reusing a clone. A pinned child
                        // always gets its own copy and only looks up its entry so the new folder
                        // can be added as an owner.
                        if (fsoCurrentItem.PinnedParentObjVerID == 0)
                        {
                            vsfe = (VaultShareFolderEntry)htOrigShares[fsoCurrentItem.ID];

                            if (vsfe != null)
                            {
                                IsSharedSourceItem = true;
                                // vsfe is cleared here so that it ends up non-null only when a
                                // clone entry already exists. The code further down depends on
                                // that to decide between creating a new entry and extending an
                                // existing one.
                                vsfe = null;

                                if (htShareClone != null)
                                {
                                    vsfe = (VaultShareFolderEntry)htShareClone[fsoCurrentItem.ID];
                                    if (vsfe != null)
                                    {
                                        if (fsoCurrentItem.Type == VaultFSObjectType.File)
                                            vfChild = (VaultFile)vsfe.FSObject;
                                        else // folder
                                            vfChildFolder = (VaultFolder)vsfe.FSObject;
                                    }
                                }
                            }
                        }
                        else if (htOrigShares[fsoCurrentItem.ID] != null)
                        {
                            IsSharedSourceItem = true;
                            if (htShareClone != null)
                                vsfe = (VaultShareFolderEntry)htShareClone[fsoCurrentItem.ID];
                        }
                    }

                    // A new clone is made only when no earlier clone of the same shared object was
                    // found. The new clone is made before it is registered in htShareClone below.
                    if (vfChild == null && vfChildFolder == null)
                    {
                        if (fsoCurrentItem.Type == VaultFSObjectType.File)
                            vfChild = ((VaultFile)fsoCurrentItem).Clone(nTxAction);
                        else // folder
                            vfChildFolder = ((VaultFolder)fsoCurrentItem).Clone(nRevID, hdNewParents, nTxAction, htOrigShares, ref htShareClone);
                    }

                    if (fsoCurrentItem.Type == VaultFSObjectType.File)
                        vfClone.AddFolderEntry(hdNewParents, vfChild);
                    else
                        vfClone.AddFolderEntry(hdNewParents, vfChildFolder);

                    if (IsSharedSourceItem)
                    {
                        if (htShareClone == null)
                            htShareClone = new Hashtable();

                        // The first time a shared id is met, a clone entry is created with this
                        // clone as its owner. For a pinned item the entry holds no object, so a
                        // later unpinned occurrence can fill it in.
                        if (vsfe == null)
                        {
                            if (vfChild != null)
                            {
                                // Only share the child if it's a "regular" share and not a pin share
                                if (fsoCurrentItem.PinnedParentObjVerID != 0)
                                    vfChild = null;

                                htShareClone[fsoCurrentItem.ID] = new VaultShareFolderEntry(fsoCurrentItem.ID, vfClone, vfChild);
                            }
                            else
                            {
                                // Only share the child folder if it's a "regular" share and not a pin share
                                if (fsoCurrentItem.PinnedParentObjVerID != 0)
                                    vfChildFolder = null;

                                htShareClone[fsoCurrentItem.ID] = new VaultShareFolderEntry(fsoCurrentItem.ID, vfClone, vfChildFolder);
                            }
                        }
                        else
                        {
                            // Fills in the object on an entry created by a pinned occurrence once
                            // an unpinned occurrence of the same id is met. After that, every
                            // occurrence adds this clone as an owner.
                            if (vsfe.FSObject == null && fsoCurrentItem.PinnedParentObjVerID == 0)
                            {
                                if (vfChild != null)
                                    vsfe.FSObject = vfChild;
                                else
                                    vsfe.FSObject = vfChildFolder;
                            }

                            vsfe.AddOwner(vfClone);
                        }
                    }
                }
            }

            return vfClone;
        }

        // Non-recursive!!!
        // htShareClone MUST be already set up for this to work!!!
        public VaultFolder Clone(int nTxAction)
        {
            VaultFolder vfClone = new VaultFolder();

            vfClone.CloneMembers(this, nTxAction);

            return vfClone;
        }

        public VaultFolder Clone()
        {
            return Clone(0);
        }

        public VaultFolder Clone(long nRevID, HybridDictionary hdNewParents, Hashtable htOrigShares, ref Hashtable htShareClone)
        {
            return Clone(nRevID, hdNewParents, 0, htOrigShares, ref htShareClone);	// used only for rebind
        }

        // this is expected to be used only on pin folders
        // risky to assume a folder can have multiple parents in a given revision
        public VaultFolders GetParentFolders(long nRevID)
        {
            VaultFolders vfParents = null;
            VaultFolderParents vfParent = null;
            int c;

            lock (_parentlistsync)
            {
                // The search runs newest first, so where ranges overlap, the range added last
                // wins.
                for (c = _alParentFolders.Count - 1; c >= 0; c--)
                {
                    vfParent = (VaultFolderParents)_alParentFolders[c];
                    if (vfParent.FloorRevID <= nRevID && nRevID <= vfParent.CeilingRevID)
                    {
                        vfParents = vfParent.ParentFolders;
                        break;
                    }
                }
            }

            return vfParents;
        }

        /// <summary>
        /// This is called while the transaction at nRevID is being built, which is why the open
        /// latest range is closed just before nRevID.
        /// </summary>
        public void SetParentFolders(long nRevID, VaultFolders vfParents)
        {
            lock (_parentlistsync)
            {
                bool bAddNew = true;
                int c = _alParentFolders.Count - 1;
                if (_alParentFolders.Count > 0)
                {
                    VaultFolderParents vfParent = (VaultFolderParents)_alParentFolders[c];
                    // When the newest range is still open (ceiling long.MaxValue) and began before
                    // nRevID, it is closed at nRevID - 1 and a new open range starts at nRevID.
                    // For example, floor 5 with nRevID 9 gives 5..8 and then 9..MaxValue.
                    if (vfParent.FloorRevID < nRevID && vfParent.CeilingRevID == long.MaxValue)
                        vfParent.CeilingRevID = nRevID - 1;	// it's a safe assumption that we're only setting parent folders while making the current tx
                    else
                    {
                        // Otherwise a new range is added only if no existing range already covers
                        // nRevID. When one does cover it, the call changes nothing and the passed
                        // parents are not stored.
                        for (int d = c; d >= 0; d--)
                        {
                            vfParent = (VaultFolderParents)_alParentFolders[d];
                            if (vfParent.FloorRevID <= nRevID && nRevID <= vfParent.CeilingRevID)
                            {
                                bAddNew = false;
                                break;
                            }
                        }
                    }
                }

                if (bAddNew)
                    _alParentFolders.Add(new VaultFolderParents(nRevID, long.MaxValue, vfParents));
            }
        }

        public VaultFolders GetParentArray(long nRevID, Hashtable htSharedItems, HybridDictionary hdObjectParents, bool bAlsoGetPinnedParents)
        {
            // not pinned, or only interested in pinned parents
            VaultFolders vfList = new VaultFolders();
            // A pinned or pin-source item yields no parents unless bAlsoGetPinnedParents is set.
            if (bAlsoGetPinnedParents || (_nPinFromObjVerID == 0 && _nPinnedParentObjVerID == 0))
            {
                VaultFolders vfParents = GetParentFolders(nRevID);

                // it's not a shared item or there are no shared items
                if (htSharedItems == null || htSharedItems.Count == 0 || !htSharedItems.ContainsKey(_nObjID))
                {
                    int nHashCode = GetHashCode();
                    // When hdObjectParents holds an entry for this object, that entry replaces the
                    // per-revision parents entirely. Both lookups use the same hash code key as
                    // AddFolderEntry.
                    if (hdObjectParents == null || !hdObjectParents.Contains(nHashCode))
                    {
                        if (vfParents != null)
                            vfList.AddRange(vfParents);
                    }
                    else
                    {
                        VaultFolders vfTempParents = (VaultFolders)hdObjectParents[nHashCode];
                        if (vfTempParents != null)
                            vfList.AddRange(vfTempParents);
                    }
                }
                else
                {
                    if (vfParents != null)
                        vfList.AddRange(vfParents);

                    VaultShareFolderEntry vsfe = (VaultShareFolderEntry)htSharedItems[_nObjID];
                    
                    // shared item - derived from a share in an *intermediate* folder
                    // the shared ownerfolders will be the intermediates supposedly
                    if (vsfe.OwnerFolders != null && vsfe.OwnerFolders.Count > 0)
                    {
                        if (bAlsoGetPinnedParents)
                        {
                            // you might find it peculiar we need this nfm but it's needed when we
                            // somehow (due to unusual actions) have more owners than folders containing the owner
                            // usually due to old data being synched from a different history path -- a tough nut to
                            // crack and again i may be over thinking this as it's a relatively small error
                            foreach(VaultFolder vf in vsfe.OwnerFolders)
                            {
                                if(!vfList.Contains(vf))
                                    vfList.Add(vf);
                            }
                        }
                        else
                        {
                            // generally a shared item has just one parent normally
                            // owner folders is an array and it includes all the "copies" that represent one
                            // shared item - "$, and "$/Root" but we're interested only in ONE copy
                            // (using the root's copy is more reliable than using those of an intermediate)

                            foreach(VaultFolder vf in vsfe.OwnerFolders)
                            {
                                // Only an owner whose entry under this search name is this very
                                // instance is counted, so one copy of the share gives one parent.
                                if(!vfList.Contains(vf) && object.ReferenceEquals(vf.GetFolderEntry(_strSearchName), this))
                                    vfList.Add(vf);
                            }
                        }
                    }
					
                    if (bAlsoGetPinnedParents && vsfe.PinnedOwnerFolders != null && vsfe.PinnedOwnerFolders.Count > 0)
                    {
                        foreach(VaultFolder vf in vsfe.PinnedOwnerFolders)
                        {
                            if(!vfList.Contains(vf))
                                vfList.Add(vf);
                        }
                    }
                }
            }

            // Returns null instead of an empty list. Callers treat null as having no parents,
            // which is how the root is detected.
            if (vfList.Count == 0)
                vfList = null;

            return vfList;
        }

        /// <summary>
        /// Ancestors are appended depth first with no check for duplicates. An ancestor reached
        /// through more than one parent is added once for each route.
        /// </summary>
        public void GetParentArrayToRoot(long nRevID, Hashtable htSharedItems, HybridDictionary hdObjectParents, bool bAlsoGetPinnedParents, ref VaultFolders vfParents)
        {
            VaultFolders vfCurrentParents = GetParentArray(nRevID, htSharedItems, hdObjectParents, bAlsoGetPinnedParents);
            if (vfCurrentParents != null)
            {
                vfParents.AddRange(vfCurrentParents);
                foreach (VaultFolder vf in vfCurrentParents)
                    vf.GetParentArrayToRoot(nRevID, htSharedItems, hdObjectParents, bAlsoGetPinnedParents, ref vfParents);
            }
        }

        public VaultFSObject GetFolderEntry(string strName)
        {
            VaultFSObject vfEntry = null;
            if (_htFolderEntries != null)
            {
                // Lookups use the lowercased name, which matches SearchName keys only if
                // SearchName is stored in lowercase.
                vfEntry = (VaultFSObject)_htFolderEntries[strName.ToLower()];
            }

            return vfEntry;
        }

        /// <summary>
        /// This sorts a fresh copy on every call, so each lookup by object id costs a full sort of
        /// the entries.
        /// </summary>
        public VaultFSObject GetFolderEntry(long nObjID)
        {
            VaultFSObject vfEntry = null;

            VaultFSObjects vfsList = GetFolderEntryArray(true);
            // The search uses the sort order of VaultFSObjects. The probe is a dummy file carrying
            // only nObjID, so this works only if that order compares by object id.
            int n = BinarySearch(nObjID, vfsList);
            if (n >= 0)
                vfEntry = vfsList[n];

            return vfEntry;
        }

        public void DeleteFolderEntryByName(HybridDictionary htParentObjects, string strSearchName, int nObjType, int nFSOHashCode)
        {
            if (_htFolderEntries != null && _htFolderEntries.ContainsKey(strSearchName))
            {
                _htFolderEntries.Remove(strSearchName);
                // An empty table is reset to null, and every reader treats a null table as a
                // folder with no entries.
                if (_htFolderEntries.Count == 0)
                    _htFolderEntries = null;

                if (nObjType == VaultFSObjectType.Folder && htParentObjects != null && htParentObjects.Contains(nFSOHashCode))
                {
                    VaultFolders vfParents = (VaultFolders)htParentObjects[nFSOHashCode];
                    if (vfParents.Contains(this))
                        vfParents.Remove(this);
                }
            }
            else
            {
                string strMsg = "";
                if (_htFolderEntries == null)
                    strMsg = "Error deleting from " + Name + ": _htFolderEntries was unexpectedly null";
                else if (!_htFolderEntries.ContainsKey(strSearchName))
                {
                    string strKeys = "";
                    foreach (string strKey in _htFolderEntries.Keys)
                    {
                        strKeys = strKeys + strKey + ", ";
                    }
                    strMsg = "Error deleting from " + Name + ": _htFolderEntries did not contain an entry for " + strSearchName + ". But it did have the following keys {" + strKeys + "}";
                }

                VaultLogManager.Instance.LogMessage(VaultLogEntryType.Error, strMsg);
                throw new VaultTreeException(strMsg);
            }
        }

        // remove from both folderentries and parentfolders
        public void DeleteFolderEntry(HybridDictionary htParentObjects, VaultFSObject fso)
        {
            DeleteFolderEntryByName(htParentObjects, fso.SearchName, fso.Type, fso.GetHashCode());
        }

        /// <summary>
        /// The old key is removed before the new one is added. Adding first would be dropped as a
        /// duplicate whenever the new search name equals the old one.
        /// </summary>
        public void UpdateFolderEntryHashName(HybridDictionary htParentObjects, string strOldSearchName, VaultFSObject fso)
        {
            DeleteFolderEntryByName(htParentObjects, strOldSearchName, fso.Type, fso.GetHashCode());
            AddFolderEntry(htParentObjects, fso);
        }

        // bubblehistoryitem is only for verification history
        public void AddBubbleHistoryItem(byte nHistItemType, long nTxID, int nTxItem, string strMiscInfo1, string strMiscInfo2)
        {
            if (_vfhiHistoryItems == null)
                _vfhiHistoryItems = new VaultFolderHistoryItems();
            _vfhiHistoryItems.Add(new VaultFolderHistoryItem(nHistItemType, nTxID, nTxItem, strMiscInfo1, strMiscInfo2));
        }

        public StringCollection GetObjIDPathsToRootIncludingDeleted(long nRevID, Hashtable htSharedItems, HybridDictionary hdObjectParents, bool bAlsoGetPinnedParents, VaultShareHints vsh)
        {
            string strPath = null;
            StringCollection scPaths = new StringCollection();

            VaultFolders vfParents = GetParentArray(nRevID, htSharedItems, hdObjectParents, bAlsoGetPinnedParents);
            if (vfParents != null)
            {
                // get each parent's paths and append my name to it
                StringCollection scParentPaths = null;

                foreach (VaultFolder vf in vfParents)
                {
                    scParentPaths = vf.GetObjIDPathsToRootIncludingDeleted(nRevID, htSharedItems, hdObjectParents, bAlsoGetPinnedParents, vsh);
                    // A parent that resolves to no path adds nothing, so a chain that is cut off
                    // from the root yields no paths.
                    if (scParentPaths.Count > 0)
                    {
                        // this function is used to get pre-deleted paths
                        // which weren't fetched by vf.GetObjIDPathsToRoot as
                        // die to foldervisitor's sake we only had the deleted links
                        // reg'g the deleted items
                        // gotcha: foldervisitor assumes a file/folder has just one location
                        // but actually it can have two locations. Nature would demand we'd have
                        // two "event chains" each for one location (time of deletion may differ).

                        // however only the last deletion info is recorded versus each location's deletion
                        // it records that it's deleted if it's deleted in one of the chains

                        // so the net result - since foldervisitor can't differentiate between both locations, it'll
                        // end up deleting one path however one with a chain to root.
                        // so the solution for now is not to trust foldervisitor for figuring out existing paths - rather
                        // we'll have to pick this info from fetchhistory itself - for now we'll append such
                        // other unused paths to the existing paths

                        if (vsh != null)
                        {
                            foreach (VaultShareHint vSH in vsh)
                            {
                                // note: it's important to do this *before* adding my (parent's) name to the path
                                if (vSH.DeletionID != 0 && _nObjID == vSH.ID && !scParentPaths.Contains(vSH.ParentPath))
                                    scParentPaths.Add(vSH.ParentPath);
                            }
                        }

                        foreach (string s in scParentPaths)
                        {
                            strPath = s + '/' + _nObjID;
                            if (!scPaths.Contains(strPath))
                                scPaths.Add(strPath);
                        }
                    }
                }
            }
            else if (_strSearchName == "$")
            {
                strPath = _nObjID.ToString();
                if (!scPaths.Contains(strPath))
                    scPaths.Add(strPath);
            }

            return scPaths;
        }

        public StringCollection GetPathsToRoot(long nRevID, Hashtable htSharedItems, HybridDictionary hdObjectParents, bool bLowerCase, bool bAlsoGetPinnedParents)
        {
            string strPath = null;
            StringCollection scPaths = new StringCollection();
            VaultFolders vfParents = GetParentArray(nRevID, htSharedItems, hdObjectParents, bAlsoGetPinnedParents);

            if (vfParents != null)
            {
                // get each parent's paths and append my name to it
                StringCollection scParentPaths = null;

                foreach (VaultFolder vf in vfParents)
                {
                    scParentPaths = vf.GetPathsToRoot(nRevID, htSharedItems, hdObjectParents, bLowerCase, bAlsoGetPinnedParents);
                    foreach (string s in scParentPaths)
                    {
                        strPath = s + '/' + ((bLowerCase) ? _strSearchName : _strName);
                        if (!scPaths.Contains(strPath))
                            scPaths.Add(strPath);
                    }
                }
            }
            else if (_strSearchName == "$")
            {
                strPath = ((bLowerCase) ? _strSearchName : _strName);
                if (!scPaths.Contains(strPath))
                    scPaths.Add(strPath);
            }

            return scPaths;
        }

        // get paths of file/folder as named, and the objids

        // when having the option to refresh named PLUS ids, and in discerning addendums in the folder find
        // we'll have to pass back two string collections for those folders that have arbitrary names
        // to their respective history item's which we are checking

        public void GetPathsToRoot(long nRevID, Hashtable htSharedItems, HybridDictionary hdObjectParents, bool bLowerCase, bool bAlsoGetPinnedParents, out StringCollection scParentNamedPaths, out StringCollection scParentObjIDPaths)
        {
            string strPath = null;

            scParentNamedPaths = new StringCollection();
            scParentObjIDPaths = new StringCollection();

            VaultFolders vfParents = GetParentArray(nRevID, htSharedItems, hdObjectParents, bAlsoGetPinnedParents);
            if (vfParents != null)
            {
                // get each parent's paths and append my name to it
                StringCollection scTempParentPaths = null;
                StringCollection scTempParentObjIDPaths = null;

                foreach (VaultFolder vf in vfParents)
                {
                    vf.GetPathsToRoot(nRevID, htSharedItems, hdObjectParents, bLowerCase, bAlsoGetPinnedParents, out scTempParentPaths, out scTempParentObjIDPaths);
                    // The two output lists stay index aligned because both are filled only when a
                    // new id path is added. Deduplication is by id path, so two paths with the
                    // same name but different ids are both kept.
                    for (int n = 0; n < scTempParentPaths.Count; n++)
                    {
                        // add to obj id paths list list
                        strPath = scTempParentObjIDPaths[n] + '/' + _nObjID;
                        if (!scParentObjIDPaths.Contains(strPath))
                        {
                            scParentObjIDPaths.Add(strPath);
                            scParentNamedPaths.Add(scTempParentPaths[n] + '/' + ((bLowerCase) ? _strSearchName : _strName));
                        }
                    }
                }
            }
            else if (_strSearchName == "$")
            {
                strPath = _nObjID.ToString();
                if (!scParentObjIDPaths.Contains(strPath))
                {
                    scParentObjIDPaths.Add(strPath);
                    scParentNamedPaths.Add(((bLowerCase) ? _strSearchName : _strName));
                }
            }
        }

        public StringCollection GetPathsToRoot(long nRevID, Hashtable htSharedItems, bool bCaseInsensitive, bool bAlsoGetPinnedParents)
        {
            return GetPathsToRoot(nRevID, htSharedItems, null, bCaseInsensitive, bAlsoGetPinnedParents);
        }

        public StringCollection GetObjIDPathsToRoot(long nRevID, Hashtable htSharedItems, HybridDictionary hdObjectParents, bool bAlsoGetPinnedParents)
        {
            string strPath = null;
            StringCollection scPaths = new StringCollection();

            VaultFolders vfParents = GetParentArray(nRevID, htSharedItems, hdObjectParents, bAlsoGetPinnedParents);
            if (vfParents != null)
            {
                // get each parent's paths and append my name to it
                StringCollection scParentPaths = null;
                foreach (VaultFolder vf in vfParents)
                {
                    scParentPaths = vf.GetObjIDPathsToRoot(nRevID, htSharedItems, hdObjectParents, bAlsoGetPinnedParents);
                    foreach (string s in scParentPaths)
                    {
                        strPath = s + '/' + _nObjID;
                        if (!scPaths.Contains(strPath))
                            scPaths.Add(strPath);
                    }
                }
            }
            else if (_strSearchName == "$")
            {
                strPath = _nObjID.ToString();
                if (!scPaths.Contains(strPath))
                    scPaths.Add(strPath);
            }

            return scPaths;
        }

        private void FindAllPathsByID(VaultFSObject searchObj, string basePath, ref StringCollection outputArray)
        {
            // Once an object matches by id the method returns, so nothing below a matching folder
            // is searched.
            if (_nObjID == searchObj.ID)
            {
                outputArray.Add(basePath);
                return;
            }

            if (_htFolderEntries != null)
            {
                if (searchObj.IsFile() == true)
                {
                    // we already know we will not match a file ID
                    VaultFSObjects objs = GetFolderEntryArray(true);
                    // Only files are looked up by binary search among the direct entries.
                    // Subfolders are always searched recursively, because a folder id can match
                    // further down.
                    int match = BinarySearch(searchObj, objs);
                    if (match >= 0)
                    {
                        VaultFSObject fileMatch = objs[match];
                        outputArray.Add(VaultLib.RepositoryPath.Combine(basePath, fileMatch.Name));
                    }
                }

                foreach (VaultFSObject obj in _htFolderEntries.Values)
                {
                    if (obj.Type == VaultFSObjectType.Folder)
                    {
                        // due to we check for ID in this function we always need to iterate our subfolders
                        // we cannot optimize this for file objects - we must at least FindAllPathsByID 
                        // on each subfolder
                        ((VaultFolder)obj).FindAllPathsByID(searchObj, VaultLib.RepositoryPath.Combine(basePath, obj.Name), ref outputArray);
                    }
                }
            }
        }

        public void FindAllPathsByID(VaultFSObject searchObj, ref StringCollection outputArray)
        {
            // The paths start at this folder's Name, not at "$", unless this folder is the root.
            FindAllPathsByID(searchObj, Name, ref outputArray);
        }

        public void FindAllOccurancesByID(VaultFSObject searchObj, ref ArrayList outputArray)
        {
            if (_nObjID == searchObj.ID)
            {
                outputArray.Add(this);
                return;
            }

            if (_htFolderEntries != null)
            {
                if (searchObj.IsFile() == true)
                {
                    // we already know we will not match a file ID
                    VaultFSObjects objs = GetFolderEntryArray(true);
                    int match = BinarySearch(searchObj, objs);
                    if (match >= 0)
                    {
                        VaultFSObject fileMatch = objs[match];
                        outputArray.Add(fileMatch);
                    }
                }

                foreach (VaultFSObject obj in _htFolderEntries.Values)
                {
                    if (obj.Type == VaultFSObjectType.Folder)
                    {
                        // due to we check for ID in this function we always need to iterate our subfolders
                        // we cannot optimize this for file objects - we must at least FindAllPathsByID 
                        // on each subfolder
                        ((VaultFolder)obj).FindAllOccurancesByID(searchObj, ref outputArray);
                    }
                }
            }
        }

        /// <summary>
        /// This is a shallow copy. The clone gets its own table but shares the same child objects.
        /// </summary>
        public VaultFolder ReferenceCopy(int nTxAction)
        {
            VaultFolder updatedVF = Clone(nTxAction);
            if (_htFolderEntries != null)
                updatedVF.FolderEntries = new Hashtable(_htFolderEntries);
            return updatedVF;
        }

        public override void PropagatePinnedParentObjVerID(long nOldFolderObjVerID, long nNewFolderObjVerID)
        {
            if (_nPinnedParentObjVerID == nOldFolderObjVerID)
                _nPinnedParentObjVerID = nNewFolderObjVerID;

            if (_htFolderEntries != null)
            {
                foreach (VaultFSObject fso in _htFolderEntries.Values)
                {
                    fso.PropagatePinnedParentObjVerID(nOldFolderObjVerID, nNewFolderObjVerID);
                }
            }
        }

        public VaultFSObjects GetFolderEntryArray(bool bSortTheArray)
        {
            VaultFSObjects fsos = new VaultFSObjects();

            if (_htFolderEntries != null)
            {
                fsos = new VaultFSObjects(_htFolderEntries.Values);
                if (bSortTheArray)
                    fsos.Sort();
            }

            return fsos;
        }

        public static int BinarySearch(VaultFSObject fso, VaultFSObjects fsoList, bool bSortTheArray)
        {
            int n = -1;
            if (fsoList != null)
            {
                if (bSortTheArray)
                    fsoList.Sort();

                n = fsoList.BinarySearch(fso);
            }

            return n;
        }

        public static int BinarySearch(VaultFSObject fso, VaultFSObjects fsoList)
        {
            return BinarySearch(fso, fsoList, false);
        }

        public static int BinarySearch(long nObjID, VaultFSObjects fsoList)
        {
            // The file object is only a probe that carries the id for the comparison.
            return BinarySearch(new VaultFile(0, nObjID, 0), fsoList, false);
        }

        public void GetSubFolderNames(string strPrefix, ArrayList al)
        {
            if (_htFolderEntries != null)
            {
                string strName = null;
                foreach (VaultFSObject vf in _htFolderEntries.Values)
                {
                    if (vf.Type == VaultFSObjectType.Folder)
                    {
                        strName = string.Format("{0}{1}", strPrefix, vf.SearchName);
                        al.Add(strName);
                        ((VaultFolder)vf).GetSubFolderNames(strName + '/', al);
                    }
                }
            }
        }

        public void GetNonRecursiveSubFolderNames(string strPrefix, ArrayList al)
        {
            if (_htFolderEntries != null)
            {
                string strName = null;
                foreach (VaultFSObject vf in _htFolderEntries.Values)
                {
                    if (vf.Type == VaultFSObjectType.Folder)
                    {
                        strName = string.Format("{0}{1}", strPrefix, vf.SearchName);
                        al.Add(strName);
                    }
                }
            }
        }

        public void GetSubFolders(bool bRecursive, ref VaultFolders folders)
        {
            if (folders == null)
                folders = new VaultFolders();

            if (_htFolderEntries != null && _htFolderEntries.Count > 0)
            {
                VaultFolder vfTemp;
                foreach (VaultFSObject vf in _htFolderEntries.Values)
                {
                    if (vf.Type == VaultFSObjectType.Folder)
                    {
                        vfTemp = (VaultFolder)vf;
                        folders.Add(vfTemp);
                        if (bRecursive)
                            vfTemp.GetSubFolders(bRecursive, ref folders);
                    }
                }
            }
        }

        public void GetFiles(ref List<VaultFile> listFiles)
        {
            if (listFiles == null)
                listFiles = new List<VaultFile>();

            if (_htFolderEntries != null && _htFolderEntries.Count > 0)
            {
                foreach (VaultFSObject vf in _htFolderEntries.Values)
                {
                    if (vf.Type == VaultFSObjectType.File)
                        listFiles.Add((VaultFile)vf);
                }
            }
        }

        public void GetRecursiveFolderAndSubFolders(ref VaultFolders vfSubFolders)
        {
            vfSubFolders.Add(this);

            if (_htFolderEntries != null && _htFolderEntries.Count > 0)
            {
                foreach (VaultFSObject fsoCurrentItem in _htFolderEntries.Values)
                {
                    if (fsoCurrentItem.Type == VaultFSObjectType.Folder)
                        ((VaultFolder)fsoCurrentItem).GetRecursiveFolderAndSubFolders(ref vfSubFolders);
                }
            }
        }

        // the purpose of this function is (during a delete)
        // to check folders to see if we should recursively delete the folder
        // which is a deletable folder only if it has no patches from other parents
        public void GetRecursiveFolderAndSubFoldersForDelete(long nRevID, ref VaultFolders vfSubFolders)
        {
            VaultFolders vfParents = GetParentFolders(nRevID);
            bool bProcessSubFolders = false;
            // A folder with more than one parent at nRevID is still reachable from elsewhere. It
            // and its subtree are left out of the delete set.
            if (vfParents == null || vfParents.Count <= 1)
            {
                vfSubFolders.Add(this);
                bProcessSubFolders = true;
            }

            if (bProcessSubFolders && _htFolderEntries != null && _htFolderEntries.Count > 0)
            {
                foreach (VaultFSObject fsoCurrentItem in _htFolderEntries.Values)
                {
                    if (fsoCurrentItem.Type == VaultFSObjectType.Folder)
                        ((VaultFolder)fsoCurrentItem).GetRecursiveFolderAndSubFoldersForDelete(nRevID, ref vfSubFolders);
                }
            }
        }
        
        public void AddFoldersToShareEntryOwnerFolders(VaultAffectedShareFolderEntries asfeArray)
        {
            if (_htFolderEntries != null && _htFolderEntries.Count > 0)
            {
                foreach (VaultFSObject fsoCurrentItem in _htFolderEntries.Values)
                {
                    if (fsoCurrentItem.Type == VaultFSObjectType.Folder)
                            ((VaultFolder)fsoCurrentItem).AddFoldersToShareEntryOwnerFolders(asfeArray);

                    // The recursion into subfolders runs first, so deeper folders are registered
                    // as owners before this one. Each child adds this folder as an owner at most
                    // once, because the loop breaks on the first match.
                    foreach (VaultAffectedShareFolderEntry vasfe in asfeArray)
                    {
                        if ((vasfe.Type == VaultAffectedShareFolderEntryType.AffectsOwnerFolder ||
                            vasfe.Type == VaultAffectedShareFolderEntryType.AffectsPinnedOwnerFolder) &&
                            vasfe.ShareFolderEntry.ID == fsoCurrentItem.ID && vasfe.Folder.ID == _nObjID)
                        {
                            vasfe.ShareFolderEntry.AddOwner(this);
                            break;
                        }
                    }
                }
            }
        }

        public void BubbleChange(HybridDictionary htParentObjects)
        {
            // Bubbled marks a folder that was only touched through a descendant. An action that is
            // already set is never overwritten.
            if (TxAction == VaultStatusTxActionType.None)
                TxAction = VaultStatusTxActionType.Bubbled;

            int nHashCode = GetHashCode();
            if (htParentObjects.Contains(nHashCode))
            {
                VaultFolders vfParents = (VaultFolders)htParentObjects[nHashCode];
                if (vfParents != null && vfParents.Count > 0)
                {
                    foreach (VaultFolder vfParent in vfParents)
                    {
                        vfParent.BubbleChange(htParentObjects);
                    }
                }
            }
            else
                throw new Exception("tried to bubble a folder that didn't have a reference copy");
        }

        /// <summary>
        /// Translates an absolute non-case-sensitive path to objects on the server.  This is for
        /// compatibility with the less-informed API methods that only have access to paths.
        /// This method is case INsensitive.
        /// </summary>
        /// <param name="strAbsolutePath">The path to work with.</param>
        /// <param name="vfRoot">The starting folder for the path.</param>
        /// <param name="namespaceChanges">The servers set of tracked changed paths.</param>
        /// <param name="fsoList">The objects that were traversed in the given path.</param>
        /// <returns>A system error code for this operation.  0 = Success.</returns>
        public static int GetObjectsByPath(string strAbsolutePath, VaultFolder vfRoot, HybridDictionary namespaceChanges, out VaultFSObjects fsoList, out int nPinCount)
        {
            // A path recorded as renamed within the pending changes is resolved through its mapped
            // path.
            if (namespaceChanges.Contains(strAbsolutePath))
                return GetObjectsByPath((string)namespaceChanges[strAbsolutePath], vfRoot, out fsoList, out nPinCount);
            else
                return GetObjectsByPath(strAbsolutePath, vfRoot, out fsoList, out nPinCount);
        }

        /// <summary>
        /// Translates an absolute non-case-sensitive path to objects on the server.  This is for
        /// compatibility with the less-informed API methods that only have access to paths.
        /// This method is case INsensitive.
        /// </summary>
        /// <param name="strAbsolutePath">The path to work with.</param>
        /// <param name="vfRoot">The starting folder for the path.</param>
        /// <param name="fsoList">The objects that were traversed in the given path.</param>
        /// <returns>A system error code for this operation.  0 = Success.</returns>
        public static int GetObjectsByPath( string strAbsolutePath, VaultFolder vfRoot, out VaultFSObjects fsoList, out int nPinCount )
		{
            fsoList = null;
            nPinCount = 0;

			if(vfRoot == null)
                return 1008; // Should almost never happen

            if (strAbsolutePath == null || strAbsolutePath.Length == 0)
                return 1206; // Should almost never happen

            int nReturn = 0;

			string[] split = strAbsolutePath.Split('/');
			
			// The first path segment must match the root, otherwise the call returns 1206. For
			// example, "$/a/b" returns the objects [$, a, b], and nPinCount counts the pinned ones
			// among them.
			if( vfRoot.MatchName( split[0] ) )
			{
                VaultFolder parent = vfRoot;
				VaultFSObject found = vfRoot;
                fsoList = new VaultFSObjects();
                fsoList.Add(found);

                // we can't cari along an unpinned folder, so once we get to an unpinned folder we
                // break out
                for (int n = 1, c = split.Length; n < c; n++)
				{
					string item = split[ n ];
                    if (item.Length > 0)
                        found = null; // reset for each non-empty segment

                    // Empty segments from doubled slashes or a trailing slash are skipped.
                    if (item.Length > 0)
					{
                        found = parent.GetFolderEntry( item );
						if( found != null )
						{
                            fsoList.Add(found);
                            if (found.PinFromObjVerID != 0)
                                nPinCount++;
							// parent only moves into a folder when more segments follow. If a file
							// sits mid path, the next segment is looked up again in the same
							// parent.
							if( n + 1 < c && found.Type == VaultFSObjectType.Folder )
							{
                                parent = (VaultFolder)found;
							}
						}
					}

                    if (item.Length > 0 && found == null)
                        break;
				}

                // A missing segment discards the partial result, so a caller never receives a
                // partial list.
                if (found == null)
                {
                    nPinCount = 0;
                    fsoList.Clear();
                    fsoList = null;
                }
			} // end if

			if( fsoList == null ) 
			{
                nReturn = 1206;
			}

            return nReturn;
		}
		
        public void GetBubbledFolders(ref VaultFolders fsoList)
        {
            if (_nTxAction == VaultStatusTxActionType.Bubbled)
                fsoList.Add(this);

            // Only folders that carry some transaction action are descended, so an untouched
            // subtree is skipped.
            if (_nTxAction != VaultStatusTxActionType.None && _htFolderEntries != null)
            {
                foreach (VaultFSObject vfs in _htFolderEntries.Values)
                {
                    if (vfs.Type == VaultFSObjectType.Folder)
                        ((VaultFolder)vfs).GetBubbledFolders(ref fsoList);
                }
            }
        }
        
        public void RemoveRevisionParents(long nRevID)
        {
            int n;

            lock (_parentlistsync)
            {
                if (_alParentFolders.Count > 0)
                {
                    // The loop header never advances: "n++, n--" leaves n at 0, so the loop only
                    // ends on the break or when the list is empty. Each pass looks at the oldest
                    // range and removes it while its ceiling is at or below nRevID, so ranges that
                    // close after nRevID and every later range are kept.
                    for (n = 0; n < _alParentFolders.Count; n++, n--)
                    {
                        if (((VaultFolderParents)_alParentFolders[0]).CeilingRevID > nRevID)
                            break;
                        _alParentFolders.RemoveAt(0);
                    }
                }
            }

            if (_htFolderEntries != null && _htFolderEntries.Count > 0)
            {
                foreach (VaultFSObject vfs in _htFolderEntries.Values)
                {
                    if (vfs.Type == VaultFSObjectType.Folder)
                        ((VaultFolder)vfs).RemoveRevisionParents(nRevID);
                }
            }
        }

        // this function does one important thing - for each child folder
        // it kills off it's last set of parents if any of the parents were "deleted"
        // in the current cp.... this is to force a clean set of parents
        // to get set in setparentfolders when a subsequent rename is issued
        // on the child folder... a bit hacky, but it fixes 900 or so
        // web test cases
        public void CloseOutParentFolder(long nClosedOutTxID, long nNewTxID, Hashtable htSharedItems)
        {
            if (_alParentFolders.Count > 0)
            {
                VaultFolderParents vfp = (VaultFolderParents)_alParentFolders[_alParentFolders.Count - 1];
                // Only an open range with a single parent that began by nClosedOutTxID is closed.
                // Ranges with several parents stay open.
                if (vfp.ParentFolders.Count == 1 && vfp.FloorRevID <= nClosedOutTxID && vfp.CeilingRevID == long.MaxValue)
                    vfp.CeilingRevID = nClosedOutTxID;
            }

            if (_htFolderEntries != null)
            {
                StringCollection scTestPaths;

                foreach (VaultFSObject vfs in _htFolderEntries.Values)
                {
                    if (vfs.Type == VaultFSObjectType.Folder)
                    {
                        scTestPaths = ((VaultFolder)vfs).GetPathsToRoot(nNewTxID, htSharedItems, true, true);
                        // The recursion continues only into children that have no path to the root
                        // at nNewTxID.
                        if (scTestPaths.Count == 0)
                            ((VaultFolder)vfs).CloseOutParentFolder(nClosedOutTxID, nNewTxID, htSharedItems);
                    }
                }
            }
        }
    } // end class
}
