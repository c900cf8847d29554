namespace VaultService
{
	/// <summary>
	/// Result codes of the index plugin calls.
	/// </summary>
	public class VaultHTTPErrors
	{
		/// <summary>The call succeeded.</summary>
		public const int NOERROR = 0;
	}
}
