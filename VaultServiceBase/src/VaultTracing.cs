namespace VaultServiceBase
{
	/// <summary>
	/// Log manager level at which debug tracing is written (the full level).
	/// </summary>
	public class VaultTracing
	{
		public const int Debug = (int)VaultLogLevel.VAULT_LOG_FULL;
	}
}
