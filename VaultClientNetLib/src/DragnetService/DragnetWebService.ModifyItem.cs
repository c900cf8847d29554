namespace VaultClientNetLib.DragnetService
{
	/// <remarks>
	/// Saving a changed work item from the client, with the SOAP action of the work item service.
	/// </remarks>
	public partial class DragnetWebService
	{
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ModifyItem", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ModifyItem(MantisLib.MantisItem mItem)
		{
			object[] results = this.Invoke("ModifyItem", new object[] {mItem});
			return ((int)(results[0]));
		}
	}
}
