namespace VaultClientOperationsLib
{
	/// <summary>
	/// What a check in does with checked out files that were not changed (the user option
	/// OptionKeys.CheckInUnchangedFiles): ask, check them in anyway, or only release them.
	/// CheckIn and DontCheckIn are the positions of Check in and Undo check out in Tools -
	/// Options' list, whose index the option stores; AskUser is no stored option.
	/// </summary>
	public enum CheckInUnchangedOptions
	{
		AskUser		= -1,
		CheckIn		= 0,
		DontCheckIn	= 1
	}
}
