namespace VaultClientPresentationLib
{
	/// <summary>
	/// How a history query is bounded by labels (VaultHistoryQueryRequest.LabelFilterType).
	/// </summary>
	public enum LabelFilterType
	{
		None = VaultEnums.HQRLabelFilters.NONE,
		Since = VaultEnums.HQRLabelFilters.SINCE,
		Before = VaultEnums.HQRLabelFilters.BEFORE,
		Range = VaultEnums.HQRLabelFilters.FROM
	}
}
