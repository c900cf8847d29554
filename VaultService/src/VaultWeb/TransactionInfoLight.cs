namespace VaultService.VaultWeb {
	using VaultLib;

	/// <summary>
	/// What a committed transaction of the web client gives back: its revision and date.
	/// </summary>
	public class TransactionInfoLight {
		/// <summary>The repository revision the transaction made.</summary>
		public long Revision;
		/// <summary>When the transaction began.</summary>
		public VaultDateTime TxDate;

		/// <summary>A committed transaction's revision and date.</summary>
		public TransactionInfoLight(long nRevision, VaultDateTime dtTx) {
			Revision = nRevision;
			TxDate = dtTx;
		}
	}
}
