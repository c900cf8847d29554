using SourceSafe2005TypeLib;

namespace ClassicService
{
	/// <summary>
	/// The database through Visual SourceSafe 2005's automation: the database is closed before the
	/// object is released.
	/// </summary>
	public class VSS2005Database : VSStoSOSDatabase
	{
		protected override void CloseDatabase(IVSSDatabase db)
		{
			try
			{
				db.Close();
			}
			finally
			{
				Release(db);
			}
		}
	}
}
