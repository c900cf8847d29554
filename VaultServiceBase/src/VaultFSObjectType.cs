namespace VaultServiceBase
{
	/// <summary>
	/// Values of VaultFSObject.Type (see IsFolder and IsFile).
	/// </summary>
	public class VaultFSObjectType
	{
		public const ushort Folder = 1;
		public const ushort File = 2;
	}
}
