/*
 * Checks that MakeServerQuery builds a copy of a history query for the server that keeps only the
 * date fields its DateFilterType uses, and that the favorite it copies keeps its own dates.
 */
using System;
using VaultClientPresentationLib;
using VaultLib;
using Xunit;

namespace VaultClientPresentationLib.Tests
{
	public class HistoryExplorerTests
	{
		[Fact]
		public void QuerySentToServerDropsDatesItsFilterDoesNotUse()
		{
			// a favorite comes back from the server with every date filled in
			VaultHistoryQueryRequest fav = new VaultHistoryQueryRequest();
			fav.TopName = "$/src";
			fav.BeginDate = new VaultDateTime(2021, 1, 2, 0, 0, 0);
			fav.EndDate = new VaultDateTime(2021, 2, 3, 0, 0, 0);
			fav.LabelBeginName = "v1";
			fav.LabelBeginDate = VaultDateTime.MinSQLValue;

			fav.DateFilterType = VaultEnums.HQRDateRestrictions.AnyTime;
			// AnyTime uses no dates, so the copy clears both dates and the label name and date.
			VaultHistoryQueryRequest any = GUIClientInstance.MakeServerQuery(fav);
			Assert.Null(any.BeginDate);
			Assert.Null(any.EndDate);
			Assert.Null(any.LabelBeginName);
			Assert.Null(any.LabelBeginDate);

			fav.DateFilterType = VaultEnums.HQRDateRestrictions.After;
			// With After, the copy keeps the same EndDate object and drops BeginDate.
			VaultHistoryQueryRequest after = GUIClientInstance.MakeServerQuery(fav);
			Assert.Null(after.BeginDate);
			Assert.Same(fav.EndDate, after.EndDate);

			// the favorite itself keeps its dates
			Assert.NotNull(fav.BeginDate);
			Assert.Equal("$/src", after.TopName);
		}
	}
}
