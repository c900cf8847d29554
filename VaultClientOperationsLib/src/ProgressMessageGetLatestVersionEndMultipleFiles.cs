namespace VaultClientOperationsLib
{
	/// <summary>
	/// A get of the latest versions of several files has ended.
	/// </summary>
	public class ProgressMessageGetLatestVersionEndMultipleFiles : ProgressMessage
	{
		public ProgressMessageGetLatestVersionEndMultipleFiles() : base( "Got the latest versions of the selected files." )
		{
		}
	}
}
