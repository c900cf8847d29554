namespace VaultClientOperationsLib
{
	/// <summary>
	/// The pending change set of a ClientInstance changed.
	/// </summary>
	public class ChangeSetItemsChangedEvent : BaseEvent
	{
	}
}
