/*
 * Holds string constants for resource keys, a cache key, and the event log and source names.
 */
namespace MantisServiceAPI
{
	/// <summary>
	/// Documents resources used in MantisServiceAPI.
	/// </summary>
	public sealed class MantisServiceDefine
	{
		public const string ConnectStringRes		= "ConnectString";
		public const string ConnectStringMasterDbRes= "ConnectString-Master";
		public const string ServiceResManagerRes	= "ServiceResManager";
		public const string DBResManagerRes			= "DBResManager";
		public const string SqlCommandTimeoutRes	= "SqlCommandTimeout";
		public const string SecurityTokenRes		= "SecurityToken";
		public const string MantisServiceAPICache	= "MSAPICache";
		/// <summary>
		/// Same text as the log and source literals in the event-viewer logger, which does not read
		/// these constants.
		/// </summary>
		public const string DragnetLog				= "DorlaRen Dragnet";
		public const string DragnetSource			= "Dragnet";

		/// <summary>
		/// The private constructor stops instances from being created.
		/// </summary>
		private MantisServiceDefine() {}
	}
}
