// Stands in for SQL Server: a result set read in full from PostgreSQL before it is sent as COLMETADATA and ROW tokens.
using System.Collections.Generic;

namespace SqlServer
{
	/// <summary>
	/// Columns and rows of one result set.
	/// </summary>
	internal sealed class ResultSet
	{
		public readonly List<ResultColumn> Columns = new List<ResultColumn>();
		public readonly List<object[]> Rows = new List<object[]>();
	}
}
