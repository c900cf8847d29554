namespace VaultClientOperationsLib
{
	/// <summary>
	/// The connection state of a ClientInstance went from OldState to NewState.
	/// </summary>
	public class ConnectionStateChangedEvent : BaseEvent
	{
		public ConnectionStateType OldState;
		public ConnectionStateType NewState;

		public ConnectionStateChangedEvent( ConnectionStateType oldState, ConnectionStateType newState )
		{
			OldState = oldState;
			NewState = newState;
		}
	}
}
