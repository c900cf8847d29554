namespace VaultClientOperationsLib
{
	/// <summary>
	/// A get of other versions of several files has ended.
	/// </summary>
	public class ProgressMessageGetOtherVersionEndMultipleFiles : ProgressMessage
	{
		public ProgressMessageGetOtherVersionEndMultipleFiles() : base( "Got other versions of the selected files." )
		{
		}
	}
}
