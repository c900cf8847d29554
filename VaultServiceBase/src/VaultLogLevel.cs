namespace VaultServiceBase
{
	/// <summary>
	/// Log manager levels (VaultLogManager.LogLevel) at which tracing is written. The manager
	/// knows 0 (errors and forced information only) and 1 (everything).
	/// </summary>
	public enum VaultLogLevel
	{
		VAULT_LOG_FULL	= 1,
		Trace			= VAULT_LOG_FULL,
		kMethodLogging	= VAULT_LOG_FULL
	}
}
