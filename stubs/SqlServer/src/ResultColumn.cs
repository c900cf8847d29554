// Stands in for SQL Server: one column of a result set read from PostgreSQL, with the TDS type it is sent as.
namespace SqlServer
{
	/// <summary>
	/// Column name, PostgreSQL type and origin, and the TDS type chosen for it.
	/// </summary>
	internal sealed class ResultColumn
	{
		public string Name;
		public uint TypeOid;
		public int TypeModifier;
		public uint TableOid;
		public short AttNum;
		public TdsType Type;
	}
}
