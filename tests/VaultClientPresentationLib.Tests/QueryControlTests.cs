/*
 * Checks that a query editor with no connection takes a saved item query filter and returns the
 * saved values, with every unset field at the editor's own default. Editor is the smallest
 * concrete subclass of the query control, with both abstract operations stubbed out, so only the
 * base's filter handling is exercised.
 */
using MantisLib;
using Xunit;

namespace VaultClientPresentationLib.Tests
{
	public class QueryControlTests
	{
		private class Editor : QueryControl
		{
			/// <summary>
			/// RunQuery and SaveQuery do nothing and return 0.
			/// </summary>
			public Editor(int pid, FormMode mode) : base(pid, mode) { }
			public override int RunQuery(MantisItemQueryFilter qf, bool bSendDetails) { return 0; }
			public override int SaveQuery() { return 0; }
		}

		[Fact]
		public void SavedQueryComesBackWithItsValuesAndTheRestAny()
		{
			MantisItemQueryFilter saved = new MantisItemQueryFilter();
			saved.Keywords = "crash";
			saved.Statuses = new int[] { 3, 9 };
			saved.StatusStrings = new string[] { "Open", "Blocked" };
			saved.Sorts = new MantisItemQuerySort[] { new MantisItemQuerySort("Status", true) };

			using (Editor ed = new Editor(5, FormMode.Edit))
			{
				// No connection: the lists stay empty and the saved values are added to them.
				ed.Init(5, null);
				// Statuses and keywords come back as saved, with Types null and the project given
				// to the editor. The sort array is returned as the same instance.
				ed.QueryFilter = saved;
				MantisItemQueryFilter qf = ed.QueryFilter;

				Assert.Equal(new int[] { 3, 9 }, qf.Statuses);
				Assert.Equal(new string[] { "Open", "Blocked" }, qf.StatusStrings);
				Assert.Null(qf.Types);
				Assert.Equal("crash", qf.Keywords);
				Assert.Equal(15, qf.KeywordAreas);
				Assert.Equal(new int[] { 5 }, qf.Projects);
				Assert.Same(saved.Sorts, qf.Sorts);
				Assert.Equal("statusvals", ed.GetSettingString());
			}
		}
	}
}
