/*
 * Proxy methods for comparing an origin branch with a target: a history query, the detail of one
 * transaction, and saving a merge marker. Each is one SOAP call through Invoke with the
 * VaultAuthValue header. The reply array's element 0 is the returned status, and the out values
 * follow in declaration order.
 */
namespace VaultClientNetLib.ClientService
{
	/// <remarks>Merge branches: the history query of an origin against a target, the transaction detail, and merge markers (VaultService.asmx's [WebMethod]s).</remarks>
	public partial class VaultService
	{
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/BeginMergeBranchesHistoryQuery", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int BeginMergeBranchesHistoryQuery(VaultLib.VaultMergeBranchesHistoryQueryRequest mbhqr, long nRowLimit, out long nVersionRowsRetrieved, out string strVersionQryToken, out long nGenesisVersion, out long nLabelsRowsRetrieved, out string strLabelQryToken, out VaultLib.MergeMarker[] arMergeMarkers)
		{
			// Only the request object and nRowLimit are sent. All six outs come from the reply as
			// elements 1 to 6: the version row count and token, the genesis version, the label row
			// count and token, and then the merge markers.
			object[] results = this.Invoke("BeginMergeBranchesHistoryQuery", new object[] {mbhqr, nRowLimit});
			nVersionRowsRetrieved = ((long)(results[1]));
			strVersionQryToken = ((string)(results[2]));
			nGenesisVersion = ((long)(results[3]));
			nLabelsRowsRetrieved = ((long)(results[4]));
			strLabelQryToken = ((string)(results[5]));
			arMergeMarkers = ((VaultLib.MergeMarker[])(results[6]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetTxItemDetail", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetTxItemDetail(int nRepID, long nTxID, out int nTxUserID, out string strTxUserLogin, out string strChangeSetComment, out VaultLib.VaultTxDetailHistoryItem[] vtdhiItems)
		{
			// Sends the repository and transaction ids; reply elements 1 to 4 give the user id,
			// the login, the change-set comment and the item details.
			object[] results = this.Invoke("GetTxItemDetail", new object[] {nRepID, nTxID});
			nTxUserID = ((int)(results[1]));
			strTxUserLogin = ((string)(results[2]));
			strChangeSetComment = ((string)(results[3]));
			vtdhiItems = ((VaultLib.VaultTxDetailHistoryItem[])(results[4]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/SaveMergeMarker", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int SaveMergeMarker(int nRepID, long nSrcObjID, string strSrcItemPath, long nTgtObjID, string strTgtItemPath, long nStartVersion, long nEndVersion, out int nMergeMarkerID)
		{
			// The seven inputs are sent in declaration order, source before target and start
			// version before end version; the reply's element 1 is the new marker id as an int.
			object[] results = this.Invoke("SaveMergeMarker", new object[] {nRepID, nSrcObjID, strSrcItemPath, nTgtObjID, strTgtItemPath, nStartVersion, nEndVersion});
			nMergeMarkerID = ((int)(results[1]));
			return ((int)(results[0]));
		}
	}
}
