/*
 * Client calls that ask the server for per-line authorship of a file, either across a version
 * range or for a span of lines at one version. Each method puts its arguments into an object array
 * in signature order and passes that array, with its own method name, to the SOAP Invoke. It then
 * unpacks the reply array: slot 0 is the server's int result and slot 1 is the ref parameter. Both
 * calls send the VaultAuthValue member as a SOAP header.
 */
namespace VaultClientNetLib.ClientService
{
	/// <remarks>Blame and line history of a file (VaultService.asmx's [WebMethod]s).</remarks>
	public partial class VaultService
	{
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/Blame", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int Blame(int nRepID, string path, long startVersion, long endVersion, ref VaultLib.VaultBlameNode[] blames)
		{
			object[] results = this.Invoke("Blame", new object[] {nRepID, path, startVersion, endVersion, blames});
			// This assignment runs only after Invoke returns, so if the call throws, the caller's
			// array keeps the value it went in with.
			blames = ((VaultLib.VaultBlameNode[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/BlameRegion", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int BlameRegion(int nRepID, string path, long version, int startLineNumber, int endLineNumber, ref VaultLib.VaultBlameRegionResponse response)
		{
			object[] results = this.Invoke("BlameRegion", new object[] {nRepID, path, version, startLineNumber, endLineNumber, response});
			response = ((VaultLib.VaultBlameRegionResponse)(results[1]));
			return ((int)(results[0]));
		}
	}
}
