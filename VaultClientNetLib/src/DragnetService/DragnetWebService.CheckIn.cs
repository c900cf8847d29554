/*
 * Proxy methods that post a check-in comment to work items, one SOAP call each through Invoke with
 * the VaultAuthValue header.
 */
namespace VaultClientNetLib.DragnetService
{
	/// <remarks>
	/// Updating work items after a check in (comments with the change set, resolving), with the
	/// SOAP actions of the work item service.
	/// </remarks>
	public partial class DragnetWebService
	{
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/UpdateItemsFromSCC", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int[] UpdateItemsFromSCC(int[] itemIDs, MantisLib.MantisItemComment comment, bool bResolve)
		{
			// bResolve is sent as the third parameter. There are no out values, so element 0 is
			// the whole result: an int array rather than a status, returned as it is.
			object[] results = this.Invoke("UpdateItemsFromSCC", new object[] {itemIDs, comment, bResolve});
			return ((int[])(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/AddCheckinComments", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int[] AddCheckinComments(MantisLib.MantisItem[] mItems, MantisLib.MantisItemComment comment)
		{
			// Takes whole item objects rather than ids and sends the same comment for all of them;
			// the reply's int array is returned unchanged.
			object[] results = this.Invoke("AddCheckinComments", new object[] {mItems, comment});
			return ((int[])(results[0]));
		}
	}
}
