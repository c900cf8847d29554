namespace VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime
{
	/// <summary>A work item of an outside tracker, as the client lists it.</summary>
	public interface IntegratedWorkItem
	{
		/// <summary>The item's ID, as the tracker shows it.</summary>
		string ID { get; }
		/// <summary>Its status, as text.</summary>
		string Status { get; }
		/// <summary>Who it is assigned to.</summary>
		string Assignee { get; }
	}
}
