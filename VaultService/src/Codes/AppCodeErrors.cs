namespace VaultService
{
	/// <summary>
	/// Outcome of a web method that returns success or failure.
	/// </summary>
	public class AppCodeErrors
	{
		/// <summary>The call succeeded.</summary>
		public const int RESULT_OK = 0;
		/// <summary>The call failed.</summary>
		public const int FAILED = VaultLib.VaultClientException.Internal;
	}
}
