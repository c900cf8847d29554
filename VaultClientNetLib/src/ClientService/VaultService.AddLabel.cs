/*
 * Adds AddLabel to the VaultService proxy. It sends the repository ID and label item under the
 * VaultAuthValue header, then overwrites the caller's vLabel through ref with the label returned
 * as results[1], and returns the code in results[0].
 */
namespace VaultClientNetLib.ClientService
{
	/// <remarks>Applying a label to an item (VaultService.asmx's [WebMethod]).</remarks>
	public partial class VaultService
	{
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/AddLabel", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int AddLabel(int nRepID, ref VaultLib.VaultLabelItem vLabel)
		{
			object[] results = this.Invoke("AddLabel", new object[] {nRepID, vLabel});
			vLabel = ((VaultLib.VaultLabelItem)(results[1]));
			return ((int)(results[0]));
		}
	}
}
