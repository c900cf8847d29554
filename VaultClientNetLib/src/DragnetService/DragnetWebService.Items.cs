namespace VaultClientNetLib.DragnetService
{
	/// <remarks>
	/// Adding a work item from the client, with the SOAP action of the work item service.
	/// </remarks>
	public partial class DragnetWebService
	{
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/AddItem2", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int AddItem2(ref MantisLib.MantisItem item)
		{
			object[] results = this.Invoke("AddItem2", new object[] {item});
			item = ((MantisLib.MantisItem)(results[1]));
			return ((int)(results[0]));
		}
	}
}
