namespace VaultClientOperationsLib
{
	/// <summary>
	/// Find-in-files (index) state as the client sees it.
	/// </summary>
	public class VaultClientIndexing
	{
		/// <summary>
		/// Whether find in files can be used; Off (0) is also the status of a lookup that succeeded
		/// without the index being available.
		/// </summary>
		public enum FindInFilesStatus
		{
			Off = 0,
			On = 1
		}
	}
}
