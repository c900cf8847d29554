namespace VaultClientOperationsLib
{
	/// <summary>
	/// How a ClientInstance treats working folders: whether files must be checked out
	/// before editing, what happens to the working copy after a check in, whether fetched
	/// files are writable, the lock kind of check outs, whether unchanged files are checked in,
	/// which time fetched files get (a SetFileTimeType), whether local deletions follow the
	/// repository's, and the merge to use on a get (a MergeType; -1 asks).
	/// </summary>
	public class WorkingFolderOptions
	{
		public bool RequireCheckOut;
		public LocalCopyType LocalCopy;
		public MakeWritableType MakeWritable;
		public bool ExclusiveLocks;
		public bool CheckInUnchanged;
		public int FileTime;
		public bool PerformDeletions;
		public int Merge;

		public WorkingFolderOptions( bool bRequireCheckOut, LocalCopyType localCopy, MakeWritableType makeWritable, bool bExclusiveLocks,
			bool bCheckInUnchanged, int nFileTime, bool bPerformDeletions, int nMerge )
		{
			RequireCheckOut = bRequireCheckOut;
			LocalCopy = localCopy;
			MakeWritable = makeWritable;
			ExclusiveLocks = bExclusiveLocks;
			CheckInUnchanged = bCheckInUnchanged;
			FileTime = nFileTime;
			PerformDeletions = bPerformDeletions;
			Merge = nMerge;
		}

		/// <summary>The options a new client starts with.</summary>
		public WorkingFolderOptions() : this( true, LocalCopyType.Leave, MakeWritableType.Off, false, false, (int)SetFileTimeType.Current, true, -1 )
		{
		}
	}
}
