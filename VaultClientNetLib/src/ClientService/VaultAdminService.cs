/*
 * Provides a SOAP client proxy built on SoapHttpClientProtocol. Each public method sends one named
 * operation through Invoke and unpacks the returned object array, in which element 0 is always the
 * int result code and the later elements fill the out and ref parameters in declaration order.
 * Login sends no header, while every other call carries VaultAuthValue as a SOAP header, so that
 * field must be set before those calls. Each cast from the array throws InvalidCastException if
 * the server returns a different type.
 */
namespace VaultClientNetLib.ClientService
{
	using System.Web.Services.Protocols;

	/// <remarks>
	/// The proxy of the server's VaultAdminService.asmx: the administrator's calls a client makes
	/// (the server's RSA key, folder export). It runs in the VaultService session (same cookies), where
	/// its own Login marks the session an administrator's, so it is made by the logged in VaultConnection.
	/// </remarks>
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="VaultAdminServiceSoap", Namespace="http://www.dorlaren.com/schemas/vault")]
	public class VaultAdminService : SoapHttpClientProtocol
	{
		/// <remarks/>
		public VaultAuth VaultAuthValue;

		/// <remarks/>
		public VaultAdminService()
		{
			// This is a localhost default only; every method posts to whatever Url holds at call
			// time, so the caller sets it to the server's address first.
			this.Url = "http://localhost/VaultService/VaultAdminService.asmx";
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/Login", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int Login(string strHostname, bool bUseFullFiles, string username, string strEncryptedPassword, string strRMKey, ref string strAuthToken)
		{
			// strAuthToken is sent as an input and comes back as results[1], so the caller's
			// variable is overwritten with the server's token, while results[0] is the returned
			// code.
			object[] results = this.Invoke("Login", new object[] {strHostname, bUseFullFiles, username, strEncryptedPassword, strRMKey, strAuthToken});
			strAuthToken = ((string)(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetRSAKey", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetRSAKey(out string strKey)
		{
			// The request has no body arguments, only the header; the key comes back as
			// results[1].
			object[] results = this.Invoke("GetRSAKey", new object[] {});
			strKey = ((string)(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetInfoForFolderExport", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetInfoForFolderExport(int nRepID, long nTxID, long nFolderObjID, bool bGetDeletedItems, out long[] arObjIDs, out VaultLib.VaultFolderExportTxInfo[] arTxIDs, out string[][] arBranchObjIDsTxIDs)
		{
			// The out values come back in order: results[1] holds the object IDs, results[2] the
			// transaction info, and results[3] the branch data as an array of string arrays.
			object[] results = this.Invoke("GetInfoForFolderExport", new object[] {nRepID, nTxID, nFolderObjID, bGetDeletedItems});
			arObjIDs = ((long[])(results[1]));
			arTxIDs = ((VaultLib.VaultFolderExportTxInfo[])(results[2]));
			arBranchObjIDsTxIDs = ((string[][])(results[3]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetRepositoryDeltaForFolderExport", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetRepositoryDeltaForFolderExport(int nRepID, long nBaseRevision, long nTargetRevision, out VaultLib.VaultRepositoryDelta rd)
		{
			// The base and target revisions are sent in that order, and the delta between them
			// comes back as results[1].
			object[] results = this.Invoke("GetRepositoryDeltaForFolderExport", new object[] {nRepID, nBaseRevision, nTargetRevision});
			rd = ((VaultLib.VaultRepositoryDelta)(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/BeginLabelQueryForFolderExport", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int BeginLabelQueryForFolderExport(int nRepID, short nLabelTreeType, string strItemPath, long nObjID, bool bGetRecursive, bool bGetInherited, ushort nObjTypeFlags, long nRowLimit, out long nRowsRetrieved, out long nRowsRetrievedRecursive, out string strQryToken)
		{
			// Eight inputs go out, with nRowLimit capping the rows. The counts retrieved directly
			// and recursively return as results[1] and results[2], and results[3] is the query
			// token.
			object[] results = this.Invoke("BeginLabelQueryForFolderExport", new object[] {nRepID, nLabelTreeType, strItemPath, nObjID, bGetRecursive, bGetInherited, nObjTypeFlags, nRowLimit});
			nRowsRetrieved = ((long)(results[1]));
			nRowsRetrievedRecursive = ((long)(results[2]));
			strQryToken = ((string)(results[3]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetInfoForIndirectFoldersExport", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetInfoForIndirectFoldersExport(int nRepID, long nTxID, long[] arFolderObjIDs, out VaultLib.VaultFolderExportTxInfo[] arTxIDs, out string[][] arBranchObjIDsTxIDs)
		{
			// Works like GetInfoForFolderExport but for a list of folders and without object IDs,
			// so the out values shift down: transaction info is results[1] and branch data is
			// results[2].
			object[] results = this.Invoke("GetInfoForIndirectFoldersExport", new object[] {nRepID, nTxID, arFolderObjIDs});
			arTxIDs = ((VaultLib.VaultFolderExportTxInfo[])(results[1]));
			arBranchObjIDsTxIDs = ((string[][])(results[2]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetTxItemDetailForFolderExport", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetTxItemDetailForFolderExport(int nRepID, long nTxID, out int nTxUserID, out string strTxUserLogin, out string strChangeSetComment, out VaultLib.VaultTxDetailHistoryItem[] vtdhiItems)
		{
			// The four out values arrive as results[1] to results[4]: user ID, user login, change
			// set comment, then the history items.
			object[] results = this.Invoke("GetTxItemDetailForFolderExport", new object[] {nRepID, nTxID});
			nTxUserID = ((int)(results[1]));
			strTxUserLogin = ((string)(results[2]));
			strChangeSetComment = ((string)(results[3]));
			vtdhiItems = ((VaultLib.VaultTxDetailHistoryItem[])(results[4]));
			return ((int)(results[0]));
		}

	}
}
