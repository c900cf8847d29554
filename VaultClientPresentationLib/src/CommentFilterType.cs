namespace VaultClientPresentationLib
{
	/// <summary>
	/// How a history query filters on comments (VaultHistoryQueryRequest.CommentFilter).
	/// </summary>
	public enum CommentFilterType
	{
		None = VaultEnums.FilterRestrictions.ANY,
		Any = VaultEnums.FilterRestrictions.SUBSTRING,
		Substring = VaultEnums.FilterRestrictions.INCONTAIN
	}
}
