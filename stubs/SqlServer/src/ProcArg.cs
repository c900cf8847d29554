// Stands in for SQL Server: one argument of a stored-procedure call (RPC parameter or EXEC argument).
namespace SqlServer
{
	/// <summary>
	/// Argument name (lower case, without @; null when positional), value and whether the caller wants it back (OUTPUT).
	/// VarName names the batch variable an EXEC argument reads from and writes its output to.
	/// </summary>
	internal sealed class ProcArg
	{
		public string Name;
		public object Value;
		public bool IsOutput;
		public string VarName;
	}
}
