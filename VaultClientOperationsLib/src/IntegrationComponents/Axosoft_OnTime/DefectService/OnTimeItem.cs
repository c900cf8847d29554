using System;

namespace VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime.DefectService
{
	/// <summary>
	/// What every item of the OnTime tracker has (as its web services send it): its name,
	/// status type and workflow step.
	/// </summary>
	[Serializable]
	[System.Xml.Serialization.XmlType( Namespace = OnTimeService.NS )]
	public class OnTimeItem
	{
		/// <summary>The item's name.</summary>
		public string Name;
		/// <summary>The item's status type (an ID of the tracker's status types).</summary>
		public int StatusTypeId;
		/// <summary>The workflow step the item is in.</summary>
		public int WorkflowStepId;
		/// <summary>The project the item belongs to.</summary>
		public int ProjectId;
		/// <summary>The user the item is assigned to.</summary>
		public int AssignedToId;
	}
}
