using System;

using VaultLib;

namespace VaultClientNetLib
{
	/// <summary>
	/// Find in files: the server searches the indexed contents of a repository's files.
	/// </summary>
	public partial class VaultConnection
	{
		/// <summary>
		/// Searches the files below q.FolderPath (q.Recursive, q.IncludeFiles, q.ExcludeFiles);
		/// arData holds one entry per matching file. The status code of the server comes back
		/// (e.g. NOT_INDEXED when the repository is not indexed).
		/// </summary>
		public int FindInFilesByFolder( FindInFilesByFolderQuery q, out FindInFilesData[] arData )
		{
			return Svc.FindInFilesByFolder( q, false, out arData );
		}

		/// <summary>
		/// Searches the files q.Files (repository paths); see FindInFilesByFolder.
		/// </summary>
		public int FindInFilesByFileList( FindInFilesByFileListQuery q, out FindInFilesData[] arData )
		{
			return Svc.FindInFilesByFileList( q, false, out arData );
		}
	}
}
