namespace VaultClientPresentationLib
{
	/// <summary>
	/// The integer codes the history dialogs store in a VaultHistoryQueryRequest.
	/// </summary>
	public class VaultEnums
	{
		/// <summary>
		/// Name and comment filter kinds (SubstringType, CommentFilter). For names, SUBSTRING matches
		/// names containing the text and INCONTAIN names with one of the listed extensions; for
		/// comments, SUBSTRING asks for any comment and INCONTAIN for comments containing the text.
		/// </summary>
		public class FilterRestrictions
		{
			/// <summary>No filter: any name or comment.</summary>
			public const int ANY = 0;
			/// <summary>Names containing the text; any non-empty comment.</summary>
			public const int SUBSTRING = 1;
			/// <summary>Names with the listed extensions; comments containing the text.</summary>
			public const int INCONTAIN = 2;
		}

		/// <summary>
		/// Date filter kinds (DateFilterType), as the history filter dialog stores them.
		/// </summary>
		public class HQRDateRestrictions
		{
			/// <summary>No date filter.</summary>
			public const int AnyTime = 0;
			/// <summary>Only changes before BeginDate.</summary>
			public const int Before = 1;
			/// <summary>Only changes after EndDate.</summary>
			public const int After = 2;
			/// <summary>Only changes between BeginDate and EndDate.</summary>
			public const int Between = 3;
			/// <summary>Only changes of the last IncludePastDays days.</summary>
			public const int InThePast = 4;
		}

		/// <summary>
		/// Label filter kinds (LabelFilterType); the same values as LabelFilterType.
		/// </summary>
		public class HQRLabelFilters
		{
			/// <summary>No label filter.</summary>
			public const int NONE = 0;
			/// <summary>Only changes since LabelEndName.</summary>
			public const int SINCE = 1;
			/// <summary>Only changes before LabelBeginName.</summary>
			public const int BEFORE = 2;
			/// <summary>Only changes from LabelBeginName to LabelEndName.</summary>
			public const int FROM = 3;
		}

		/// <summary>
		/// The parts of a Sorts entry: the column (a VaultHistoryQuerySortEvent) and the direction bit.
		/// </summary>
		public class ValueRestrictions
		{
			/// <summary>The bits holding the sort column.</summary>
			public const uint EVENTMASK = 0x7FFF0000;
			/// <summary>Set for a descending sort.</summary>
			public const uint DESCENDING = 0x80000000;
		}
	}
}
