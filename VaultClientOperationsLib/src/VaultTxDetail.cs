namespace VaultClientOperationsLib
{
	/// <summary>
	/// A committed transaction as the client sees it: who made it, its comment and its items.
	/// </summary>
	public class VaultTxDetail
	{
		private long _nTxID;
		private int _nUserID;
		private string _strUserLogin = string.Empty;
		private string _strComment;
		private VaultLib.VaultTxDetailHistoryItem[] _arItems = new VaultLib.VaultTxDetailHistoryItem[0];

		public VaultTxDetail()
		{
		}

		/// <summary>
		/// The transaction (the repository's revision it produced).
		/// </summary>
		public long TxID
		{
			get { return _nTxID; }
			set { _nTxID = value; }
		}

		/// <summary>
		/// The user who committed the transaction.
		/// </summary>
		public int UserID
		{
			get { return _nUserID; }
			set { _nUserID = value; }
		}

		public string UserLogin
		{
			get { return _strUserLogin; }
			set { _strUserLogin = value; }
		}

		/// <summary>
		/// The change set comment (null when none was given).
		/// </summary>
		public string Comment
		{
			get { return _strComment; }
			set { _strComment = value; }
		}

		/// <summary>
		/// The transaction's items, each with its history rows.
		/// </summary>
		public VaultLib.VaultTxDetailHistoryItem[] Items
		{
			get { return _arItems; }
			set { _arItems = value; }
		}
	}
}
