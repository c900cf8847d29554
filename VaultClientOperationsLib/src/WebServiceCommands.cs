using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Values the client and the server's plugins share about transactions.
	/// </summary>
	public sealed class WebServiceCommands
	{
		/// <summary>
		/// The stage of a transaction, as the trigger event type a plugin receives for it.
		/// </summary>
		public enum BeginTxStatus : uint
		{
			Begun		= (uint)VaultTriggerEventType.BEGINTX,
			Committed	= (uint)VaultTriggerEventType.ENDTX
		}

		private WebServiceCommands()
		{
		}
	}
}
