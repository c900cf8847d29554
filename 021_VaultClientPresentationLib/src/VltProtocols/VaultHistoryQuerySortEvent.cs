namespace VltProtocols
{
	/// <summary>
	/// The columns a history query sorts on. A Sorts entry holds one of these in its
	/// VaultEnums.ValueRestrictions.EVENTMASK bits, plus the DESCENDING bit for a descending sort.
	/// </summary>
	public enum VaultHistoryQuerySortEvent
	{
		hqsNameAscending = 1,
		hqsUserAscending = 2,
		hqsDateAscending = 3,
		hqsVersionAscending = 4,
		hqsActionAscending = 5,
		hqsCommentAscending = 6
	}
}
