namespace VaultClientOperationsLib
{
	/// <summary>
	/// Data that a ClientInstance keeps changed in a way its views show.
	/// </summary>
	public class ClientInstanceDataChangedEvent : BaseEvent
	{
		/// <summary>
		/// What changed.
		/// </summary>
		public enum DataChangeEventType
		{
			/// <summary>A find in files job was started: its results are coming.</summary>
			FindInFilesJobStart
		}

		public DataChangeEventType EventType;

		public ClientInstanceDataChangedEvent( DataChangeEventType type )
		{
			EventType = type;
		}
	}
}
