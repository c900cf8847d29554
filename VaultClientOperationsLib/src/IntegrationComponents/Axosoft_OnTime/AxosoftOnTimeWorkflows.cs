using System.Collections.Generic;

using VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime.WorkflowService;

namespace VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime
{
	/// <summary>The tracker's workflows, found by ID or by one of their steps.</summary>
	public class AxosoftOnTimeWorkflows
	{
		private Dictionary<int, Workflow> _workflows = new Dictionary<int, Workflow>();
		private Dictionary<int, int> _stepToWorkflow = new Dictionary<int, int>();
		private Dictionary<int, string> _stepNames = new Dictionary<int, string>();

		public AxosoftOnTimeWorkflows( Workflow[] workflows )
		{
			foreach ( Workflow w in ( workflows != null ) ? workflows : new Workflow[0] )
			{
				_workflows[w.WorkflowId] = w;
				foreach ( WorkflowStep s in ( w.WorkflowSteps != null ) ? w.WorkflowSteps : new WorkflowStep[0] )
				{
					_stepToWorkflow[s.WorkflowStepId] = w.WorkflowId;
					_stepNames[s.WorkflowStepId] = s.Name;
				}
			}
		}

		/// <summary>The workflow nWorkflowId; null when there is none.</summary>
		public Workflow GetWorkflow( int nWorkflowId )
		{
			Workflow w;
			return _workflows.TryGetValue( nWorkflowId, out w ) ? w : null;
		}

		/// <summary>The workflow that has the step nStepId; 0 when none has it.</summary>
		public int GetWorkflowIDFromWorkflowStepID( int nStepId )
		{
			int nId;
			return _stepToWorkflow.TryGetValue( nStepId, out nId ) ? nId : 0;
		}

		/// <summary>The name of the step nStepId; empty when unknown.</summary>
		public string GetStepName( int nStepId )
		{
			string str;
			return _stepNames.TryGetValue( nStepId, out str ) ? str : string.Empty;
		}
	}
}
