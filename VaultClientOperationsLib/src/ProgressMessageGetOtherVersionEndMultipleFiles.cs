namespace VaultClientOperationsLib
{
	/// <summary>
	/// Reported around a get of other versions of several files: "Finished getting other versions of the selected files."
	/// </summary>
	public class ProgressMessageGetOtherVersionEndMultipleFiles : ProgressMessage
	{
		/// <summary>The message.</summary>
		public ProgressMessageGetOtherVersionEndMultipleFiles() : base( MessageLevel.Information, "Finished getting other versions of the selected files." )
		{
		}
	}
}
