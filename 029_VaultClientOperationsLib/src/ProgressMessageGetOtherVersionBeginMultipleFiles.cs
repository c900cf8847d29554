namespace VaultClientOperationsLib
{
	/// <summary>
	/// A get of other versions of several files starts.
	/// </summary>
	public class ProgressMessageGetOtherVersionBeginMultipleFiles : ProgressMessage
	{
		public ProgressMessageGetOtherVersionBeginMultipleFiles() : base( "Getting other versions of the selected files..." )
		{
		}
	}
}
