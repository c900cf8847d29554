using System;

namespace VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime.WorkflowService
{
	/// <summary>A tracker workflow with its steps.</summary>
	[Serializable]
	[System.Xml.Serialization.XmlType( Namespace = OnTimeService.NS )]
	public class Workflow
	{
		/// <summary>The workflow's ID.</summary>
		public int WorkflowId;
		/// <summary>The workflow's name.</summary>
		public string Name;
		/// <summary>Its steps.</summary>
		public WorkflowStep[] WorkflowSteps;
	}
}
