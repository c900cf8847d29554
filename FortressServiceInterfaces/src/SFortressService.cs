using System;
using System.Runtime.InteropServices;

namespace FortressServiceInterfaces
{
	/// <summary>
	/// Service identifier of the Fortress connection service. The connection package proffers it,
	/// and the source control and issue tracking packages ask the shell for it by this type; the
	/// object they get back implements IFortressService.
	/// </summary>
	[Guid("4491C295-B7B9-4510-BFBF-A8241603857A")]
	public interface SFortressService
	{
	}
}
