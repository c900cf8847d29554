namespace VaultClientOperationsLib
{
	/// <summary>
	/// What a shelved file is compared with: the version it was shelved from, or the working
	/// copy.
	/// </summary>
	public enum DiffShelvedAgainstType
	{
		Baseline		= 0,
		WorkingFolder	= 1
	}
}
