/*
 * Synchronous client calls to the server for repositories and their structure, cloaking,
 * checkouts, user and notification options, e-mail options, change transactions, watchers, deleted
 * items, label import and shelvesets. Every method follows one pattern. It builds an object array
 * of the arguments the server must see, in signature order, and calls the SOAP Invoke with a
 * string equal to the method's own name. It then unboxes reply slot 0 as the int result and
 * assigns the later slots to ref and out parameters in declaration order. Out-only parameters are
 * never put in the request array. All methods but GetVersionInfo send the VaultAuthValue member as
 * a SOAP header, and none of them inspects the int it returns.
 */
namespace VaultClientNetLib.ClientService
{
	/// <remarks>The server methods the clients call besides login (VaultService.asmx's [WebMethod]s).</remarks>
	public partial class VaultService
	{
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetRepositories", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetRepositories(ref VaultLib.VaultRepositoryInfo[] reps)
		{
			// The string passed to Invoke must match this method's name, because the client looks
			// up the method's SOAP attributes by that name; renaming only one side makes the call
			// fail. reps is ref, so the caller's array is sent in the request before slot 1
			// replaces it.
			object[] results = this.Invoke("GetRepositories", new object[] {reps});
			reps = ((VaultLib.VaultRepositoryInfo[])(results[1]));
			// The server's int is returned unchanged and never checked here, as in every method of
			// this class, so callers must test it themselves.
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetRepositoryInfo", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetRepositoryInfo(int nRepID, out VaultLib.VaultRepositoryInfo rep)
		{
			// rep is out, so only nRepID goes into the request; the reply still has two slots,
			// with the int result at 0 and the repository info at 1.
			object[] results = this.Invoke("GetRepositoryInfo", new object[] {nRepID});
			rep = ((VaultLib.VaultRepositoryInfo)(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetRepositoryStructure", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetRepositoryStructure(int nRepID, long nBaseRevision, long nTargetRevision, VaultLib.VaultDateTime dtLastClientSecurityCheck, ref VaultLib.VaultDateTime dtLatestServerSecurityCheck, ref long nReturnTargetRevision, ref VaultLib.VaultRepositoryDelta rd, bool bUseDBDeltaOnCacheMiss)
		{
			// Eight arguments go out, including the three ref values, but the reply has only four
			// slots because only the ref parameters come back. Slot 1 fills
			// dtLatestServerSecurityCheck, slot 2 fills nReturnTargetRevision and slot 3 fills rd,
			// in their signature order, so reordering those parameters would shift this mapping.
			object[] results = this.Invoke("GetRepositoryStructure", new object[] {nRepID, nBaseRevision, nTargetRevision, dtLastClientSecurityCheck, dtLatestServerSecurityCheck, nReturnTargetRevision, rd, bUseDBDeltaOnCacheMiss});
			// These assignments run only after Invoke returns, so if the call throws, the caller's
			// three ref variables keep the values they went in with.
			dtLatestServerSecurityCheck = ((VaultLib.VaultDateTime)(results[1]));
			nReturnTargetRevision = ((long)(results[2]));
			rd = ((VaultLib.VaultRepositoryDelta)(results[3]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetFolderStructure", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetFolderStructure(int nRepID, string strItemPath, long nObjID, long nObjVersion, bool bWithCurrentName, ref VaultLib.VaultFolderDelta vfTreeBranchDelta)
		{
			// The object id, version and bWithCurrentName flag are sent as plain values; only
			// vfTreeBranchDelta is both sent and returned, and it arrives in slot 1.
			object[] results = this.Invoke("GetFolderStructure", new object[] {nRepID, strItemPath, nObjID, nObjVersion, bWithCurrentName, vfTreeBranchDelta});
			vfTreeBranchDelta = ((VaultLib.VaultFolderDelta)(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/ListCloakedObjects", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ListCloakedObjects(int nRepID, ref string[][] CloakedObjectsArray)
		{
			// The result is a jagged array, and each inner string array is kept exactly as it was
			// deserialized, with no reshaping or length check in this method.
			object[] results = this.Invoke("ListCloakedObjects", new object[] {nRepID, CloakedObjectsArray});
			CloakedObjectsArray = ((string[][])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetCheckOutListChanges", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetCheckOutListChanges(int nRepID, ref long nCheckoutListRevision, ref VaultLib.VaultDateTime dtLastLockDate, out bool bRefreshList, out VaultLib.VaultCheckOutItem[] coList, out VaultLib.VaultCheckOutRelease[] coRelList)
		{
			// Three values go out, but the reply has six slots: 0 is the int result, 1 the
			// returned checkout list revision, 2 the returned lock date, 3 the refresh flag, 4 the
			// checkout items and 5 the releases. The three out parameters never reach the server.
			object[] results = this.Invoke("GetCheckOutListChanges", new object[] {nRepID, nCheckoutListRevision, dtLastLockDate});
			nCheckoutListRevision = ((long)(results[1]));
			dtLastLockDate = ((VaultLib.VaultDateTime)(results[2]));
			bRefreshList = ((bool)(results[3]));
			coList = ((VaultLib.VaultCheckOutItem[])(results[4]));
			coRelList = ((VaultLib.VaultCheckOutRelease[])(results[5]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetUserOptions", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetUserOptions(int nCategoryID, ref string[] names, ref string[] values)
		{
			// names and values are both ref, so two arrays go out and two come back in slots 1 and
			// 2; this method does not compare their lengths.
			object[] results = this.Invoke("GetUserOptions", new object[] {nCategoryID, names, values});
			names = ((string[])(results[1]));
			values = ((string[])(results[2]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/SetUserOptions", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int SetUserOptions(int nCategoryID, string[] names, string[] values)
		{
			// Only the int result comes back; names and values are sent by value, so the caller's
			// arrays are not reassigned.
			object[] results = this.Invoke("SetUserOptions", new object[] {nCategoryID, names, values});
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetNotificationCriteriaOptions", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetNotificationCriteriaOptions(int nRepID, out VaultLib.NotificationCriteriaOptions nco)
		{
			// Only nRepID is sent; the options object is out-only and arrives in slot 1.
			object[] results = this.Invoke("GetNotificationCriteriaOptions", new object[] {nRepID});
			nco = ((VaultLib.NotificationCriteriaOptions)(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/SetUserOptionsAndNotificationCriteria", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int SetUserOptionsAndNotificationCriteria(int nRepID, int nCategoryID, string[] names, string[] values, VaultLib.UpdateNotificationCriteriaOptions unco)
		{
			// Option names and values are sent together with the notification criteria in one
			// request, and only the int result is read back.
			object[] results = this.Invoke("SetUserOptionsAndNotificationCriteria", new object[] {nRepID, nCategoryID, names, values, unco});
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/EndDownloadFiles", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int EndDownloadFiles(string strDownloadID)
		{
			// Takes a download id string with the same name as the one BeginDownloadFiles hands
			// back, and returns only the int result.
			object[] results = this.Invoke("EndDownloadFiles", new object[] {strDownloadID});
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/ChangePassword", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ChangePassword(string strOldPass, string strNewPass)
		{
			// Both strings are serialized as arguments of the request, and only the int result
			// comes back.
			object[] results = this.Invoke("ChangePassword", new object[] {strOldPass, strNewPass});
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/CloakObject", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int CloakObject(int nRepID, string ItemPath)
		{
			// CloakObject and UnCloakObject send the same two arguments, a repository id and an
			// item path, and differ only in the server method they name.
			object[] results = this.Invoke("CloakObject", new object[] {nRepID, ItemPath});
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/UnCloakObject", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int UnCloakObject(int nRepID, string ItemPath)
		{
			object[] results = this.Invoke("UnCloakObject", new object[] {nRepID, ItemPath});
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetUserEmailOptions", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetUserEmailOptions(ref string emailAddress, ref bool includeDiffs)
		{
			// Both values are ref, so the caller's current address and flag are sent before slots
			// 1 and 2 overwrite them; the bool comes back boxed and is unboxed by the cast.
			object[] results = this.Invoke("GetUserEmailOptions", new object[] {emailAddress, includeDiffs});
			emailAddress = ((string)(results[1]));
			includeDiffs = ((bool)(results[2]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/SetUserEmailOptions", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int SetUserEmailOptions(string emailAddress, bool includeDiffs)
		{
			// Works like GetUserEmailOptions, but both values are passed by value, so the caller's
			// variables are left as they are.
			object[] results = this.Invoke("SetUserEmailOptions", new object[] {emailAddress, includeDiffs});
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/CheckOutFiles", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int CheckOutFiles(int nRepID, ref VaultLib.VaultRequestCheckOut[] vrcoCheckouts)
		{
			// vrcoCheckouts is ref. The request array goes out, and the array deserialized from
			// slot 1 replaces the caller's reference. It is not the object the caller passed, so
			// code holding the old reference will not see what the server sent back.
			object[] results = this.Invoke("CheckOutFiles", new object[] {nRepID, vrcoCheckouts});
			vrcoCheckouts = ((VaultLib.VaultRequestCheckOut[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/UndoCheckOut", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int UndoCheckOut(int nRepID, ref VaultLib.VaultRequestUndoCheckOut[] requests)
		{
			// Same shape as CheckOutFiles: the request array goes out, and the deserialized array
			// from slot 1 replaces the caller's reference.
			object[] results = this.Invoke("UndoCheckOut", new object[] {nRepID, requests});
			requests = ((VaultLib.VaultRequestUndoCheckOut[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/BeginTx", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int BeginTx(int nRepID, string strComment, ref VaultLib.VaultRequestItem[] requests, out string strTxID)
		{
			// requests is ref and strTxID is out, so the request holds three values while the
			// reply has three slots: 0 is the int result, 1 the requests array and 2 the
			// transaction id string. EndTx takes a string parameter of the same name.
			object[] results = this.Invoke("BeginTx", new object[] {nRepID, strComment, requests});
			requests = ((VaultLib.VaultRequestItem[])(results[1]));
			strTxID = ((string)(results[2]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/EndTx", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int EndTx(string strTxID, int nTxAction, out VaultLib.VaultDateTime dtTxBegin, out long nNewRevision, out VaultLib.VaultResponseItem[] responses)
		{
			// Only the id and nTxAction are sent; the begin time, new revision and response array
			// are out-only and arrive in slots 1, 2 and 3.
			object[] results = this.Invoke("EndTx", new object[] {strTxID, nTxAction});
			dtTxBegin = ((VaultLib.VaultDateTime)(results[1]));
			nNewRevision = ((long)(results[2]));
			responses = ((VaultLib.VaultResponseItem[])(results[3]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/ListWatchers", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ListWatchers(int nRepID, ref VaultLib.VaultWatcher[] watchers)
		{
			// watchers is ref, so the caller's array is sent and then replaced by the server's
			// array from slot 1.
			object[] results = this.Invoke("ListWatchers", new object[] {nRepID, watchers});
			watchers = ((VaultLib.VaultWatcher[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/SubscribeWatcher", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int SubscribeWatcher(int nRepID, string strPath, VaultLib.VaultWatcherType watcherType)
		{
			// SubscribeWatcher names its target by path, while UnsubscribeWatcher names it by a
			// long object id, so the two calls do not take the same key.
			object[] results = this.Invoke("SubscribeWatcher", new object[] {nRepID, strPath, watcherType});
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/UnsubscribeWatcher", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int UnsubscribeWatcher(long objID, VaultLib.VaultWatcherType watcherType)
		{
			// Sends the object id and watcher type; only the int result comes back.
			object[] results = this.Invoke("UnsubscribeWatcher", new object[] {objID, watcherType});
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetVersionInfo", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public void GetVersionInfo(ref VaultLib.VaultServiceVersionBase vsv)
		{
			// No SOAP header attribute sits on this method, so the VaultAuthValue member is not
			// sent with it. The method is void, so the reply has no int result and slot 0 holds
			// the ref parameter itself.
			object[] results = this.Invoke("GetVersionInfo", new object[] {vsv});
			vsv = ((VaultLib.VaultServiceVersionBase)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/ListDeletedObjects", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int ListDeletedObjects(int nRepID, string directoryPath, bool recursive, ref VaultLib.VaultDeletedObject[] deletedlist)
		{
			// directoryPath and recursive are sent as given; deletedlist is ref, so it goes out
			// and is replaced from slot 1.
			object[] results = this.Invoke("ListDeletedObjects", new object[] {nRepID, directoryPath, recursive, deletedlist});
			deletedlist = ((VaultLib.VaultDeletedObject[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/AddLabelImport", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int AddLabelImport(int nRepID, ref VaultLib.VaultLabelItem vLabel, int nTxUserID)
		{
			// vLabel is ref, so the label item is sent and the server's copy from slot 1 replaces
			// the caller's; nTxUserID is sent after it as a plain int.
			object[] results = this.Invoke("AddLabelImport", new object[] {nRepID, vLabel, nTxUserID});
			vLabel = ((VaultLib.VaultLabelItem)(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetShelveSetList", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetShelveSetList(int userid, int repid, ref VaultLib.ShelvesetSummary[] ssSummaries)
		{
			// The shelveset calls take userid before repid, the reverse of the repository-first
			// order elsewhere in this class; swapping the two at a call site still compiles, since
			// both are int.
			object[] results = this.Invoke("GetShelveSetList", new object[] {userid, repid, ssSummaries});
			ssSummaries = ((VaultLib.ShelvesetSummary[])(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/GetShelveSetDetails", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int GetShelveSetDetails(int userid, int repid, string strShelveSetName, ref VaultLib.ShelvesetDetails ssDetails)
		{
			// ssDetails is ref, so the caller's object is sent along with the name and replaced by
			// the server's copy from slot 1.
			object[] results = this.Invoke("GetShelveSetDetails", new object[] {userid, repid, strShelveSetName, ssDetails});
			ssDetails = ((VaultLib.ShelvesetDetails)(results[1]));
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/DeleteShelveSet", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int DeleteShelveSet(int userid, int repid, string strShelveSetName)
		{
			// Sends the two ids and the name, and gets back only the int result.
			object[] results = this.Invoke("DeleteShelveSet", new object[] {userid, repid, strShelveSetName});
			return ((int)(results[0]));
		}

		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vault/RenameShelveSet", RequestNamespace="http://www.dorlaren.com/schemas/vault", ResponseNamespace="http://www.dorlaren.com/schemas/vault", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public int RenameShelveSet(int userid, int repid, string strShelveSetName, string strNewName, ref VaultLib.ShelvesetSummary ssSummary)
		{
			// The old and new names both go out; ssSummary is ref and comes back in slot 1,
			// replacing the caller's reference.
			object[] results = this.Invoke("RenameShelveSet", new object[] {userid, repid, strShelveSetName, strNewName, ssSummary});
			ssSummary = ((VaultLib.ShelvesetSummary)(results[1]));
			return ((int)(results[0]));
		}
	}
}
