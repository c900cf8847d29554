using VaultClientNetLib;

namespace VsipLib
{
	#region VsipDefines
	/// <summary>
	/// The class has no members. The shared types of this file are declared beside it in the same
	/// namespace.
	/// </summary>
	internal class VsipDefines
	{
	}

	/// <summary>
	/// Indicates the type of connection that is being initialized.
	/// </summary>
	public enum ConnectionType
	{
		/// <summary>
		/// Issue Tracking Connection
		/// </summary>
		IssueTracking = 1,
		/// <summary>
		/// Source Code Control Connection
		/// </summary>
		SourceCodeControl = 2
	}

	/// <summary>
	/// Fires when the IT connection has been successfully initialized.
	/// </summary>
	public delegate void IssueTrackingInitHandler();
	/// <summary>
	/// Fires when the IT has been disconnected.
	/// </summary>
	public delegate void IssueTrackingDisconnectHandler();
	/// <summary>
	/// Fires when the SCC connection has been successfully initialized.
	/// </summary>
	public delegate void SccInitHandler();
	/// <summary>
	/// Fires when the SCC has been disconnected.
	/// </summary>
	public delegate void SccDisconnectHandler();
	/// <summary>
	/// Fires when the server encounters a session time-out. The client should
	/// try to preserve the connection by resending login credentials.
	/// </summary>
	/// <param name="type">The type of connection that encountered the time-out.</param>
	public delegate void SessionTimeoutHandler(ConnectionType type);
	/// <summary>
	/// Called when the client is required to log out.
	/// </summary>
	/// <param name="type">The type of connection that needs to log out.</param>
	/// <param name="canceled">If set to <see langword="true"/>, the logout operation will be canceled.</param>
	public delegate void ForcedLogoutHandler(ConnectionType type, ref bool canceled);
	#endregion
}
