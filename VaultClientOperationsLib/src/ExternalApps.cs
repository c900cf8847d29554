namespace VaultClientOperationsLib
{
	/// <summary>
	/// Names of the external program settings (diff, merge, view) a client keeps.
	/// </summary>
	public sealed class ExternalApps
	{
		/// <summary>The option holding the chosen merge program.</summary>
		public const string CUSTOM_EXTERNALAPP_MERGE_PREFIX = "Merge";

		private ExternalApps()
		{
		}
	}
}
