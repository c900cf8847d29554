namespace VaultClientOperationsLib
{
	/// <summary>
	/// A text for the client's status bar.
	/// </summary>
	public class StatusMessageEvent : BaseEvent
	{
		public string Message;

		public StatusMessageEvent( string strMessage )
		{
			Message = strMessage;
		}
	}
}
