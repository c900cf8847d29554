/*
 * Client calls that run find-in-files searches, one scoped by a folder query and one by a
 * file-list query. Both send the query object and the bUseExceptions flag, then read the int
 * result from reply slot 0 and the matches from slot 1.
 */
namespace VaultClientNetLib.ClientService
{
	/// <remarks>Find in files queries (VaultService.asmx's [WebMethod]s; the server answers them from the index service's database).</remarks>
	public partial class VaultService
	{
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/FindInFilesByFolder", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int FindInFilesByFolder(VaultLib.FindInFilesByFolderQuery q, bool bUseExceptions, out VaultLib.FindInFilesData[] arFifData)
		{
			// arFifData is out-only, so the request array has just two entries. The caller's
			// variable is assigned only after Invoke returns without throwing.
			object[] results = this.Invoke("FindInFilesByFolder", new object[] {q, bUseExceptions});
			arFifData = ((VaultLib.FindInFilesData[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/FindInFilesByFileList", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int FindInFilesByFileList(VaultLib.FindInFilesByFileListQuery q, bool bUseExceptions, out VaultLib.FindInFilesData[] arFifData)
		{
			object[] results = this.Invoke("FindInFilesByFileList", new object[] {q, bUseExceptions});
			arFifData = ((VaultLib.FindInFilesData[])(results[1]));
			return ((int)(results[0]));
		}
	}
}
