/*
 * Client calls for history, version history and label queries that run over several requests. Each
 * Begin call sends the query parameters and a row limit, and receives a row count and a query
 * token string. The Get calls take a token string with start and end positions and return an array
 * of items, and the End calls send only a token. This class never stores the token, so the caller
 * must carry it from one call to the next. Every call carries the VaultAuthValue SOAP header.
 */
namespace VaultClientNetLib.ClientService
{
	/// <remarks>History, version history and label queries (VaultService.asmx's [WebMethod]s).</remarks>
	public partial class VaultService
	{
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/BeginHistoryQuery", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int BeginHistoryQuery(VaultLib.VaultHistoryQueryRequest reqHQ, int nRowLimit, ref int nRowsRetrieved, ref string strQryToken)
		{
			// nRowsRetrieved and strQryToken are ref, so the caller's current values are sent with
			// the request and then overwritten from reply slots 1 and 2; the int result is in slot
			// 0.
			object[] results = this.Invoke("BeginHistoryQuery", new object[] {reqHQ, nRowLimit, nRowsRetrieved, strQryToken});
			nRowsRetrieved = ((int)(results[1]));
			strQryToken = ((string)(results[2]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetHistoryQueryItems", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetHistoryQueryItems(string strQryToken, int nStart, int nEnd, ref VaultLib.VaultHistoryItem[] vhiItems)
		{
			// nStart and nEnd are sent as given, with no check of their order or range here.
			// vhiItems is ref, so an array the caller passes is serialized into the request before
			// slot 1 replaces it.
			object[] results = this.Invoke("GetHistoryQueryItems", new object[] {strQryToken, nStart, nEnd, vhiItems});
			vhiItems = ((VaultLib.VaultHistoryItem[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/EndHistoryQuery", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int EndHistoryQuery(string strQryToken)
		{
			// Only the token goes out, and the reply carries nothing but the int result in slot 0.
			object[] results = this.Invoke("EndHistoryQuery", new object[] {strQryToken});
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/BeginVersionHistoryQuery", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int BeginVersionHistoryQuery(int nRepID, int nRowLimit, long nStartVersion, VaultLib.VaultHistoryQueryRequest hqr, ref int nRowsRetrieved, ref string strQryToken)
		{
			// Same reply layout as BeginHistoryQuery, with the repository id, row limit and start
			// version sent ahead of the query request.
			object[] results = this.Invoke("BeginVersionHistoryQuery", new object[] {nRepID, nRowLimit, nStartVersion, hqr, nRowsRetrieved, strQryToken});
			nRowsRetrieved = ((int)(results[1]));
			strQryToken = ((string)(results[2]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetVersionHistoryQueryItems", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetVersionHistoryQueryItems(string strQryToken, int nStart, int nEnd, ref VaultLib.VaultTxHistoryItem[] vthiItems)
		{
			// Returns VaultTxHistoryItem entries instead of VaultHistoryItem; otherwise the
			// request and reply have the same shape as in GetHistoryQueryItems.
			object[] results = this.Invoke("GetVersionHistoryQueryItems", new object[] {strQryToken, nStart, nEnd, vthiItems});
			vthiItems = ((VaultLib.VaultTxHistoryItem[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/EndVersionHistoryQuery", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int EndVersionHistoryQuery(string strQryToken)
		{
			// Takes a token with the same name as the one BeginVersionHistoryQuery returns, and
			// reads back only the int result.
			object[] results = this.Invoke("EndVersionHistoryQuery", new object[] {strQryToken});
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/BeginLabelQuery", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int BeginLabelQuery(int nRepID, string strItemPath, long nObjID, bool bGetRecursive, bool bGetInherited, ushort nObjTypeFlags, long nRowLimit, out long nRowsRetrieved, out long nRowsRetrievedRecursive, out string strQryToken)
		{
			// Unlike the other Begin calls, the counts and the token here are out-only, so the
			// request holds just the seven query arguments. The reply has four slots: 0 is the int
			// result, 1 the row count, 2 the recursive row count and 3 the token. The row limit
			// and counts are long here, not int.
			object[] results = this.Invoke("BeginLabelQuery", new object[] {nRepID, strItemPath, nObjID, bGetRecursive, bGetInherited, nObjTypeFlags, nRowLimit});
			nRowsRetrieved = ((long)(results[1]));
			nRowsRetrievedRecursive = ((long)(results[2]));
			strQryToken = ((string)(results[3]));
			return ((int)(results[0]));
		}

	}
}
