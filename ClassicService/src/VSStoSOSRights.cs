using System;

namespace ClassicService
{
	/// <summary>
	/// A user's SourceSafe project rights (same bits as SourceSafe's VSSRights).
	/// </summary>
	[Flags]
	public enum VSStoSOSRights
	{
		VSSRIGHTS_READ = 1,
		VSSRIGHTS_CHKUPD = 2,
		VSSRIGHTS_ADDRENREM = 4,
		VSSRIGHTS_DESTROY = 8,
		VSSRIGHTS_ALL = 15
	}
}
