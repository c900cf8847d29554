namespace VaultIndexService
{
	/// <summary>
	/// The index states of a file version.
	/// </summary>
	public partial class VaultClientFileIndexStatus
	{
		/// <summary>
		/// Values of IndexStatus: whether the version's content is in the index.
		/// </summary>
		public enum VaultClientFileStatus
		{
			NOT_ADDED = 0,
			ADDED = 1
		}
	}
}
