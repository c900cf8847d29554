// Stands in for SQL Server: a T-SQL variable or sp_executesql parameter (@name) that a batch refers to.
namespace SqlServer
{
	/// <summary>
	/// Value of a batch variable or parameter; Type is the TDS type the client declared (null for DECLAREd variables).
	/// </summary>
	internal sealed class SqlVariable
	{
		public string Name;
		public object Value;
		public TdsType Type;
	}
}
