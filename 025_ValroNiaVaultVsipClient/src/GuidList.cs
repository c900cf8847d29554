using System;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Guid of the source control package; it also names the package's source control provider
	/// service in the registry.
	/// </summary>
	static class GuidList
	{
		public const string guidPkgString = "B08EF67B-48EA-4D00-A970-81A34A02B4AC";

		public static readonly Guid guidPkg = new Guid(guidPkgString);
	}
}
