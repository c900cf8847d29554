/*
 * Tracks one object shared by several folders, keeping the folders that own it in two lists:
 * unpinned owners and pinned owners. AddOwner chooses the list from the folder's pin fields, and
 * Remove and Replace act on whichever list holds the folder. OwnerCount and HasUnpinnedInstance
 * derive answers by scanning those lists, and Clone builds new lists while sharing the same item
 * object.
 */
using System.Collections;
using VaultServiceBase;

namespace VaultServiceBase
{
	public class VaultShareFolderEntry
	{
		protected long				_nObjID;
		protected VaultFSObject		_fsoFSObject;
		protected VaultFolders		_vfOwners = new VaultFolders();
		protected VaultFolders		_vfPinnedOwners = new VaultFolders();

		public VaultShareFolderEntry()
		{
		}

		public VaultShareFolderEntry(long nObjID, VaultFolder vfParent, VaultFSObject fsoItem)
		{
			_nObjID = nObjID;
			_fsoFSObject = fsoItem;

			if (vfParent != null)
				AddOwner(vfParent);
		}

		public long ID
		{
			get { return _nObjID; }
			set { _nObjID = value; }
		}

		public VaultFSObject FSObject
		{
			get { return _fsoFSObject; }
			// Keeps ID in step with the assigned item; assigning null clears the item but leaves
			// the old ID.
			set {
				if (value != null)
					ID = value.ID;
				_fsoFSObject = value;
			}
		}

		public VaultFolders OwnerFolders
		{
			get { return _vfOwners; }
			set { if (value != null) _vfOwners = value; }
		}

		public VaultFolders PinnedOwnerFolders
		{
			get { return _vfPinnedOwners; }
			set { if (value != null) _vfPinnedOwners = value; }
		}

		public int OwnerCount
		{
			get { 
				// Counts distinct folder IDs across both lists, so a folder with ID 5 listed as
				// pinned and unpinned counts once.
				Hashtable htOwners = new Hashtable();

				foreach (VaultFolder vfOwner in _vfOwners)
					htOwners[vfOwner.ID] = vfOwner;
				foreach (VaultFolder vfOwner in _vfPinnedOwners)
					htOwners[vfOwner.ID] = vfOwner;

				return htOwners.Count; 
			}
		}

		public bool HasUnpinnedInstance()
		{
			VaultFSObject fsoEntry;

			// Only the unpinned list is searched, and the match is the entry with this ID in each
			// folder, which must exist and have PinFromObjVerID 0.
			foreach (VaultFolder owner in OwnerFolders)
			{
				fsoEntry = owner.GetFolderEntry(this.ID);
				if ((fsoEntry != null) && (fsoEntry.PinFromObjVerID == 0))
				{
					return true;
				}
			}
			return false;
		}

		public VaultShareFolderEntry Clone()
		{
			// Passing null as parent avoids adding an owner before the lists are replaced with new
			// collections; the item object itself is shared with this entry.
			VaultShareFolderEntry vsfeMain = new VaultShareFolderEntry(_nObjID, null, _fsoFSObject);
			
			vsfeMain.OwnerFolders = new VaultFolders(_vfOwners);
			vsfeMain.PinnedOwnerFolders = new VaultFolders(_vfPinnedOwners);

			return vsfeMain;
		}

		public bool ContainsOwner(VaultFolder vfOwner)
		{
			bool bContains = _vfOwners.Contains(vfOwner);
			if (!bContains)
				bContains = _vfPinnedOwners.Contains(vfOwner);

			return bContains;
		}

		public int AddOwner(VaultFolder vfOwner)
		{
			// A folder counts as pinned when it is pinned itself or has a pinned parent value
			// other than 0 and -1.
			if ((vfOwner.PinFromObjVerID != 0) || ((vfOwner.PinnedParentObjVerID != 0) && (vfOwner.PinnedParentObjVerID != -1)))
			{
				if (!_vfPinnedOwners.Contains(vfOwner))
				{
					return _vfPinnedOwners.Add(vfOwner);
				}
			}
			else if (!_vfOwners.Contains(vfOwner))
			{
				// The unpinned list holds at most one folder per ID: a different folder instance
				// with an ID already present is refused with -1.
				foreach (VaultFolder vfTmp in _vfOwners)
				{
					if (vfTmp.ID == vfOwner.ID)
						return -1;
				}

				return _vfOwners.Add(vfOwner);
			}
			return -1;
		}

		public void RemoveOwner(VaultFolder vfOwner)
		{
			if (_vfOwners.Contains(vfOwner))
				_vfOwners.Remove(vfOwner);
			else if (_vfPinnedOwners.Contains(vfOwner))
				_vfPinnedOwners.Remove(vfOwner);
		}

		/// <summary>
		/// The new folder goes into the list that held the old one without re-checking its pin
		/// fields; nothing happens when neither list holds the old folder.
		/// </summary>
		public void ReplaceOwnerFolder(VaultFolder vfOld, VaultFolder vfNew)
		{
			if ((_vfOwners != null) && (_vfOwners.Contains(vfOld)))
			{
				_vfOwners.Remove(vfOld);
				_vfOwners.Add(vfNew);
			}
			else if ((_vfPinnedOwners != null) && (_vfPinnedOwners.Contains(vfOld)))
			{
				_vfPinnedOwners.Remove(vfOld);
				_vfPinnedOwners.Add(vfNew);
			}
		}
	}
}
