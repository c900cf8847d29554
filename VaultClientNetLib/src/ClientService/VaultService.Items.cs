/*
 * Client-side proxy methods that each send one SOAP request to the server and unpack the reply,
 * covering object properties, repository options, the shelveset save and download steps, and
 * history favorites. Every method passes its in and ref arguments to Invoke in declaration order
 * and leaves out the out parameters. It then reads back an object array whose element 0 is the int
 * status the method returns, followed by the ref and out values in declaration order. The
 * VaultAuthValue member goes along as a SOAP header on each call. Saving a shelveset takes two
 * calls: BeginSaveShelveSet yields a string ID, and EndSaveShelveSet turns it into the long ssid
 * that BeginDownloadShelvedFiles takes.
 */
namespace VaultClientNetLib.ClientService
{
	/// <remarks>Object and repository properties, shelvesets and history favorites (VaultService.asmx's [WebMethod]s).</remarks>
	public partial class VaultService
	{
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetObjectProperties", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetObjectProperties(int nRepID, string strItemPath, long nObjVerID, ref VaultLib.VaultObjectProperties vProperties)
		{
			// vProperties is a ref parameter, so the caller's current object is sent in the
			// request and whatever the reply carries at index 1 replaces it.
			object[] results = this.Invoke("GetObjectProperties", new object[] {nRepID, strItemPath, nObjVerID, vProperties});
			// The caller's reference is overwritten even if the reply's value is null, so keep a
			// local reference first if the sent object is still needed.
			vProperties = ((VaultLib.VaultObjectProperties)(results[1]));
			// The int status sits in element 0 for every call in this file; the method returns it
			// without checking it, so callers must.
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetRepositoryOptions", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetRepositoryOptions(ref VaultLib.VaultRepositoryOptions vOptions)
		{
			// The options object is sent and then replaced from element 1, the same ref round trip
			// as GetObjectProperties.
			object[] results = this.Invoke("GetRepositoryOptions", new object[] {vOptions});
			vOptions = ((VaultLib.VaultRepositoryOptions)(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/BeginSaveShelveSet", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int BeginSaveShelveSet(VaultLib.ShelvesetDetails ss, bool bReplace, out string strShelveID)
		{
			// strShelveID is out, so only the details and the replace flag are sent and the
			// parameter array holds two items, not three.
			object[] results = this.Invoke("BeginSaveShelveSet", new object[] {ss, bReplace});
			// This ID is the handle EndSaveShelveSet needs, so the caller keeps it between the two
			// calls.
			strShelveID = ((string)(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/EndSaveShelveSet", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int EndSaveShelveSet(string strShelveID, out long ssid)
		{
			// Completes the save begun under strShelveID; element 1 of the reply is unboxed as a
			// long and becomes the shelveset id.
			object[] results = this.Invoke("EndSaveShelveSet", new object[] {strShelveID});
			ssid = ((long)(results[1]));
			return ((int)(results[0]));
		}


		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/BeginDownloadShelvedFiles", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int BeginDownloadShelvedFiles(int repid, long ssid, ref VaultLib.VaultRequestGetShelvedFile[] requests, ref string strDownloadID)
		{
			// Both requests and strDownloadID are ref, so they travel out in the request and come
			// back as elements 1 and 2, in that order.
			object[] results = this.Invoke("BeginDownloadShelvedFiles", new object[] {repid, ssid, requests, strDownloadID});
			requests = ((VaultLib.VaultRequestGetShelvedFile[])(results[1]));
			// The download ID is read from element 2; swapping the indexes with the line above
			// would cast a string to a request array and throw InvalidCastException.
			strDownloadID = ((string)(results[2]));
			return ((int)(results[0]));
		}


		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetHistoryFavorites", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetHistoryFavorites(ref VaultLib.VaultHistoryFavorite[] vhFavs, bool bSendDetails)
		{
			// bSendDetails is sent after the ref array, but only the array comes back at index 1
			// because the flag is a plain input.
			object[] results = this.Invoke("GetHistoryFavorites", new object[] {vhFavs, bSendDetails});
			vhFavs = ((VaultLib.VaultHistoryFavorite[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/AddHistoryFavorite", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int AddHistoryFavorite(VaultLib.VaultHistoryFavorite hfv)
		{
			// Only a status is returned; the favorite passed in hfv is not updated from the reply.
			object[] results = this.Invoke("AddHistoryFavorite", new object[] {hfv});
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/DeleteHistoryFavorite", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int DeleteHistoryFavorite(int[] nFavIDs)
		{
			// All the ids go in one request as an int array, and an empty array still makes a
			// round trip.
			object[] results = this.Invoke("DeleteHistoryFavorite", new object[] {nFavIDs});
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/ModifyHistoryFavorite", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ModifyHistoryFavorite(VaultLib.VaultHistoryFavorite hfv)
		{
			// Same shape as AddHistoryFavorite: one object is sent and only the status is read
			// back.
			object[] results = this.Invoke("ModifyHistoryFavorite", new object[] {hfv});
			return ((int)(results[0]));
		}

	}
}
