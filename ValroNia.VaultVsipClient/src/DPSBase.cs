using System;
using VaultLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// The status codes the client compares login, get and server fault results with.
	/// </summary>
	internal static class DPSBase
	{
		internal static class StatusCode
		{
			/// <summary>The call succeeded.</summary>
			public const int OK = VaultServiceCodes.Success;
			/// <summary>The login succeeded, but more users are active than the licences allow.</summary>
			public const int SERVER_LICENSE_OVER_CONNECTED = VaultServiceCodes.WARNING_OVERLIMIT;
			/// <summary>The proxy between client and server wants credentials (HTTP 407).</summary>
			public const int ProxyAuthenticationFailed = 407;
			/// <summary>
			/// The status a get leaves on a file it fetched and put in place
			/// (ClientInstance.STATUS_READY_FOR_DOWNLOAD, 1590); the other get callers
			/// (AsyncGet, VaultCommandCheckout) accept it beside OK as well.
			/// </summary>
			public const int INTERNAL_FILE_NOT_CHANGED = VaultClientOperationsLib.ClientInstance.STATUS_READY_FOR_DOWNLOAD;
		}
	}
}
