/*
 * Proxy methods for label queries, label promotion, folder-import transactions, label structure
 * and label file downloads, each one SOAP call through Invoke with the VaultAuthValue header.
 * Arguments are sent in declaration order, out parameters left out. In the reply array, element 0
 * is the returned status and the ref and out values follow in declaration order.
 * GetLabelQueryItems and EndLabelQuery share a query token string. GetLabelStructure and
 * BeginDownloadLabelFiles both address a label by a repository id, a path and a long label id.
 */
namespace VaultClientNetLib.ClientService
{
	/// <remarks>Label queries and promotions, and the transaction of a folder import (VaultService.asmx's [WebMethod]s).</remarks>
	public partial class VaultService
	{
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetLabelQueryItems", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetLabelQueryItems(string strQryToken, int nQueryResultSet, long nBegin, long nEnd, out VaultLib.VaultLabelItemX[] vliItems)
		{
			// Only the token, the result-set number and the row bounds are sent; vliItems is out
			// and is filled from element 1.
			object[] results = this.Invoke("GetLabelQueryItems", new object[] {strQryToken, nQueryResultSet, nBegin, nEnd});
			vliItems = ((VaultLib.VaultLabelItemX[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/EndLabelQuery", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int EndLabelQuery(string strQryToken)
		{
			// Sends just the token, and nothing comes back besides the status.
			object[] results = this.Invoke("EndLabelQuery", new object[] {strQryToken});
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/PromoteLabelItems", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int PromoteLabelItems(int nRepID, string strItemPath, long nLabelID, string strLabelName, VaultLib.VaultLabelPromotionItem[] vlpi, ref VaultLib.VaultDateTime dtLastChange, out int nIdxFailed, out string strRootPathConflict)
		{
			// dtLastChange is ref, so the caller's timestamp is sent as the last argument and is
			// replaced by the reply's element 1.
			object[] results = this.Invoke("PromoteLabelItems", new object[] {nRepID, strItemPath, nLabelID, strLabelName, vlpi, dtLastChange});
			dtLastChange = ((VaultLib.VaultDateTime)(results[1]));
			// nIdxFailed and strRootPathConflict come from elements 2 and 3 and are assigned from
			// every reply, whatever the status says.
			nIdxFailed = ((int)(results[2]));
			strRootPathConflict = ((string)(results[3]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/BeginTxImport", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int BeginTxImport(int nRepID, VaultLib.VaultDateTime dtBeginTx, int nTxUserID, string strComment, ref VaultLib.VaultRequestItem[] requests, out string strTxID)
		{
			// The five inputs are sent in order with requests last; strTxID is not sent because it
			// is out.
			object[] results = this.Invoke("BeginTxImport", new object[] {nRepID, dtBeginTx, nTxUserID, strComment, requests});
			// requests is replaced from element 1, so the entries the caller built are swapped for
			// the ones in the reply; element 2 is the transaction ID string.
			requests = ((VaultLib.VaultRequestItem[])(results[1]));
			strTxID = ((string)(results[2]));
			return ((int)(results[0]));
		}


		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetLabelStructure", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetLabelStructure(int nRepID, string strItemPath, ref long nLabelID, ref string strLabel, string strLabelSubPath, out string[] arLabelPaths, out string[] arObjLabelPaths, out long nRootID, out VaultLib.VaultDateTime dtLastModified, out VaultLib.VaultRepositoryDelta rd, out VaultLib.VaultFileDelta fd)
		{
			// nLabelID and strLabel are ref and are sent third and fourth, between strItemPath and
			// strLabelSubPath; the six out values are not sent.
			object[] results = this.Invoke("GetLabelStructure", new object[] {nRepID, strItemPath, nLabelID, strLabel, strLabelSubPath});
			// Elements 1 and 2 update the label id and name, then elements 3 to 8 fill the outs in
			// declaration order: label paths, object label paths, root id, last modified,
			// repository delta and file delta.
			nLabelID = ((long)(results[1]));
			strLabel = ((string)(results[2]));
			arLabelPaths = ((string[])(results[3]));
			arObjLabelPaths = ((string[])(results[4]));
			// nRootID is unboxed as a long, so the reply must carry that element as a long for the
			// cast to succeed.
			nRootID = ((long)(results[5]));
			dtLastModified = ((VaultLib.VaultDateTime)(results[6]));
			rd = ((VaultLib.VaultRepositoryDelta)(results[7]));
			fd = ((VaultLib.VaultFileDelta)(results[8]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/BeginDownloadLabelFiles", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int BeginDownloadLabelFiles(int nRepID, string strPathToLabelItem, long nLabelID, ref VaultLib.VaultRequestGetFile[] requests, ref string strDownloadID)
		{
			// requests and strDownloadID are ref, so both are sent after nLabelID and come back as
			// elements 1 and 2, as in BeginDownloadShelvedFiles.
			object[] results = this.Invoke("BeginDownloadLabelFiles", new object[] {nRepID, strPathToLabelItem, nLabelID, requests, strDownloadID});
			requests = ((VaultLib.VaultRequestGetFile[])(results[1]));
			strDownloadID = ((string)(results[2]));
			return ((int)(results[0]));
		}

	}
}
