namespace VaultService.VaultWeb {
	/// <summary>
	/// The outcome of a VaultServerUtils operation, as the folder page tells it to the user.
	/// </summary>
	public sealed class VaultServerResult {
		/// <summary>The operation was done.</summary>
		public const int Success = 0;
		/// <summary>The operation failed (see VaultServerUtils.LastStatus for the server's code).</summary>
		public const int Error = 1;
		/// <summary>Items are locked (checked out) and stop the operation.</summary>
		public const int HasLocks = 2;
		/// <summary>The target folder already holds an item of that name.</summary>
		public const int Conflict = 3;

		/// <summary>The server status "the folder already holds an item of that name".</summary>
		private const int STATUS_ALREADY_EXISTS = 1261;

		private VaultServerResult() {
		}

		/// <summary>
		/// The result that a status code of the transaction engine (0 = success) stands for.
		/// </summary>
		public static int FromStatus(int nStatus) {
			switch (nStatus) {
				case VaultLib.VaultErrorCodes.Success:
					return Success;
				case STATUS_ALREADY_EXISTS:
					return Conflict;
				default:
					return Error;
			}
		}
	}
}
