namespace VaultService
{
	/// <summary>
	/// What a piece of a download stream holds (VaultStreamHeader's first number).
	/// </summary>
	public enum VaultStreamTypeConstants
	{
		/// <summary>File data.</summary>
		vltStreamData = 1
	}
}
