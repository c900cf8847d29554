/*
 * Proxy methods that run a work item filter and delete a saved query, one SOAP call each through
 * Invoke with the VaultAuthValue header.
 */
namespace VaultClientNetLib.DragnetService
{
	/// <remarks>
	/// Running a work item filter and deleting a saved query, with the SOAP actions of the work
	/// item service.
	/// </remarks>
	public partial class DragnetWebService
	{
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/QueryItems", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int QueryItems(MantisLib.MantisItemQueryFilter qf, bool sendDetails, out MantisLib.MantisItemExpanded[] items, out MantisLib.CloudColl clouds)
		{
			// The filter and the details flag are sent in that order; the reply's element 1 holds
			// the matching items and element 2 the cloud collection, and both are out values.
			object[] results = this.Invoke("QueryItems", new object[] {qf, sendDetails});
			items = ((MantisLib.MantisItemExpanded[])(results[1]));
			clouds = ((MantisLib.CloudColl)(results[2]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/DeleteQuery", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int DeleteQuery(int qid)
		{
			// Sends only the query id, and the status at element 0 is the only result.
			object[] results = this.Invoke("DeleteQuery", new object[] {qid});
			return ((int)(results[0]));
		}
	}
}
