using System;

namespace VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime.WorkflowService
{
	/// <summary>One step of a tracker workflow: its ID, name and place in the workflow.</summary>
	[Serializable]
	[System.Xml.Serialization.XmlType( Namespace = OnTimeService.NS )]
	public class WorkflowStep
	{
		/// <summary>The step's ID.</summary>
		public int WorkflowStepId;
		/// <summary>The step's name.</summary>
		public string Name;
		/// <summary>Where the step comes in its workflow (lower first).</summary>
		public int StepOrder;
	}
}
