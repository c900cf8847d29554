namespace VaultServiceBase
{
	/// <summary>
	/// UpdateFolderPathNameDefine contains definitions 
	/// which give valid values to invoke the method in VaultDataServer,
	/// FilesHostComputer.UpdateFolderPathNamesWithoutFilesCheckOut.
	/// </summary>
	public class VaultUpdateFolderPathNameDefine
	{
		//
		// valid UpdateType values
		public const byte RenameUpdate = 1;
		
		/// <summary>
		/// Only these two values are valid update types.
		/// </summary>
		public const byte MoveUpdate = 2;		
	}
}
