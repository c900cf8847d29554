namespace VaultClientPresentationLib
{
	/// <summary>
	/// A document open in the IDE when its changes are shelved: its disk path and the line its
	/// caret is on (-1 when unknown), kept so that unshelving can put the caret back.
	/// </summary>
	public class ShelvesetItemIDEInfo
	{
		private string _strDiskPath;
		private int _nLineNumber;

		/// <summary>The open document strDiskPath with its caret on line nLineNumber (-1: unknown).</summary>
		public ShelvesetItemIDEInfo(string strDiskPath, int nLineNumber)
		{
			_strDiskPath = strDiskPath;
			_nLineNumber = nLineNumber;
		}

		/// <summary>The document's path on disk.</summary>
		public string DiskPath
		{
			get { return _strDiskPath; }
		}

		/// <summary>The caret's line, or -1 when unknown.</summary>
		public int LineNumber
		{
			get { return _nLineNumber; }
		}
	}
}
