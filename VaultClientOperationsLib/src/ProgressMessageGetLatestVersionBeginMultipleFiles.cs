namespace VaultClientOperationsLib
{
	/// <summary>
	/// A get of the latest versions of several files starts.
	/// </summary>
	public class ProgressMessageGetLatestVersionBeginMultipleFiles : ProgressMessage
	{
		public ProgressMessageGetLatestVersionBeginMultipleFiles() : base( "Getting the latest versions of the selected files..." )
		{
		}
	}
}
