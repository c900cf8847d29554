namespace VaultServiceBase
{
	/// <summary>
	/// Result codes of operations on the repository tree.
	/// </summary>
	public class VaultOpStatus
	{
		public const int VLT_OK = 0;
	}
}
