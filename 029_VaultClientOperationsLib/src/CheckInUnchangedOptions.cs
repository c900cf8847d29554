namespace VaultClientOperationsLib
{
	/// <summary>
	/// What a check in does with checked out files that were not changed (the user option
	/// OptionKeys.CheckInUnchangedFiles): ask, check them in anyway, or only release them.
	/// </summary>
	public enum CheckInUnchangedOptions
	{
		AskUser		= 0,
		CheckIn		= 1,
		DontCheckIn	= 2
	}
}
