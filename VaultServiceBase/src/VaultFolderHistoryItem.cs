/*
 * Immutable record of one folder history entry: type byte, transaction ID and item number, plus
 * two free-text fields that are never null.
 */
using System;

namespace VaultServiceBase
{
	public sealed class VaultFolderHistoryItem
	{
		private string _strMiscInfo1 = String.Empty;
		private string _strMiscInfo2 = String.Empty;
		private byte _nHistItemType;
		private long _nTxID;
		private int _nTxItem;

		public byte HistItemType
		{
			get { return _nHistItemType; }
		}

		public long TxID
		{
			get { return _nTxID; }
		}

		public int TxItem
		{
			get { return _nTxItem; }
		}

		public string MiscInfo1
		{
			get { return _strMiscInfo1; }
		}

		public string MiscInfo2
		{
			get { return _strMiscInfo2; }
		}

		public VaultFolderHistoryItem(byte nHistItemType, long nTxID, int nTxItem, string strMiscInfo1, string strMiscInfo2)
		{
			_nHistItemType = nHistItemType;
			_nTxID = nTxID;
			_nTxItem = nTxItem;

			// Null text is turned into the empty-string default, so readers need no null checks.
			if (strMiscInfo1 != null)
				_strMiscInfo1 = strMiscInfo1;
			if (strMiscInfo2 != null)
				_strMiscInfo2 = strMiscInfo2;
		}
	}
}
