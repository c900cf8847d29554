namespace VaultServiceBase
{
	/// <summary>
	/// The VaultTxDefine contains definitions of constants commonly used throughout the 
	/// Vault Service.
	/// </summary>
	/// 
	public class VaultTxDefine
	{        
		//
		// bit usages of the _uAction of the TxObjInfo struct
		public const int TxActionNone				= 0x0;

		/// <summary>
		/// Despite the "bit usages" heading, these are sequential codes, not independent bits:
		/// Deleted (0x03) equals Modified | Added. Compare them for equality and do not combine
		/// them.
		/// </summary>
		public const int TxActionModified			= 0x01;

		public const int TxActionAdded				= 0x02;

		public const int TxActionDeleted			= 0x03;

		public const int TxActionShared				= 0x04;

		public const int TxActionBranched			= 0x05;

		public const int TxActionPinned				= 0x06;

		public const int TxActionSnapshot			= 0x07;

		public const int TxActionRename				= 0x08;

		public const int TxActionUndelete			= 0x09;

		public const int TxActionChildUndelete		= 0x0A;

		public const int TxActionPropertyChanged	= 0x0B;

		public const int TxActionBubbled			= 0x0C;
	}
}
