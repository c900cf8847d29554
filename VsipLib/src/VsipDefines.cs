using VaultClientNetLib;

namespace VsipLib
{
	#region VsipDefines
	internal class VsipDefines
	{
	}

	/// <summary>
	/// The values start at 1, so a default ConnectionType of 0 matches neither member.
	/// </summary>
	public enum ConnectionType
	{
		IssueTracking = 1,
		SourceCodeControl = 2,
		// Names the callers use for the same two connections: source control
		// (ValroNia.FortressConnectionService SourceControl, ValroNia.VaultVsipClient Server/Repository), issue tracking (ValroNia.DragnetVsipClient Itemtracker),
		// and both at once (ValroNia.DragnetVsipClient Both).
		SourceControl = SourceCodeControl,
		Server = SourceCodeControl,
		Repository = SourceCodeControl,
		Itemtracker = IssueTracking,
		Both = IssueTracking | SourceCodeControl
	}

	public delegate void IssueTrackingInitHandler();
	public delegate void IssueTrackingDisconnectHandler();
	public delegate void SccInitHandler();
	public delegate void SccDisconnectHandler();
	public delegate void SessionTimeoutHandler(ConnectionType type);
	/// <summary>
	/// Setting canceled in a handler cancels the forced logout.
	/// </summary>
	public delegate void ForcedLogoutHandler(ConnectionType type, ref bool canceled);
	#endregion
}
