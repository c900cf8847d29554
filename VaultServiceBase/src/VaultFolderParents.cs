/*
 * Stores the parent folders an item had over a span of revisions, from FloorRevID to CeilingRevID.
 * Instances sort by floor revision; only the ceiling can be changed after construction.
 */
using System;

namespace VaultServiceBase
{
	internal class VaultFolderParents : IComparable
	{
		protected long _nFloorRevID;
		protected long _nCeilingRevID;
		protected VaultFolders _vfParentFolders;

		public VaultFolderParents(long nBegRevID, long nEndRevID, VaultFolders vfParents)
		{
			_nFloorRevID = nBegRevID;
			_nCeilingRevID = nEndRevID;
			_vfParentFolders = vfParents;
		}

		public long FloorRevID
		{
			get { return _nFloorRevID; }
		}

		public long CeilingRevID
		{
			set { _nCeilingRevID = value; }
			get { return _nCeilingRevID; }
		}

		public VaultFolders ParentFolders
		{
			get { return _vfParentFolders; }
		}

		public int CompareTo(Object o)
		{
			// Compares floor revisions only, so two spans with the same floor compare equal
			// whatever their ceilings.
			return ((IComparable)_nFloorRevID).CompareTo((long)((VaultFolderParents)o).FloorRevID);
		}
	}
}
