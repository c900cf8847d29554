/*
 * Exercises the sortable list views and their comparers: SortedListView with per-column sort types
 * and a repeat sort that reverses, SortedListViewComparer called directly on pairs of items, and
 * SortedListViewEx with several sort columns saved to and restored from a setting string. Column
 * reads one column's cell texts in the current item order, so each assertion sees the order the
 * last sort left behind.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VaultClientUILib;
using Xunit;

namespace VaultClientUILib.Tests
{
	public class SortingTests
	{
		private static string[] Column(ListView lv, int nCol)
		{
			return lv.Items.Cast<ListViewItem>().Select(i => i.SubItems[nCol].Text).ToArray();
		}

		/// <summary>
		/// Each row array becomes one item, with its first string as the Name text and its second
		/// as the Value subitem.
		/// </summary>
		private static SortedListView MakeList(params string[][] rows)
		{
			SortedListView lv = new SortedListView();
			// Mono's ListView sorts only once its window exists.
			lv.CreateControl();
			lv.Columns.Add("Name");
			lv.Columns.Add("Value");
			foreach (string[] row in rows)
			{
				lv.Items.Add(new ListViewItem(row));
			}
			return lv;
		}

		[Fact]
		public void SortedListView_NumericColumn_SortsByValue_AndRepeatClickReverses()
		{
			using (SortedListView lv = MakeList(new[] { "a", "10" }, new[] { "b", "9" }, new[] { "c", "" }, new[] { "d", "100" }))
			{
				lv.SetSortType(1, SortedListView.SortType.Numeric);
				lv.SortByColumnIndex(1, true);
				// As text, "10" and "100" would sort before "9"; the numeric order puts the empty
				// cell first, then 9, 10 and 100.
				Assert.Equal(new[] { "", "9", "10", "100" }, Column(lv, 1));
				// Sorting the same column a second time flips the direction and gives the exact
				// reverse.
				lv.SortByColumnIndex(1, true);
				Assert.Equal(new[] { "100", "10", "9", "" }, Column(lv, 1));
			}
		}

		[Fact]
		public void SortedListViewComparer_DatesAndSizes_CompareByMeaningNotText()
		{
			SortedListViewComparer cmp = new SortedListViewComparer();
			// The comparer reads the subitem at SortColumn, so the second string of each item is
			// what gets compared.
			cmp.SortColumn = 1;
			cmp.SetSortType(1, SortedListView.SortType.Date);
			DateTime dtEarly = new DateTime(2024, 9, 1), dtLate = new DateTime(2024, 10, 1);
			Assert.True(cmp.Compare(new ListViewItem(new[] { "x", dtEarly.ToString() }), new ListViewItem(new[] { "y", dtLate.ToString() })) < 0);
			// An empty date cell sorts before any real date.
			Assert.True(cmp.Compare(new ListViewItem(new[] { "x", "" }), new ListViewItem(new[] { "y", dtEarly.ToString() })) < 0);

			cmp.SetSortType(1, SortedListView.SortType.FileSize);
			// Sizes are compared after their units are applied: 900 bytes is less than 2 KB, and
			// 1.5 GB is more than 20 MB even though 1.5 is less than 20.
			Assert.True(cmp.Compare(new ListViewItem(new[] { "x", "900 bytes" }), new ListViewItem(new[] { "y", "2 KB" })) < 0);
			Assert.True(cmp.Compare(new ListViewItem(new[] { "x", "1.5 GB" }), new ListViewItem(new[] { "y", "20 MB" })) > 0);
			Assert.Equal(0, cmp.Compare(new ListViewItem(new[] { "x", "" }), new ListViewItem(new[] { "y", "" })));
			// An unparseable cell makes the pair equal instead of throwing.
			cmp.SetSortType(1, SortedListView.SortType.Numeric);
			Assert.Equal(0, cmp.Compare(new ListViewItem(new[] { "x", "abc" }), new ListViewItem(new[] { "y", "1" })));
		}

		[Fact]
		public void SortedListViewComparer_Details_FallsBackToTextWithoutSizes()
		{
			SortedListViewComparer cmp = new SortedListViewComparer();
			cmp.SortColumn = 0;
			cmp.SetSortType(0, SortedListView.SortType.Details);
			// As text, "3 files" would come after "1 file"; the result is below zero because 12 KB
			// is smaller than 2 MB.
			Assert.True(cmp.Compare(new ListViewItem("3 files, 12 KB"), new ListViewItem("1 file, 2 MB")) < 0);
			// Cells with no size in them fall back to a text comparison, so "beta" comes after
			// "Alpha".
			Assert.True(cmp.Compare(new ListViewItem("beta"), new ListViewItem("Alpha")) > 0);
		}

		[Fact]
		public void SortedListViewEx_MultiColumnSort_UsesSecondColumnOnTies()
		{
			using (SortedListViewEx lv = new SortedListViewEx())
			{
				lv.CreateControl();
				ColumnHeader chName = lv.Columns.Add("Name");
				ColumnHeader chDate = lv.Columns.Add("Date");
				// Only the Date column is given a sort type; Name keeps the default.
				lv.SetColumnSortType(chDate, SortedListViewExComparer.SORTTYPE_DATE);
				DateTime dt1 = new DateTime(2023, 12, 2), dt2 = new DateTime(2024, 1, 15);
				lv.Items.Add(new ListViewItem(new[] { "b", dt2.ToString() }));
				lv.Items.Add(new ListViewItem(new[] { "a", dt2.ToString() }));
				lv.Items.Add(new ListViewItem(new[] { "c", dt1.ToString() }));
				lv.EnableMultiSort = true;
				// Date descending is the first key and Name ascending breaks ties, so "a" and "b"
				// share the later date and come first by name, then "c".
				lv.AddColumnToSort(chDate, SortOrder.Descending, true);
				lv.AddColumnToSort(chName, SortOrder.Ascending, false);
				lv.Sort();
				Assert.Equal(new[] { "a", "b", "c" }, Column(lv, 0));
			}
		}

		[Fact]
		public void SortedListViewEx_SettingString_RestoresSortColumnsInANewList()
		{
			string strSettings;
			// The second list is built fresh with the same headers, so only the setting string
			// carries the sort columns over.
			using (SortedListViewEx lv = new SortedListViewEx())
			{
				ColumnHeader chName = lv.Columns.Add("Name");
				// The semicolon in the header text checks that the saved string still restores the
				// column by its full text.
				ColumnHeader chDate = lv.Columns.Add("Date; modified");
				lv.EnableMultiSort = true;
				lv.UseStackBasedSort = true;
				// Stack-based: the column added last becomes the primary sort.
				lv.AddColumnToSort(chDate, SortOrder.Descending, true);
				lv.AddColumnToSort(chName, SortOrder.Ascending, false);
				strSettings = lv.GetSettingString();
			}
			using (SortedListViewEx lv = new SortedListViewEx())
			{
				ColumnHeader chName = lv.Columns.Add("Name");
				ColumnHeader chDate = lv.Columns.Add("Date; modified");
				lv.EnableMultiSort = true;
				lv.UseStackBasedSort = true;
				lv.SetSettingString(strSettings);
				// Name was added last, so under stack-based sort it leads the restored list, and
				// each column keeps its own direction.
				Assert.Equal(new[] { "Name", "Date; modified" }, lv.SortedColumns.Select(c => c.ColHeader.Text).ToArray());
				Assert.Equal(SortOrder.Descending, lv.GetSortColumn(chDate).ColSortOrder);
				Assert.Equal(SortOrder.Ascending, lv.GetSortColumn(chName).ColSortOrder);
			}
		}

		[Fact]
		public void SortedListViewEx_SettingString_KeepsTheSortPriorityWithoutStackBasedSort()
		{
			string strSettings;
			using (SortedListViewEx lv = new SortedListViewEx())
			{
				ColumnHeader chName = lv.Columns.Add("Name");
				ColumnHeader chDate = lv.Columns.Add("Date");
				lv.EnableMultiSort = true;
				// Without stack-based sort, the column added first stays the primary sort.
				lv.AddColumnToSort(chDate, SortOrder.Descending, true);
				lv.AddColumnToSort(chName, SortOrder.Ascending, false);
				strSettings = lv.GetSettingString();
			}
			using (SortedListViewEx lv = new SortedListViewEx())
			{
				lv.Columns.Add("Name");
				lv.Columns.Add("Date");
				lv.EnableMultiSort = true;
				lv.SetSettingString(strSettings);
				// Here Date, added first, stays first in the restored list.
				Assert.Equal(new[] { "Date", "Name" }, lv.SortedColumns.Select(c => c.ColHeader.Text).ToArray());
			}
		}
	}
}
