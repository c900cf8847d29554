namespace VaultService
{
	/// <summary>
	/// How a piece of a download stream is stored (VaultStreamHeader's second number).
	/// </summary>
	public enum VaultStorageTypeConstants
	{
		/// <summary>Compressed with GZip.</summary>
		vltStorageGZip = 2
	}
}
