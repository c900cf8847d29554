using VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime.DefectService;

namespace VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime
{
	/// <summary>
	/// A tracker defect as the client lists it: the defect with the names of its status,
	/// workflow step and assignee looked up.
	/// </summary>
	public class AxosoftOnTimeDefect : Defect, IntegratedWorkItem
	{
		private string _strStatus = string.Empty;
		private string _strWorkflowStep = string.Empty;
		private string _strAssignee = string.Empty;

		/// <summary>The defect d with its looked up names.</summary>
		public AxosoftOnTimeDefect( Defect d, string strStatus, string strWorkflowStep, string strAssignee )
		{
			Name = d.Name;
			StatusTypeId = d.StatusTypeId;
			WorkflowStepId = d.WorkflowStepId;
			ProjectId = d.ProjectId;
			AssignedToId = d.AssignedToId;
			DefectId = d.DefectId;
			DateFound = d.DateFound;
			_strStatus = ( strStatus != null ) ? strStatus : string.Empty;
			_strWorkflowStep = ( strWorkflowStep != null ) ? strWorkflowStep : string.Empty;
			_strAssignee = ( strAssignee != null ) ? strAssignee : string.Empty;
		}

		/// <summary>The defect's number as text.</summary>
		public string ID
		{
			get { return DefectId.ToString(); }
		}

		/// <summary>The name of its status.</summary>
		public string Status
		{
			get { return _strStatus; }
		}

		/// <summary>The name of its workflow step.</summary>
		public string WorkflowStep
		{
			get { return _strWorkflowStep; }
		}

		/// <summary>Who it is assigned to.</summary>
		public string Assignee
		{
			get { return _strAssignee; }
		}
	}
}
