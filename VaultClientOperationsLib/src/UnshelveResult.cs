namespace VaultClientOperationsLib
{
	/// <summary>
	/// One line of an unshelve's report: the item, what happened to it, where it went, and
	/// whether that was a failure.
	/// </summary>
	public class UnshelveResult
	{
		private string _strName;
		private string _strMessage;
		private string _strLocalPath;
		private bool _bError;

		public UnshelveResult( string strName, string strMessage, string strLocalPath, bool bError )
		{
			_strName = ( strName != null ) ? strName : string.Empty;
			_strMessage = ( strMessage != null ) ? strMessage : string.Empty;
			_strLocalPath = ( strLocalPath != null ) ? strLocalPath : string.Empty;
			_bError = bError;
		}

		/// <summary>The item's name.</summary>
		public string Name
		{
			get { return _strName; }
		}

		/// <summary>What happened.</summary>
		public string Message
		{
			get { return _strMessage; }
		}

		/// <summary>The local folder the item went to (empty when none).</summary>
		public string LocalPath
		{
			get { return _strLocalPath; }
		}

		/// <summary>True when the item did not come back (cleanly).</summary>
		public bool IsError
		{
			get { return _bError; }
		}
	}
}
