namespace VaultClientOperationsLib
{
	/// <summary>
	/// One progress message from a client operation.
	/// </summary>
	public class MessageEvent : BaseEvent
	{
		public ProgressMessage Message;

		public MessageEvent( ProgressMessage msg )
		{
			Message = msg;
		}
	}
}
