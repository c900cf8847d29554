namespace VaultServiceBase
{
	/// <summary>
	/// The VaultFSObjectPropDefine contains definitions of constants commonly used throughout the 
	/// Vault Service.
	/// </summary>
	/// 
	public class VaultFSObjectPropDefine
	{
		//
		// file system object types values
		public const ushort ObjPropFolderMask = 0x1;
		
		/// <summary>
		/// These are single-bit masks, so they can be combined and tested with bitwise AND.
		/// </summary>
		public const ushort ObjPropFileMask = 0x2;
		
		public const ushort ObjPropBranchMask = 0x4;

		public const ushort ObjPropSnapshotMask = 0x8;

		public const ushort ObjPropVirtualMask = 0x10;			
	}
}
