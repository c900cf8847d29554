using System;
using System.IO;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// A change set item of a folder import whose file content comes from the export file, not
	/// from a local file: the file's length and CRC, and the delta that makes it, DeltaLength
	/// bytes at DeltaStreamPosition of DeltaStream. Commit_FolderImport sends that delta.
	/// </summary>
	public interface IChangeSetItemImportDelta
	{
		/// <summary>The file's length.</summary>
		long FileLength { get; }

		/// <summary>The CRC of the whole file.</summary>
		uint FileCRC { get; }

		/// <summary>The length of the delta in DeltaStream.</summary>
		long DeltaLength { get; }

		/// <summary>Where the delta starts in DeltaStream.</summary>
		long DeltaStreamPosition { get; }

		/// <summary>The stream holding the delta (the export file).</summary>
		Stream DeltaStream { get; }
	}
}
