namespace VaultServiceBase
{
	/// <summary>
	/// Values of a file system object's Type.
	/// </summary>
	public class VaultFSObjType
	{
		public const ushort Folder = 1;
		public const ushort File = 2;
	}
}
