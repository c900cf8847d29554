/*
 * Checks that the history filter dialog rebuilds a query request from its controls. Each test
 * fills a request, sets it as the dialog's form data and reads the form data back, then compares
 * the two. The round trips show which fields come back unchanged, what a file query drops, how
 * users missing from the dialog's list are left out, and how one action box can stand for two
 * actions.
 */
using System;
using System.Linq;
using VaultClientNetLib;
using VaultClientPresentationLib;
using VaultLib;
using VltProtocols;
using Xunit;

namespace VaultClientPresentationLib.Tests
{
	public class HistoryFilterTests
	{
		/// <summary>
		/// Setting FormData fills the dialog's controls and reading it builds a new request from
		/// them, so whatever the controls cannot hold is lost. The dialog only knows ann (ID 3) and
		/// bob (ID 4). The using block disposes the dialog once the request has been read back.
		/// </summary>
		private static VaultHistoryQueryRequest RoundTrip(VaultHistoryQueryRequest hqr)
		{
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init(null, VaultConnection.AccessLevelType.Normal);
			using (HistoryFilter dlg = new HistoryFilter(gci, HistoryDialogMode.HistoryQuery, new VaultUser[] { new VaultUser(3, "ann", 0, 0), new VaultUser(4, "bob", 0, 0) }))
			{
				dlg.FormData = hqr;
				return dlg.FormData;
			}
		}

		/// <summary>
		/// A recursive folder query on $/src (TopID 7, RepID 2) that each test adjusts before the
		/// round trip.
		/// </summary>
		private static VaultHistoryQueryRequest Folder()
		{
			VaultHistoryQueryRequest hqr = new VaultHistoryQueryRequest();
			hqr.TopID = 7;
			hqr.RepID = 2;
			hqr.TopName = "$/src";
			hqr.IsFolder = true;
			hqr.Recursive = true;
			return hqr;
		}

		[Fact]
		public void FolderQueryComesBackFromTheControls()
		{
			VaultHistoryQueryRequest hqr = Folder();
			hqr.DateFilterType = VaultEnums.HQRDateRestrictions.Between;
			hqr.BeginDate = new VaultDateTime(2021, 1, 2, 0, 0, 0);
			hqr.EndDate = new VaultDateTime(2021, 2, 3, 0, 0, 0);
			VaultUser ann = new VaultUser(); ann.Login = "ann";
			VaultUser zed = new VaultUser(); zed.Login = "zed";
			// zed is not in the dialog's user list, so only ann comes back, and she now carries ID
			// 3 taken from that list.
			hqr.Users = new VaultUser[] { ann, zed };
			hqr.SubstringType = VaultEnums.FilterRestrictions.INCONTAIN;
			hqr.Substrings = new string[] { "cs", "txt" };
			hqr.CommentFilter = (int)CommentFilterType.Substring;
			hqr.CommentSubstring = "fix";
			hqr.Sorts = new long[] { (long)VaultHistoryQuerySortEvent.hqsDateAscending, (long)VaultHistoryQuerySortEvent.hqsUserAscending };

			VaultHistoryQueryRequest got = RoundTrip(hqr);

			Assert.Equal(7, got.TopID);
			Assert.Equal("$/src", got.TopName);
			Assert.True(got.Recursive);
			Assert.Equal(VaultEnums.HQRDateRestrictions.Between, got.DateFilterType);
			// Only the calendar date is compared, because the time of day is not part of the
			// check.
			Assert.Equal(new DateTime(2021, 1, 2), got.BeginDate.GetDateTime().Date);
			Assert.Equal(new DateTime(2021, 2, 3), got.EndDate.GetDateTime().Date);
			Assert.Equal(new string[] { "ann" }, got.Users.Select(u => u.Login).ToArray());
			Assert.Equal(new int[] { 3 }, got.Users.Select(u => u.UserID).ToArray());
			Assert.Equal(new string[] { "cs", "txt" }, got.Substrings);
			Assert.Equal((int)CommentFilterType.Substring, got.CommentFilter);
			Assert.Equal("fix", got.CommentSubstring);
			Assert.Equal(hqr.Sorts, got.Sorts);
		}

		[Fact]
		public void DescendingSortComesBackDescending()
		{
			VaultHistoryQueryRequest hqr = Folder();
			// The DESCENDING flag is OR'd into the sort value and must survive the round trip
			// unchanged.
			hqr.Sorts = new long[] { (long)VaultHistoryQuerySortEvent.hqsDateAscending | VaultEnums.ValueRestrictions.DESCENDING };

			Assert.Equal(hqr.Sorts, RoundTrip(hqr).Sorts);
		}

		[Fact]
		public void FileQueryDropsNameFilterAndRecursion()
		{
			VaultHistoryQueryRequest hqr = Folder();
			// A file query has no child names to filter on and nothing to recurse into.
			hqr.IsFolder = false;
			hqr.SubstringType = VaultEnums.FilterRestrictions.SUBSTRING;
			hqr.Substrings = new string[] { "abc" };
			hqr.DateFilterType = VaultEnums.HQRDateRestrictions.InThePast;
			hqr.IncludePastDays = 30;

			VaultHistoryQueryRequest got = RoundTrip(hqr);

			Assert.False(got.Recursive);
			Assert.Equal(VaultEnums.FilterRestrictions.ANY, got.SubstringType);
			Assert.Null(got.Substrings);
			Assert.Equal(VaultEnums.HQRDateRestrictions.InThePast, got.DateFilterType);
			Assert.Equal(30, got.IncludePastDays);
		}

		[Fact]
		public void PairedActionBoxesGiveBothActions()
		{
			VaultHistoryQueryRequest hqr = Folder();
			// Only Share, Unpin and Rename are set.
			hqr.Actions = new long[] { (long)HistoryAction.Share, (long)HistoryAction.Unpin, (long)HistoryAction.Rename };
			hqr.LabelFilterType = (int)LabelFilterType.Range;
			hqr.LabelBeginName = "1.0";
			hqr.LabelEndName = "2.0";

			VaultHistoryQueryRequest got = RoundTrip(hqr);

			long[] expected = new long[] { (long)HistoryAction.Add, (long)HistoryAction.Share, (long)HistoryAction.Pin, (long)HistoryAction.Unpin, (long)HistoryAction.Rename };
			// Share comes back with Add, and Unpin with Pin. Both lists are sorted because the
			// order in which the dialog returns actions is not part of the check.
			Assert.Equal(expected.OrderBy(l => l), got.Actions.OrderBy(l => l));
			Assert.Equal((int)LabelFilterType.Range, got.LabelFilterType);
			Assert.Equal("1.0", got.LabelBeginName);
			Assert.Equal("2.0", got.LabelEndName);
		}
	}
}
