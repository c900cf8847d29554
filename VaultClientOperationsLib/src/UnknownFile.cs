namespace VaultClientOperationsLib
{
	/// <summary>
	/// A file on disk in a working folder that matches a repository file but has no baseline
	/// there, i.e. the client does not know which version it holds (ClientInstance.ResolveUnknownFiles
	/// links it to the repository file).
	/// </summary>
	public class UnknownFile
	{
		private VaultClientFile _file;
		private string _strDiskFilePath;
		private string _strDiskFolderPath;

		/// <summary>
		/// The disk file strDiskFilePath, in the local folder strDiskFolderPath, that stands for
		/// the repository file file.
		/// </summary>
		public UnknownFile( VaultClientFile file, string strDiskFilePath, string strDiskFolderPath )
		{
			_file = file;
			_strDiskFilePath = strDiskFilePath;
			_strDiskFolderPath = strDiskFolderPath;
		}

		/// <summary>The repository file.</summary>
		public VaultClientFile File
		{
			get { return _file; }
		}

		/// <summary>The file on disk.</summary>
		public string DiskFilePath
		{
			get { return _strDiskFilePath; }
		}

		/// <summary>The local folder that holds the file.</summary>
		public string DiskFolderPath
		{
			get { return _strDiskFolderPath; }
		}
	}
}
