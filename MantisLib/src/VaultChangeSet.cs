using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A Vault change set linked to an item comment.
	/// </summary>
	[Serializable]
	public class VaultChangeSet
	{
		private int _msgID;
		private int _repID;
		private long _txID;
		private VaultChangeSetItem[] _vaultChangeSetItems;

		/// <summary>
		/// Creates an empty VaultChangeSet (XML serialization needs it).
		/// </summary>
		public VaultChangeSet()
		{
		}

		/// <summary>
		/// Comment (message) ID.
		/// </summary>
		public int MsgID
		{
			get { return _msgID; }
			set { _msgID = value; }
		}

		/// <summary>
		/// Repository ID.
		/// </summary>
		public int RepID
		{
			get { return _repID; }
			set { _repID = value; }
		}

		/// <summary>
		/// Transaction ID.
		/// </summary>
		public long TxID
		{
			get { return _txID; }
			set { _txID = value; }
		}

		/// <summary>
		/// Items of the change set.
		/// </summary>
		public VaultChangeSetItem[] VaultChangeSetItems
		{
			get { return _vaultChangeSetItems; }
			set { _vaultChangeSetItems = value; }
		}
	}
}
