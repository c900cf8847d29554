using System;
using System.Runtime.InteropServices;
using VsipLib;

namespace FortressServiceInterfaces
{
	/// <summary>
	/// One login to the server shared by the source control and issue tracking packages. Each
	/// package asks for the shared client with its ConnectionType and gives it back through
	/// Disconnect; the login ends when the last connection goes.
	/// </summary>
	[Guid("C8761BE9-2DD9-4D7F-A79D-FBCBE0B2B0F4")]
	public interface IFortressService
	{
		/// <summary>
		/// Fires when the source control connection has been initialized.
		/// </summary>
		event SccInitHandler SccInitEvent;
		/// <summary>
		/// Fires when source control has been disconnected.
		/// </summary>
		event SccDisconnectHandler SccDisconnectEvent;
		/// <summary>
		/// Fires before a forced logout; a handler can cancel it.
		/// </summary>
		event ForcedLogoutHandler ForceLogoutEvent;

		/// <summary>
		/// Gives the shared client instance, creating it on the first call, and counts the
		/// caller's connection type.
		/// </summary>
		void GetGUIClientInstance(IntPtr mainwindow, ConnectionType ct, ref VsipIdeGuiClientInstance gci);

		/// <summary>
		/// Releases the caller's connection type; logs out when it was the last one or when
		/// bForceLogout is set. Returns true when a logout took place.
		/// </summary>
		bool Disconnect(ConnectionType type, bool bForceLogout);

		/// <summary>
		/// Number of connection types that share the login (0 to 2).
		/// </summary>
		int GetNumberOfConnections();

		/// <summary>
		/// Remembers the server the shared login went to.
		/// </summary>
		void SetServerHost(String host);

		/// <summary>
		/// The server given to SetServerHost, or an empty string.
		/// </summary>
		String GetServerHost();
	}
}
