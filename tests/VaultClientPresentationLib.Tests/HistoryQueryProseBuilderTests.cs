/*
 * Pins down the sentence MakeProse builds to describe a history query. The clauses run in order,
 * joined by commas: target and recursion, actions, users, date or label range, name filter,
 * comment filter, then sort keys. Query gives a recursive folder query that each test alters. When
 * the third argument is true, the target path is left out and the folder wording follows the
 * second argument instead of IsFolder.
 */
using System;
using VaultClientPresentationLib;
using VaultLib;
using VltProtocols;
using Xunit;

namespace VaultClientPresentationLib.Tests
{
	public class HistoryQueryProseBuilderTests
	{
		private static VaultHistoryQueryRequest Query()
		{
			VaultHistoryQueryRequest hqr = new VaultHistoryQueryRequest();
			hqr.TopName = "$/src";
			hqr.IsFolder = true;
			hqr.Recursive = true;
			return hqr;
		}

		[Fact]
		public void PlainFolderQueryReadsAsOneSentence()
		{
			string s = HistoryQueryProseBuilder.MakeProse(Query(), false);
			Assert.Equal("Recursive changes to $/src and its contents, made by anyone, at any time, including any name, sorted by ", s);
		}

		[Fact]
		public void ActionsUsersAndSortsAreListed()
		{
			VaultHistoryQueryRequest hqr = Query();
			hqr.IsFolder = false;
			// 9999 matches no action and is left out of the parenthesised list, just as 77 is left
			// out of the sorts. The three users are joined with commas and a final "or".
			hqr.Actions = new long[] { (long)VaultWorkingFolderEvent.wfeAdd, (long)VaultWorkingFolderEvent.wfeDelete, 9999 };
			VaultUser a = new VaultUser(); a.Login = "ann";
			VaultUser b = new VaultUser(); b.Login = "bob";
			VaultUser c = new VaultUser(); c.Login = "cy";
			hqr.Users = new VaultUser[] { a, b, c };
			// DESCENDING OR-ed into a sort key changes that key's word from ascending to
			// descending. Later keys follow with "then by".
			hqr.Sorts = new long[] { (long)VaultHistoryQuerySortEvent.hqsDateAscending | VaultEnums.ValueRestrictions.DESCENDING, (long)VaultHistoryQuerySortEvent.hqsUserAscending, 77 };
			string s = HistoryQueryProseBuilder.MakeProse(hqr, false);
			Assert.Equal("Changes (Add, Delete) to $/src, made by ann, bob or cy, at any time, sorted by Date descending, then by User ascending", s);
		}

		[Fact]
		public void FavoriteLeavesOutTheTargetAndUsesTheFolderFlagGiven()
		{
			VaultHistoryQueryRequest hqr = Query();
			hqr.Recursive = false;
			hqr.Actions = new long[] { 9999 };
			hqr.LabelFilterType = VaultEnums.HQRLabelFilters.FROM;
			hqr.LabelBeginName = "1.0";
			hqr.LabelEndName = "2.0";
			hqr.SubstringType = VaultEnums.FilterRestrictions.INCONTAIN;
			hqr.Substrings = new string[] { "cs", "txt" };
			hqr.CommentFilter = VaultEnums.FilterRestrictions.INCONTAIN;
			hqr.CommentSubstring = "fix";
			// With an empty sort list the sentence ends in "sorted by ". An action list holding
			// only unknown values reads "(no actions)".
			hqr.Sorts = new long[0];
			string s = HistoryQueryProseBuilder.MakeProse(hqr, true, true);
			Assert.Equal("Non-recursive changes(no actions) , made by anyone, from label 1.0 to label 2.0, including 'cs, txt' files, with comments containing 'fix', sorted by ", s);
		}

		[Fact]
		public void DateRestrictionsPrintTheRightBound()
		{
			VaultHistoryQueryRequest hqr = Query();
			hqr.IsFolder = false;
			hqr.BeginDate = new VaultDateTime(2020, 3, 10, 0, 0, 0);
			hqr.EndDate = new VaultDateTime(2020, 3, 20, 0, 0, 0);
			// Before prints the day before BeginDate, so 10 March gives 9 March, while After
			// prints EndDate itself. The expected text uses the current culture's short date
			// format, as MakeProse does.
			hqr.DateFilterType = VaultEnums.HQRDateRestrictions.Before;
			Assert.Contains(", before " + new DateTime(2020, 3, 9).ToString("d") + ",", HistoryQueryProseBuilder.MakeProse(hqr, false));
			hqr.DateFilterType = VaultEnums.HQRDateRestrictions.After;
			Assert.Contains(", after " + new DateTime(2020, 3, 20).ToString("d") + ",", HistoryQueryProseBuilder.MakeProse(hqr, false));
			hqr.DateFilterType = VaultEnums.HQRDateRestrictions.InThePast;
			hqr.IncludePastDays = 7;
			Assert.Contains(", in the past 7 days,", HistoryQueryProseBuilder.MakeProse(hqr, false));
		}
	}
}
