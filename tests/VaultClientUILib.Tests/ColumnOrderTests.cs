/*
 * Checks that SortedListView writes the on-screen column order, by header text, into its setting
 * string, and that a second list given that string shows the same order.
 */
using System.Windows.Forms;
using VaultClientUILib;
using Xunit;

namespace VaultClientUILib.Tests
{
	public class ColumnOrderTests
	{
		private static SortedListView MakeList()
		{
			SortedListView lv = new SortedListView();
			lv.CreateControl();
			foreach (string s in new[] { "Name", "Date", "Size", "Type" })
			{
				lv.Columns.Add(s);
			}
			return lv;
		}

		[Fact]
		public void SavedColumnOrderNamesEachColumnAndIsRestored()
		{
			using (SortedListView lv = MakeList())
			using (SortedListView lvRestored = MakeList())
			{
				// Moving column 2 to the front gives the display order Size, Name, Date, Type, so
				// the restored list reports the column indices 2, 0, 1, 3 in display order.
				lv.Columns[2].DisplayIndex = 0;
				string strSaved = lv.GetSettingString();
				Assert.Contains("ColumnOrders=Size,Name,Date,Type;", strSaved);

				lvRestored.SetSettingString(strSaved);
				Assert.Equal(new[] { 2, 0, 1, 3 }, lvRestored.GetColumnDisplayOrder());
			}
		}
	}
}
