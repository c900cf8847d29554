namespace VaultClientOperationsLib
{
	/// <summary>
	/// The status of a repository file in its working folder, as WorkingFolder.GetStatus
	/// works it out from the baseline (the version last fetched: its length, time and CRC)
	/// and the file on disk.
	/// </summary>
	public enum WorkingFolderFileStatus
	{
		/// <summary>The file is not under source control.</summary>
		NotControlled = 0,
		/// <summary>Unmodified, and the working folder has the latest version.</summary>
		Current,
		/// <summary>Modified and based on the latest version ("Edited").</summary>
		FileModified,
		/// <summary>Checked out by this user here and not modified.</summary>
		FileCheckedOut,
		/// <summary>Modified without a check out, based on the latest version ("Renegade").</summary>
		NotLatestRenegade,
		/// <summary>Modified without a check out and based on an older version.</summary>
		NotLatestChanged,
		/// <summary>Modified and based on an older version: it needs a merge ("Needs Merge").</summary>
		Conflict,
		/// <summary>A Get merged the latest version into the modified file; the merge waits to be resolved.</summary>
		Merged,
		/// <summary>Unmodified but older than the latest version ("Old").</summary>
		LatestNotInWorkingFolder,
		/// <summary>Fetched before, but no longer on disk.</summary>
		Missing,
		/// <summary>Never fetched into the working folder and not on disk.</summary>
		NotInWorkingFolder,
		/// <summary>On disk, but with no baseline to compare with ("Unknown").</summary>
		NotManaged,
		/// <summary>Pinned in the repository.</summary>
		Pinned,
		/// <summary>Added to the pending change set, not yet committed.</summary>
		New,
		/// <summary>Checked out by this user (shared lock).</summary>
		LocalCheckedOut,
		/// <summary>Checked out exclusively by this user.</summary>
		LocalCheckedOutExclusive,
		/// <summary>Deleted in the repository while checked out by another user.</summary>
		ObsoleteAndCheckedOutOther,
		/// <summary>A file on disk outside the repository (a ghost).</summary>
		NEW_EXTERNAL,
		/// <summary>A file in the working folder with no repository file of that name.</summary>
		EXTRA
	}
}
