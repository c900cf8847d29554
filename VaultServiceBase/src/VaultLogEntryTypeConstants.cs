namespace VaultServiceBase
{
	/// <summary>
	/// The log entry types under the names the web pages use.
	/// </summary>
	public class VaultLogEntryTypeConstants
	{
		/// <summary>An error.</summary>
		public const VaultLogEntryType vltERROR = VaultLogEntryType.Error;
		/// <summary>An informational message.</summary>
		public const VaultLogEntryType vltINFO = VaultLogEntryType.Information;
	}
}
