namespace VaultServiceBase
{
	/// <summary>
	/// VaultFSObject.TxAction values of the transaction status pass, besides the request types.
	/// </summary>
	public class VaultStatusTxActionType
	{
		/// <summary>
		/// Not touched by the transaction.
		/// </summary>
		public const int None = 0;
		/// <summary>
		/// A folder touched only through a changed descendant; negative so that it matches no
		/// request type.
		/// </summary>
		public const int Bubbled = -1;
	}
}
