namespace VaultServiceBase
{
	/// <summary>
	/// Values of a file system object's TxAction that are not request types.
	/// </summary>
	public class VaultFSTxActions
	{
		/// <summary>
		/// Not touched by the current transaction.
		/// </summary>
		public const int Unchanged = 0;
	}
}
