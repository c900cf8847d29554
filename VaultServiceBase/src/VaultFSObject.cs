/*
 * Holds the shared state of a versioned file or folder item: IDs, version, names, dates,
 * transaction action, pin and branch flags, and an attached data object. Subclasses set the type
 * code and implement how a change of pinned parent is pushed down to them. GetHashCode hands each
 * instance a process-wide unique number on first use. SetTxDirectModified uses that number to
 * register or unregister the instance in a caller-supplied table. Check validates a folder-to-item
 * path by looking each item up in its parent's entries.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

using VaultLib;

namespace VaultServiceBase
{
	[Serializable]
	public abstract class VaultFSObject : IComparable
	{
		// Counter to generate pseudo hash code
		private static int				_globalCounter = int.MinValue + 1;
		/// <summary>
		/// Stays int.MinValue until GetHashCode first runs, then keeps that instance's assigned
		/// number for its lifetime.
		/// </summary>
		private int						_pseudoHashCode = int.MinValue;
		protected long					_nObjVerID = -1;
		protected long					_nObjID = -1;
		protected long					_nObjVersion = -1;
		protected ushort				_nType;
		protected string				_strName;
		protected string				_strName2;
		protected VaultDateTime			_dtModifiedDate = VaultDateTime.Now;
		protected VaultDateTime			_dtTxDate = VaultDateTime.Now;
		protected int					_nTxAction;
		protected long					_nPinFromObjVerID;
		protected long					_nPinnedParentObjVerID;
		protected bool					_bSnapshot;
		protected bool					_bBranched;
		protected bool					_bVirtual;
		protected object				_oItemData;
		/// <summary>
		/// Lower-case copy of _strName kept by the Name setter and used for case-insensitive
		/// lookups; it stays null until Name is first set.
		/// </summary>
		protected string				_strSearchName;
		protected bool					_bTxDirectModified;

		public VaultFSObject()
		{
		}

		/// <summary>
		/// Values of Type (the same as VaultFSObjectType).
		/// </summary>
		public class FSObjectType
		{
			public const ushort FOLDER = VaultFSObjectType.Folder;
			public const ushort FILE = VaultFSObjectType.File;
		}

		/// <summary>
		/// True when fsoPath is a path as GetObjectsByPath returns it: not empty, no null item, and
		/// every item but the last a folder holding the next one.
		/// </summary>
		public static bool Check(VaultFSObjects fsoPath)
		{
			if (fsoPath == null || fsoPath.Count == 0)
				return false;

			for (int i = 0; i < fsoPath.Count; i++)
			{
				if (fsoPath[i] == null)
					return false;
				if (i > 0)
				{
					VaultFolder vfParent = fsoPath[i - 1] as VaultFolder;
					// The entry found by search name must be this very instance, so a same-named
					// but different object in the parent also fails the check.
					if (vfParent == null || vfParent.GetFolderEntry(fsoPath[i].SearchName) != fsoPath[i])
						return false;
				}
			}
			return true;
		}

		public long ObjVerID
		{
			set { _nObjVerID = value; }
			get { return _nObjVerID; }
		}

		public ushort Type
		{
			set { _nType = value; }
			get { return _nType; }
		}

		public long ID
		{
			set { _nObjID = value; }
			get { return _nObjID; }
		}

		public long Version
		{
			set { _nObjVersion = value; }
			get { return _nObjVersion; }
		}

		public string Name
		{
			// Setting a null name throws when ToLower is called, so SearchName is never left out
			// of step with a non-null name.
			set { _strName = value; _strSearchName = _strName.ToLower(); }
			get { return _strName; }
		}

		public string Name2
		{
			set { _strName2 = value; }
			get { return _strName2; }
		}

		public VaultDateTime ModifiedDate
		{
			set { _dtModifiedDate = value; }
			get { return _dtModifiedDate; }
		}

		public VaultDateTime TxDate
		{
			set { _dtTxDate = value; }
			get { return _dtTxDate; }
		}

		public int TxAction 
		{
			set { _nTxAction = value; }
			get { return _nTxAction; }
		}

		public long PinFromObjVerID
		{
			set { _nPinFromObjVerID = value; }
			get { return _nPinFromObjVerID; }
		}

		public long PinnedParentObjVerID
		{
			set { _nPinnedParentObjVerID = value; }
			get { return _nPinnedParentObjVerID; }
		}

		public string SearchName
		{
			get { return _strSearchName; }
		}

		public bool Snapshot
		{
			set { _bSnapshot = value; }
			get { return _bSnapshot; }
		}

		public bool Branched
		{
			set { _bBranched = value; }
			get { return _bBranched; }
		}

		public bool Virtual
		{
			set { _bVirtual = value; }
			get { return _bVirtual; }
		}

		public bool TxDirectModified
		{
			get { return _bTxDirectModified; }
		}

		/// <summary>
		/// With a table, true stores this object under its pseudo hash code (replacing any entry
		/// with that key) and false removes that key if present; with a null table only the flag
		/// changes.
		/// </summary>
		public void SetTxDirectModified(bool bTxDirectModified, HybridDictionary htTxModifiedItems)
		{
			if (htTxModifiedItems != null)
			{
				int nHashCode = this.GetHashCode();

				if (!bTxDirectModified && htTxModifiedItems.Contains(nHashCode)) 
					htTxModifiedItems.Remove(nHashCode);
				else if (bTxDirectModified)
					htTxModifiedItems[nHashCode] = this;
			}
				
			_bTxDirectModified = bTxDirectModified;
		}

		/// <summary>
		/// Clears the flag without touching any table that SetTxDirectModified filled, so the
		/// caller must remove the entry itself if needed.
		/// </summary>
		public void ResetTxDirectModified()
		{
			_bTxDirectModified = false;
		}

		abstract public void PropagatePinnedParentObjVerID(long nOldFolderObjVerID, long nNewFolderObjVerID);

		public object ItemData
		{
			set { _oItemData = value; }
			get { return _oItemData; }
		}

		/// <summary>
		/// Compares lower-cased forms, so "Readme.TXT" matches an item named "README.txt"; a null
		/// argument throws, and before Name is set nothing matches.
		/// </summary>
		public bool MatchName(string strMatch)
		{
			return (_strSearchName == strMatch.ToLower());
		}

		/// <summary>
		/// Copies field by field, so ItemData ends up referring to the same object as in the
		/// source; SearchName is taken as stored rather than rebuilt from the name.
		/// </summary>
		public virtual void CloneMembers(VaultFSObject fso)
		{
			_nObjVerID = fso.ObjVerID;
			_nType = fso.Type;
			_nObjID = fso.ID;
			_nObjVersion = fso.Version;
			_strName = fso.Name;
			_strName2= fso.Name2;
			_dtModifiedDate = fso.ModifiedDate;
			_dtTxDate = fso.TxDate;
			_nTxAction = fso.TxAction;
			_nPinFromObjVerID = fso.PinFromObjVerID;
			_nPinnedParentObjVerID = fso.PinnedParentObjVerID;
			_bSnapshot = fso.Snapshot;
			_bBranched = fso.Branched;
			_bVirtual = fso.Virtual;
			_oItemData = fso.ItemData;
			_strSearchName = fso.SearchName;
		}

		public virtual void CloneMembers(VaultFSObject fso, int nTxAction)
		{
			CloneMembers(fso);
			_nTxAction = nTxAction;
		}

		/// <summary>
		/// Orders by object ID only; an argument that is not a VaultFSObject throws
		/// InvalidCastException.
		/// </summary>
		public int CompareTo(Object o)
		{
			return ((IComparable)_nObjID).CompareTo((long)((VaultFSObject)o).ID);
		}

		public bool IsFolder()
		{
			return (_nType == 1);
		}

		public bool IsFile()
		{
			return (_nType == 2);
		}

		public override int GetHashCode()
		{
			// Double locking: the instance lock makes the first-use check and assignment happen
			// once per object, and the type lock serialises the shared counter across all
			// instances.
			lock (this)
			{
				if (_pseudoHashCode == int.MinValue)
				{
					lock (typeof(VaultFSObject))
					{
						// The first object asked gets int.MinValue + 1, the next int.MinValue + 2,
						// and so on, so codes depend on the order of first calls, not on content.
						_pseudoHashCode = _globalCounter;
						_globalCounter++;
					}
				}
			}
			return _pseudoHashCode;
		}
	}

	// Note that this comparer imposes orderings that are inconsistent with equals.
	public class VaultFSObjectNameComparer : IComparer
	{
		/// <summary>
		/// Uses the culture-invariant comparer on Name, so two items with equal names compare as 0
		/// even when their IDs differ.
		/// </summary>
		int IComparer.Compare(object x, object y)
		{
			return Comparer.DefaultInvariant.Compare(((VaultFSObject)x).Name, ((VaultFSObject)y).Name);
		}
	}
}
