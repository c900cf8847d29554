// Stands in for SQL Server: an error the stand-in itself raises, sent to the client with a SQL Server error number.
using System;

namespace SqlServer
{
	/// <summary>
	/// Error with the SQL Server message number SqlClient reports as SqlException.Number.
	/// </summary>
	internal sealed class StandInException : Exception
	{
		public readonly int Number;

		public StandInException(int nNumber, string strMessage) : base(strMessage)
		{
			Number = nNumber;
		}
	}
}
