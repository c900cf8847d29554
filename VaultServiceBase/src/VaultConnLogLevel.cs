namespace VaultServiceBase
{
	/// <summary>
	/// Log manager level at which database connections trace their operations (the full level).
	/// </summary>
	public class VaultConnLogLevel
	{
		public const int VAULT_SVCLOG_VERBOSE_OPERATIONS = (int)VaultLogLevel.VAULT_LOG_FULL;
	}
}
