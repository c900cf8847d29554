namespace VaultServiceBase
{
	/// <summary>
	/// Result codes of the service calls.
	/// </summary>
	public enum VaultServiceErrors
	{
		NoError = 0
	}
}
