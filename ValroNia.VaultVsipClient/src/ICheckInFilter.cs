using System;
using VaultClientOperationsLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Gives the check-in dialog the pending items that belong to a Solution Explorer selection.
	/// </summary>
	internal delegate void SelectionFilterDelegate(SolutionNodeSelection selection, out ChangeSetItemColl changeSetItemList);

	/// <summary>
	/// Narrows the pending change set to a selection; Cancel stops a filter that is running.
	/// </summary>
	internal interface ICheckInFilter
	{
		SelectionFilterDelegate FilterDelegate { get; }

		void Cancel();
	}
}
