using System;
using System.Web.Services.Protocols;

using VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime.DefectService;
using VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime.ProjectService;
using VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime.WorkflowService;

namespace VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime
{
	/// <summary>
	/// The SOAP client of the OnTime tracker's web services (an outside server): each call goes
	/// to its service's page below the tracker's URL (DefectService.asmx, WorkflowService.asmx,
	/// ProjectService.asmx, TypeService.asmx unless the user's options name others) with the
	/// tracker's security token.
	/// </summary>
	[System.ComponentModel.DesignerCategoryAttribute( "code" )]
	[System.Web.Services.WebServiceBindingAttribute( Name = "OnTimeServiceSoap", Namespace = NS )]
	public class OnTimeService : SoapHttpClientProtocol
	{
		/// <summary>The XML namespace of the tracker's services.</summary>
		public const string NS = "http://www.axosoft.com/ontime/";

		/// <summary>The address of the defect service.</summary>
		public string DefectServiceUrl;
		/// <summary>The address of the workflow service.</summary>
		public string WorkflowServiceUrl;
		/// <summary>The address of the project service.</summary>
		public string ProjectServiceUrl;
		/// <summary>The address of the type (status type) service.</summary>
		public string TypeServiceUrl;

		/// <summary>A client of the services below strBaseUrl, at their default pages.</summary>
		public OnTimeService( string strBaseUrl )
		{
			string strBase = ( strBaseUrl != null ) ? strBaseUrl.TrimEnd( '/' ) : string.Empty;
			DefectServiceUrl = strBase + "/DefectService.asmx";
			WorkflowServiceUrl = strBase + "/WorkflowService.asmx";
			ProjectServiceUrl = strBase + "/ProjectService.asmx";
			TypeServiceUrl = strBase + "/TypeService.asmx";
			Url = DefectServiceUrl;
		}

		/// <remarks/>
		[SoapDocumentMethodAttribute( NS + "GetAllDefects", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped )]
		public Defect[] GetAllDefects( Guid securityToken )
		{
			Url = DefectServiceUrl;
			return (Defect[])Invoke( "GetAllDefects", new object[] { securityToken } )[0];
		}

		/// <remarks/>
		[SoapDocumentMethodAttribute( NS + "GetAllWorkflows", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped )]
		public Workflow[] GetAllWorkflows( Guid securityToken )
		{
			Url = WorkflowServiceUrl;
			return (Workflow[])Invoke( "GetAllWorkflows", new object[] { securityToken } )[0];
		}

		/// <remarks/>
		[SoapDocumentMethodAttribute( NS + "GetAllProjects", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped )]
		public Project[] GetAllProjects( Guid securityToken )
		{
			Url = ProjectServiceUrl;
			return (Project[])Invoke( "GetAllProjects", new object[] { securityToken } )[0];
		}

		/// <remarks/>
		[SoapDocumentMethodAttribute( NS + "GetStatusTypes", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped )]
		public StatusType[] GetStatusTypes( Guid securityToken )
		{
			Url = TypeServiceUrl;
			return (StatusType[])Invoke( "GetStatusTypes", new object[] { securityToken } )[0];
		}
	}
}
