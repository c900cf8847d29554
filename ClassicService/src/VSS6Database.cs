using SourceSafe2005TypeLib;

namespace ClassicService
{
	/// <summary>
	/// The database through Visual SourceSafe 6's automation, which has no Close: the database
	/// object is simply released.
	/// </summary>
	public class VSS6Database : VSStoSOSDatabase
	{
		protected override void CloseDatabase(IVSSDatabase db)
		{
			Release(db);
		}
	}
}
