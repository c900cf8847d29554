namespace VltProtocols
{
	/// <summary>
	/// The columns a history query sorts on. A Sorts entry holds one of these in its
	/// VaultEnums.ValueRestrictions.EVENTMASK bits, plus the DESCENDING bit for a descending sort.
	/// </summary>
	public enum VaultHistoryQuerySortEvent
	{
		hqsNameAscending = 0x00010000,
		hqsUserAscending = 0x00020000,
		hqsDateAscending = 0x00030000,
		hqsVersionAscending = 0x00040000,
		hqsActionAscending = 0x00050000,
		hqsCommentAscending = 0x00060000
	}
}
