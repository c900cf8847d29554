using System;

namespace ClassicService
{
	/// <summary>
	/// Flag bits passed through to SourceSafe's iFlags arguments (same values as its VSSFlags).
	/// </summary>
	[Flags]
	public enum VSStoSOSFlags
	{
		/// <summary>Do not make fetched files read-only.</summary>
		VSSFLAG_USERRONO = 1,
		/// <summary>Replace a local file that is in the way.</summary>
		VSSFLAG_REPREPLACE = 128,
		/// <summary>Treat every local file as different, so it is always fetched.</summary>
		VSSFLAG_CMPFAIL = 2048
	}
}
