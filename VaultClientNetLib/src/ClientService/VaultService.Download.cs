/*
 * Client call that starts a file download. The request array and the download id go out by ref,
 * and reply slots 1 and 2 replace them, with slot 0 holding the server's int result.
 */
namespace VaultClientNetLib.ClientService
{
	using VaultLib;

	/// <remarks>The file download calls of the proxy (they use VaultLib's request and response types).</remarks>
	public partial class VaultService
	{
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/BeginDownloadFiles", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int BeginDownloadFiles(int nRepID, ref VaultRequestGetFile[] requests, ref string strDownloadID)
		{
			// strDownloadID is ref, so the caller's current value is sent as well;
			// EndDownloadFiles takes a string of the same name.
			object[] results = this.Invoke("BeginDownloadFiles", new object[] {nRepID, requests, strDownloadID});
			requests = ((VaultRequestGetFile[])(results[1]));
			strDownloadID = ((string)(results[2]));
			return ((int)(results[0]));
		}
	}
}
