using System;
using System.Collections.Generic;

using VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime.DefectService;

namespace VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime
{
	/// <summary>
	/// The client's connection to an OnTime tracker, configured by the user's options
	/// (AxosoftOnTimeEnabled, AxosoftOnTimeURL, AxosoftOnTimeSecurityToken, the pages
	/// AxosoftOnTime*WebService, AxosoftOnTimeWebServiceTimeout in seconds). The tracker's
	/// defects, status types, workflows and projects are read on first use and kept until
	/// Refresh.
	/// </summary>
	public class OnTimeIntegrationComponent : VaultIntegrationComponent
	{
		private UserOptions _options;
		private OnTimeService _svc = null;
		private Dictionary<int, IntegratedWorkItem> _defects = null;
		private Dictionary<string, AxosoftOnTimeDefectSupportItem> _statusTypes = null;
		private AxosoftOnTimeWorkflows _workflows = null;
		private AxosoftOnTimeProject _projects = null;

		public OnTimeIntegrationComponent( UserOptions options )
		{
			_options = options;
		}

		public override string Name
		{
			get { return "OnTime"; }
		}

		public override bool Enabled
		{
			get { return _options.GetBool( "AxosoftOnTimeEnabled" ) && _options.GetString( "AxosoftOnTimeURL" ).Length > 0; }
		}

		private Guid SecurityToken
		{
			get
			{
				Guid g;
				return Guid.TryParse( _options.GetString( "AxosoftOnTimeSecurityToken" ), out g ) ? g : Guid.Empty;
			}
		}

		private OnTimeService Service
		{
			get
			{
				if ( _svc == null )
				{
					OnTimeService svc = new OnTimeService( _options.GetString( "AxosoftOnTimeURL" ) );
					string strBase = _options.GetString( "AxosoftOnTimeURL" ).TrimEnd( '/' ) + "/";
					if ( _options.GetString( "AxosoftOnTimeDefectWebService" ).Length > 0 ) svc.DefectServiceUrl = strBase + _options.GetString( "AxosoftOnTimeDefectWebService" );
					if ( _options.GetString( "AxosoftOnTimeWorkflowWebService" ).Length > 0 ) svc.WorkflowServiceUrl = strBase + _options.GetString( "AxosoftOnTimeWorkflowWebService" );
					if ( _options.GetString( "AxosoftOnTimeProjectWebService" ).Length > 0 ) svc.ProjectServiceUrl = strBase + _options.GetString( "AxosoftOnTimeProjectWebService" );
					if ( _options.GetString( "AxosoftOnTimeTypeWebService" ).Length > 0 ) svc.TypeServiceUrl = strBase + _options.GetString( "AxosoftOnTimeTypeWebService" );
					int nTimeout = _options.GetInt( "AxosoftOnTimeWebServiceTimeout" );
					if ( nTimeout > 0 )
					{
						svc.Timeout = nTimeout * 1000;
					}
					_svc = svc;
				}
				return _svc;
			}
		}

		/// <summary>Forgets what was read from the tracker; the next use reads it again.</summary>
		public void Refresh()
		{
			_defects = null;
			_statusTypes = null;
			_workflows = null;
			_projects = null;
		}

		/// <summary>The tracker's defect status types, by name.</summary>
		public Dictionary<string, AxosoftOnTimeDefectSupportItem> DefectStatusTypes
		{
			get
			{
				if ( _statusTypes == null )
				{
					Dictionary<string, AxosoftOnTimeDefectSupportItem> types = new Dictionary<string, AxosoftOnTimeDefectSupportItem>();
					foreach ( StatusType t in Service.GetStatusTypes( SecurityToken ) ?? new StatusType[0] )
					{
						types[t.Name ?? t.StatusTypeId.ToString()] = new AxosoftOnTimeDefectSupportItem( t.StatusTypeId, t.Name, t.DisplayOrder );
					}
					_statusTypes = types;
				}
				return _statusTypes;
			}
		}

		/// <summary>The tracker's workflows.</summary>
		public AxosoftOnTimeWorkflows DefectWorkflows
		{
			get
			{
				if ( _workflows == null )
				{
					_workflows = new AxosoftOnTimeWorkflows( Service.GetAllWorkflows( SecurityToken ) );
				}
				return _workflows;
			}
		}

		/// <summary>The tracker's projects, as a tree under a root of ID 0.</summary>
		public AxosoftOnTimeProject Projects
		{
			get
			{
				if ( _projects == null )
				{
					_projects = AxosoftOnTimeProject.BuildTree( Service.GetAllProjects( SecurityToken ) ?? new ProjectService.Project[0] );
				}
				return _projects;
			}
		}

		/// <summary>The tracker's defects by number, with their status and workflow step names.</summary>
		public Dictionary<int, IntegratedWorkItem> Defects
		{
			get
			{
				if ( _defects == null )
				{
					Dictionary<int, string> statusNames = new Dictionary<int, string>();
					foreach ( AxosoftOnTimeDefectSupportItem t in DefectStatusTypes.Values )
					{
						statusNames[t.GenID] = t.Name;
					}
					Dictionary<int, IntegratedWorkItem> defects = new Dictionary<int, IntegratedWorkItem>();
					foreach ( Defect d in Service.GetAllDefects( SecurityToken ) ?? new Defect[0] )
					{
						string strStatus;
						statusNames.TryGetValue( d.StatusTypeId, out strStatus );
						defects[d.DefectId] = new AxosoftOnTimeDefect( d, strStatus, DefectWorkflows.GetStepName( d.WorkflowStepId ), ( d.AssignedToId != 0 ) ? d.AssignedToId.ToString() : string.Empty );
					}
					_defects = defects;
				}
				return _defects;
			}
		}

		/// <summary>The defect numbered strID (bRefresh: read from the tracker again first); null when there is none.</summary>
		public AxosoftOnTimeDefect GetDefectByID( string strID, bool bRefresh )
		{
			int nID;
			if ( int.TryParse( strID, out nID ) == false )
			{
				return null;
			}
			if ( bRefresh )
			{
				_defects = null;
			}
			IntegratedWorkItem item;
			return Defects.TryGetValue( nID, out item ) ? (AxosoftOnTimeDefect)item : null;
		}
	}
}
