/*
 * Fetches the server's user list with one SOAP call that carries the VaultAuthValue header.
 */
namespace VaultClientNetLib.ClientService
{
	/// <remarks>The server's users (VaultService.asmx's GetUserList [WebMethod]).</remarks>
	public partial class VaultService
	{
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetUserList", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetUserList(ref VaultLib.VaultUser[] vUsers)
		{
			// vUsers is ref, so it is sent in the request and replaced by the array at reply
			// element 1; the int at element 0 is returned as the status.
			object[] results = this.Invoke("GetUserList", new object[] {vUsers});
			vUsers = ((VaultLib.VaultUser[])(results[1]));
			return ((int)(results[0]));
		}
	}
}
