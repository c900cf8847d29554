namespace VaultClientOperationsLib
{
	/// <summary>
	/// Reported around a get of other versions of several files: "Getting other versions of the selected files..."
	/// </summary>
	public class ProgressMessageGetOtherVersionBeginMultipleFiles : ProgressMessage
	{
		/// <summary>The message.</summary>
		public ProgressMessageGetOtherVersionBeginMultipleFiles() : base( MessageLevel.Information, "Getting other versions of the selected files..." )
		{
		}
	}
}
