namespace GarroLix
{
	/// <summary>
	/// Kind of list a ColumnsCheckBoxList is shown in.
	/// </summary>
	public enum CheckListType
	{
		/// <summary>
		/// ColumnsCheckBoxList adds a "Details" column only for Query.
		/// </summary>
		Query = 0,
		Recent = 1
	}
}
