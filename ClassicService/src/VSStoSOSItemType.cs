namespace ClassicService
{
	/// <summary>
	/// Item types as SourceSafe numbers them (project 0, file 1), plus ANY to ask for both.
	/// </summary>
	public enum VSStoSOSItemType
	{
		VSSITEMTYPE_PROJECT = 0,
		VSSITEMTYPE_FILE = 1,
		VSSITEMTYPE_ANY = 2
	}
}
