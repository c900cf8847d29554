namespace VaultClientOperationsLib
{
	/// <summary>
	/// What happens to the working copy after a check in or an undo check out: Leave it as
	/// it is, Replace it with the repository copy (ReplaceAndTouch also sets its time to
	/// now), Delete it, get the Latest version, or keep it for editing (Edit).
	/// </summary>
	public enum LocalCopyType
	{
		Leave			= 0,
		Replace			= 1,
		Delete			= 2,
		ReplaceAndTouch	= 3,
		Latest			= 4,
		Edit			= 5
	}
}
