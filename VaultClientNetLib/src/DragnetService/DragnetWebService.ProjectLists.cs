/*
 * Proxy methods that fetch a project's choice lists for the client's item dialogs, one SOAP call
 * each through Invoke with the VaultAuthValue header. Each returns the status from reply element 0
 * and puts the list from element 1 into its out parameter.
 */
namespace VaultClientNetLib.DragnetService
{
	/// <remarks>
	/// The choice lists of a project that the client's item dialogs offer (priorities, platforms,
	/// users, milestones), with the SOAP actions of the work item service.
	/// </remarks>
	public partial class DragnetWebService
	{
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListPriorities", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ListPriorities(out MantisLib.MantisPriority[] priorities)
		{
			// The empty array sends a request with no parameters, unlike ListUsers and
			// ListMilestones, which send a project id.
			object[] results = this.Invoke("ListPriorities", new object[0]);
			// The cast to a typed array applies to whatever the reply holds at element 1, and a
			// null there gives a null list.
			priorities = ((MantisLib.MantisPriority[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListPlatforms", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ListPlatforms(out MantisLib.MantisPlatform[] platforms)
		{
			// Sends the same parameterless request as ListPriorities.
			object[] results = this.Invoke("ListPlatforms", new object[0]);
			platforms = ((MantisLib.MantisPlatform[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListUsers", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ListUsers(int pid, out MantisLib.MantisUser[] mUsers)
		{
			// pid is the only parameter, and the user array comes back as element 1.
			object[] results = this.Invoke("ListUsers", new object[] {pid});
			mUsers = ((MantisLib.MantisUser[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListMilestones", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ListMilestones(int pid, out MantisLib.MantisMilestone[] mMilestones)
		{
			// Same shape as ListUsers, with the milestones at element 1.
			object[] results = this.Invoke("ListMilestones", new object[] {pid});
			mMilestones = ((MantisLib.MantisMilestone[])(results[1]));
			return ((int)(results[0]));
		}
	}
}
