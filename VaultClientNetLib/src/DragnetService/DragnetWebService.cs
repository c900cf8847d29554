/*
 * Wraps the work item service's SOAP operations for the client. Each method sends its in and ref
 * arguments through SoapHttpClientProtocol.Invoke under the operation's name. It then reads the
 * reply array, where slot 0 is the return value and later slots follow the ref and out parameters
 * in declaration order. Out parameters are never sent; ref parameters are sent and then replaced
 * by the reply's copy. Every operation here carries the VaultAuthValue field as a SOAP header, so
 * whatever that field holds goes with each request. The field is of the VaultLib.VaultAuth type,
 * not the login service's own header class.
 */
namespace VaultClientNetLib.DragnetService
{
	using System.Web.Services.Protocols;

	/// <remarks>
	/// The clients' proxy of the work item service (DragnetWebService.asmx): the calls the
	/// clients make, with the same SOAP actions as the server's own proxy. Each call carries the
	/// Vault login ticket in the VaultAuth header, which logs the caller in on its first call.
	/// </remarks>
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="DragnetWebServiceSoap", Namespace="http://www.dorlaren.com/schemas/dragnet")]
	public partial class DragnetWebService : SoapHttpClientProtocol
	{
		/// <remarks/>
		public VaultLib.VaultAuth VaultAuthValue;

		/// <remarks/>
		public DragnetWebService()
		{
			// Requests go to this local address until a caller assigns the server's Url.
			this.Url = "http://localhost/VaultPro/DragnetWebService.asmx";
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/CheckLoggedIn", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public bool CheckLoggedIn()
		{
			// Slot 0 is a bool here, not the int result the other operations return.
			object[] results = this.Invoke("CheckLoggedIn", new object[0]);
			return ((bool)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListItemFullDetails", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ListItemFullDetails(int itemID, out MantisLib.MantisItemFullDetail mItem)
		{
			// Only the item id is sent. mItem is filled from slot 1 of the reply, so the caller's
			// variable needs no starting value.
			object[] results = this.Invoke("ListItemFullDetails", new object[] {itemID});
			mItem = ((MantisLib.MantisItemFullDetail)(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ModifyItemFromSCC", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ModifyItemFromSCC(MantisLib.MantisItemFullDetail mItem, MantisLib.MantisItemComment comment)
		{
			// The item detail and the comment go in one request. The reply carries only the int in
			// slot 0, so neither argument is updated.
			object[] results = this.Invoke("ModifyItemFromSCC", new object[] {mItem, comment});
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListAtAGlance", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ListAtAGlance(int pid, out MantisLib.MilestoneAaG[] ataglance)
		{
			// Sends only pid; the milestone array comes back in slot 1 and the int result in slot
			// 0.
			object[] results = this.Invoke("ListAtAGlance", new object[] {pid});
			ataglance = ((MantisLib.MilestoneAaG[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListProjects", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ListProjects(out MantisLib.MantisProject[] mProjects)
		{
			// There are no in or ref parameters, so the argument array is empty; the project list
			// is read from slot 1.
			object[] results = this.Invoke("ListProjects", new object[] {});
			mProjects = ((MantisLib.MantisProject[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListCategories", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ListCategories(int pid, out MantisLib.MantisCategory[] mCategories)
		{
			// Sends pid; the category array comes back in slot 1.
			object[] results = this.Invoke("ListCategories", new object[] {pid});
			mCategories = ((MantisLib.MantisCategory[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListTypes", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ListTypes(out MantisLib.MantisItemType[] types)
		{
			// As with ListProjects, nothing is sent, and the type array arrives in slot 1.
			object[] results = this.Invoke("ListTypes", new object[] {});
			types = ((MantisLib.MantisItemType[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListStatusValues", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ListStatusValues(out MantisLib.MantisStatus[] statusValues)
		{
			// statusValues likewise arrives in slot 1, with nothing sent.
			object[] results = this.Invoke("ListStatusValues", new object[] {});
			statusValues = ((MantisLib.MantisStatus[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListSavedQueries", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ListSavedQueries(int pid, ref MantisLib.SavedQuery[] queries)
		{
			// queries is a ref parameter, so the caller's current array is sent along with pid. It
			// is then replaced by the array in slot 1, even when that slot is null.
			object[] results = this.Invoke("ListSavedQueries", new object[] {pid, queries});
			queries = ((MantisLib.SavedQuery[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/GetSavedQuery", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetSavedQuery(int qid, ref MantisLib.SavedQuery query)
		{
			// query is sent with qid, then overwritten from slot 1.
			object[] results = this.Invoke("GetSavedQuery", new object[] {qid, query});
			query = ((MantisLib.SavedQuery)(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/SaveQuery", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int SaveQuery(string name, MantisLib.MantisItemQueryFilter qf, ref MantisLib.SavedQuery sq)
		{
			// name, the filter and sq are all sent, but only sq comes back, in slot 1, so the
			// filter object the caller built is never refreshed.
			object[] results = this.Invoke("SaveQuery", new object[] {name, qf, sq});
			sq = ((MantisLib.SavedQuery)(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ModifyQuery", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ModifyQuery(MantisLib.SavedQuery sq)
		{
			// sq is a plain in parameter, so the caller's object is not refreshed from the reply;
			// only the int in slot 0 returns.
			object[] results = this.Invoke("ModifyQuery", new object[] {sq});
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/RunSavedQuery", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int RunSavedQuery(int qid, bool sendDetails, ref MantisLib.SavedQuery sq, out MantisLib.MantisItemExpanded[] items, out MantisLib.CloudColl clouds)
		{
			// Three values are sent: qid, sendDetails and the ref sq. items and clouds are out
			// parameters and are not sent.
			object[] results = this.Invoke("RunSavedQuery", new object[] {qid, sendDetails, sq});
			// Reply slots follow the ref and out parameters in declaration order: 1 is sq, 2 is
			// items, 3 is clouds. For example, a reply of {0, q, i, c} sets sq to q, items to i
			// and clouds to c, and returns 0.
			sq = ((MantisLib.SavedQuery)(results[1]));
			items = ((MantisLib.MantisItemExpanded[])(results[2]));
			clouds = ((MantisLib.CloudColl)(results[3]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/GetLoggedInUserID", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetLoggedInUserID()
		{
			// The user id is the return value itself in slot 0; there are no out parameters to
			// unpack.
			object[] results = this.Invoke("GetLoggedInUserID", new object[] {});
			return ((int)(results[0]));
		}

	}
}
