namespace VaultClientOperationsLib
{
	/// <summary>
	/// Whether the dialog that sends changes to the server is titled as a check in (of
	/// checked out files) or as a commit (of the whole pending change set).
	/// </summary>
	public enum CommitTitleStyle
	{
		Commit	= 0,
		CheckIn	= 1
	}
}
