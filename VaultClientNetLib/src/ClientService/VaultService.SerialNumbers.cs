/*
 * Lists the server's serial numbers with one SOAP call that carries the VaultAuthValue header.
 */
namespace VaultClientNetLib.ClientService
{
	public partial class VaultService
	{
		/// <remarks>The server's serial numbers (VaultService.asmx ListSerialNums).</remarks>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/ListSerialNums", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ListSerialNums(ref string[] SNs)
		{
			// SNs is ref, so the caller's array is sent and then replaced by the reply's element
			// 1; element 0 is the status.
			object[] results = this.Invoke("ListSerialNums", new object[] {SNs});
			SNs = ((string[])(results[1]));
			return ((int)(results[0]));
		}
	}
}
