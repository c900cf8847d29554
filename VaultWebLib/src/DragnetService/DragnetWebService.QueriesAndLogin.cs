/*
 * Declares the completion events and wraps the saved-query, session and list calls of the same
 * SOAP service. Every call follows the shape used for the project calls. A blocking method is
 * built on Invoke, a Begin/End pair on BeginInvoke and EndInvoke, and an Async pair on InvokeAsync
 * whose completion method hands the outcome to a handler. Each reply is an object array with the
 * return value first and each ref or out value after it in declaration order. LoginPlainText
 * yields an auth ticket that this code never stores. Whatever VaultAuthValue holds when a
 * header-carrying call is made is what the service receives.
 */
namespace VaultWebLib.DragnetService {
    public partial class DragnetWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// These are field-like events. Inside this class each name reads the underlying delegate,
        /// which is how the completion methods in DragnetWebService.Projects.cs test them for null
        /// and invoke them. Outside the class they can only be subscribed to or removed.
        /// </summary>
        public event DeleteItemCommentCompletedEventHandler DeleteItemCommentCompleted;
        
        /// <summary>
        /// Raised only by OnGetProjectOperationCompleted, which runs after GetProjectAsync. Calls
        /// made through GetProject or BeginGetProject never raise it.
        /// </summary>
        public event GetProjectCompletedEventHandler GetProjectCompleted;
        
        /// <summary>
        /// Raised only from OnModifyProjectOperationCompleted, after ModifyProjectAsync finishes.
        /// </summary>
        public event ModifyProjectCompletedEventHandler ModifyProjectCompleted;
        
        /// <summary>
        /// Raised only from OnAddProjectOperationCompleted, after AddProjectAsync finishes.
        /// </summary>
        public event AddProjectCompletedEventHandler AddProjectCompleted;
        
        /// <summary>
        /// Raised only from OnDeleteProjectOperationCompleted, after DeleteProjectAsync finishes.
        /// </summary>
        public event DeleteProjectCompletedEventHandler DeleteProjectCompleted;
        
        /// <summary>
        /// As multicast events, every subscribed handler runs for every completion of that
        /// operation on this instance, whichever caller started it. The UserState in the arguments
        /// is the only link back to a particular call.
        /// </summary>
        public event ListTimeUnitsCompletedEventHandler ListTimeUnitsCompleted;
        
        public event ListTimeLogTypesCompletedEventHandler ListTimeLogTypesCompleted;
        
        public event ListTimeUnitsAndTimeLogTypesCompletedEventHandler ListTimeUnitsAndTimeLogTypesCompleted;     
        
        /// <summary>
        /// The VaultAuthValue member is sent as a SOAP header on this call. LoginPlainText and
        /// Logout are the only calls here that carry no such header.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/GetSavedQuery", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetSavedQuery(int qid, ref MantisLib.SavedQuery query) {
            // Invoke looks up the SOAP metadata by this method name on the proxy type, so the
            // string and the C# method name must stay identical. Arguments are sent in parameter
            // order, and a ref parameter is both sent and read back.
            object[] results = this.Invoke("GetSavedQuery", new object[] {
                        qid,
                        query});
            // The results hold the return value at index 0, then each ref or out parameter in
            // declaration order. Here index 1 is the query the service sends back, and it replaces
            // the caller's object.
            query = ((MantisLib.SavedQuery)(results[1]));
            // query has already been replaced by the service's copy, so it is updated whatever
            // status is returned.
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// The begin form takes query by value only. The copy the service returns is reached
        /// through the out parameter of EndGetSavedQuery.
        /// </summary>
        public System.IAsyncResult BeginGetSavedQuery(int qid, MantisLib.SavedQuery query, System.AsyncCallback callback, object asyncState) {
            // The argument array must list qid then query, since it is matched to the
            // GetSavedQuery parameters by position. The caller's query is what gets serialized.
            return this.BeginInvoke("GetSavedQuery", new object[] {
                        qid,
                        query}, callback, asyncState);
        }
        
        /// <summary>
        /// Must be given the IAsyncResult from BeginGetSavedQuery. Status and query are read from
        /// the same positions as in the blocking form.
        /// </summary>
        public int EndGetSavedQuery(System.IAsyncResult asyncResult, out MantisLib.SavedQuery query) {
            // EndInvoke waits for the call to finish and rethrows any fault or transport error the
            // call raised, before any result is read.
            object[] results = this.EndInvoke(asyncResult);
            query = ((MantisLib.SavedQuery)(results[1]));
            return ((int)(results[0]));
        }
        
        public void GetSavedQueryAsync(int qid, MantisLib.SavedQuery query) {
            // userState is null here. The object given to the other overload comes back as
            // UserState in the completed event, which is how overlapping calls are told apart.
            this.GetSavedQueryAsync(qid, query, null);
        }
        
        public void GetSavedQueryAsync(int qid, MantisLib.SavedQuery query, object userState) {
            // The completion delegate is created on first use and reused by every later call.
            if ((this.GetSavedQueryOperationCompleted == null)) {
                this.GetSavedQueryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSavedQueryOperationCompleted);
            }
            // The completion is delivered through the synchronization context captured when
            // InvokeAsync is called. On a UI thread, handlers therefore run on that thread.
            this.InvokeAsync("GetSavedQuery", new object[] {
                        qid,
                        query}, this.GetSavedQueryOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs through the SendOrPostCallback once an asynchronous GetSavedQuery finishes. Unlike
        /// the project completions, it reads its handler from getSavedQueryCompletedField rather
        /// than from an event.
        /// </summary>
        private void OnGetSavedQueryOperationCompleted(object arg) {
            // With no subscriber the outcome, including any error, is dropped without notice.
            if ((this.getSavedQueryCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results is the whole reply array, so the handler sees the status at index 0 and
                // the returned query at index 1.
                this.getSavedQueryCompletedField(this, new GetSavedQueryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends pid together with the caller's array and returns the status along with the array
        /// the service sends back. A null queries value is simply placed in the argument array as
        /// null.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListSavedQueries", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ListSavedQueries(int pid, ref MantisLib.SavedQuery[] queries) {
            // The caller's array is serialized into the request as well as being read back from
            // the response.
            object[] results = this.Invoke("ListSavedQueries", new object[] {
                        pid,
                        queries});
            // Index 1 is the array the service returns for the ref parameter, and it replaces the
            // one passed in.
            queries = ((MantisLib.SavedQuery[])(results[1]));
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// The array given here is the one sent. The list the service returns is only reachable
        /// through EndListSavedQueries.
        /// </summary>
        public System.IAsyncResult BeginListSavedQueries(int pid, MantisLib.SavedQuery[] queries, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ListSavedQueries", new object[] {
                        pid,
                        queries}, callback, asyncState);
        }
        
        /// <summary>
        /// Reads the service's array from index 1 after EndInvoke has confirmed the call finished
        /// without error.
        /// </summary>
        public int EndListSavedQueries(System.IAsyncResult asyncResult, out MantisLib.SavedQuery[] queries) {
            object[] results = this.EndInvoke(asyncResult);
            queries = ((MantisLib.SavedQuery[])(results[1]));
            return ((int)(results[0]));
        }
        
        public void ListSavedQueriesAsync(int pid, MantisLib.SavedQuery[] queries) {
            this.ListSavedQueriesAsync(pid, queries, null);
        }
        
        /// <summary>
        /// Creates the completion delegate in ListSavedQueriesOperationCompleted on first use and
        /// reuses it afterwards.
        /// </summary>
        public void ListSavedQueriesAsync(int pid, MantisLib.SavedQuery[] queries, object userState) {
            if ((this.ListSavedQueriesOperationCompleted == null)) {
                this.ListSavedQueriesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListSavedQueriesOperationCompleted);
            }
            this.InvokeAsync("ListSavedQueries", new object[] {
                        pid,
                        queries}, this.ListSavedQueriesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Hands the reply, error, cancel flag and userState to the handler in
        /// listSavedQueriesCompletedField, if one is set.
        /// </summary>
        private void OnListSavedQueriesOperationCompleted(object arg) {
            if ((this.listSavedQueriesCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.listSavedQueriesCompletedField(this, new ListSavedQueriesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Identifies the saved query by qid alone and returns only the status.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/DeleteQuery", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int DeleteQuery(int qid) {
            // There are no ref or out parameters, so only index 0 is read.
            object[] results = this.Invoke("DeleteQuery", new object[] {
                        qid});
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// Sends qid; the status is read later through EndDeleteQuery.
        /// </summary>
        public System.IAsyncResult BeginDeleteQuery(int qid, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteQuery", new object[] {
                        qid}, callback, asyncState);
        }
        
        /// <summary>
        /// Waits for the call, throws its error if there was one, and otherwise unboxes the status.
        /// </summary>
        public int EndDeleteQuery(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        public void DeleteQueryAsync(int qid) {
            this.DeleteQueryAsync(qid, null);
        }
        
        /// <summary>
        /// Lazily creates the delegate in DeleteQueryOperationCompleted, then starts the call
        /// without blocking.
        /// </summary>
        public void DeleteQueryAsync(int qid, object userState) {
            if ((this.DeleteQueryOperationCompleted == null)) {
                this.DeleteQueryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteQueryOperationCompleted);
            }
            this.InvokeAsync("DeleteQuery", new object[] {
                        qid}, this.DeleteQueryOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the outcome to the handler in deleteQueryCompletedField; with none set, it is
        /// dropped.
        /// </summary>
        private void OnDeleteQueryOperationCompleted(object arg) {
            if ((this.deleteQueryCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteQueryCompletedField(this, new DeleteQueryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// sq is sent whole, but only the status comes back. sq is passed by value, so the caller's
        /// object is never replaced, unlike in SaveQuery, where sq is a ref parameter.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ModifyQuery", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ModifyQuery(MantisLib.SavedQuery sq) {
            object[] results = this.Invoke("ModifyQuery", new object[] {
                        sq});
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// The callback receives the IAsyncResult that EndModifyQuery needs.
        /// </summary>
        public System.IAsyncResult BeginModifyQuery(MantisLib.SavedQuery sq, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ModifyQuery", new object[] {
                        sq}, callback, asyncState);
        }
        
        /// <summary>
        /// Reads the status once the call has finished.
        /// </summary>
        public int EndModifyQuery(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        public void ModifyQueryAsync(MantisLib.SavedQuery sq) {
            this.ModifyQueryAsync(sq, null);
        }
        
        /// <summary>
        /// Uses the shared delegate in ModifyQueryOperationCompleted for every asynchronous
        /// ModifyQuery on this instance.
        /// </summary>
        public void ModifyQueryAsync(MantisLib.SavedQuery sq, object userState) {
            if ((this.ModifyQueryOperationCompleted == null)) {
                this.ModifyQueryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnModifyQueryOperationCompleted);
            }
            this.InvokeAsync("ModifyQuery", new object[] {
                        sq}, this.ModifyQueryOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises the handler in modifyQueryCompletedField with the status-only reply.
        /// </summary>
        private void OnModifyQueryOperationCompleted(object arg) {
            if ((this.modifyQueryCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.modifyQueryCompletedField(this, new ModifyQueryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The argument array must hold name, qf and sq in this order, because Invoke maps them to
        /// the parameters by position. The reply holds the status followed by one SavedQuery.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/SaveQuery", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SaveQuery(string name, MantisLib.MantisItemQueryFilter qf, ref MantisLib.SavedQuery sq) {
            object[] results = this.Invoke("SaveQuery", new object[] {
                        name,
                        qf,
                        sq});
            // Only sq comes back. name and qf are sent but not returned, so any change the service
            // makes to qf is not seen here.
            sq = ((MantisLib.SavedQuery)(results[1]));
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// sq is passed by value. Its returned copy is reached through the out parameter of
        /// EndSaveQuery.
        /// </summary>
        public System.IAsyncResult BeginSaveQuery(string name, MantisLib.MantisItemQueryFilter qf, MantisLib.SavedQuery sq, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SaveQuery", new object[] {
                        name,
                        qf,
                        sq}, callback, asyncState);
        }
        
        /// <summary>
        /// sq is an out parameter here, so the value given to BeginSaveQuery is not read. Only the
        /// copy in the reply at index 1 is returned.
        /// </summary>
        public int EndSaveQuery(System.IAsyncResult asyncResult, out MantisLib.SavedQuery sq) {
            object[] results = this.EndInvoke(asyncResult);
            sq = ((MantisLib.SavedQuery)(results[1]));
            return ((int)(results[0]));
        }
        
        public void SaveQueryAsync(string name, MantisLib.MantisItemQueryFilter qf, MantisLib.SavedQuery sq) {
            this.SaveQueryAsync(name, qf, sq, null);
        }
        
        /// <summary>
        /// All asynchronous SaveQuery calls share the delegate in SaveQueryOperationCompleted;
        /// userState is what tells overlapping calls apart.
        /// </summary>
        public void SaveQueryAsync(string name, MantisLib.MantisItemQueryFilter qf, MantisLib.SavedQuery sq, object userState) {
            if ((this.SaveQueryOperationCompleted == null)) {
                this.SaveQueryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveQueryOperationCompleted);
            }
            this.InvokeAsync("SaveQuery", new object[] {
                        name,
                        qf,
                        sq}, this.SaveQueryOperationCompleted, userState);
        }
        
        /// <summary>
        /// Passes the reply to the handler in saveQueryCompletedField, with the status at index 0
        /// and the returned query at index 1.
        /// </summary>
        private void OnSaveQueryOperationCompleted(object arg) {
            if ((this.saveQueryCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.saveQueryCompletedField(this, new SaveQueryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Returns the int at index 0 of the reply directly. It has no separate status, so the
        /// caller cannot distinguish a status code from an ID in this value.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/GetLoggedInUserID", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetLoggedInUserID() {
            // No arguments are sent. The only per-call data is the VaultAuthValue header.
            object[] results = this.Invoke("GetLoggedInUserID", new object[0]);
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// With no arguments to send, the request carries only the VaultAuthValue header.
        /// </summary>
        public System.IAsyncResult BeginGetLoggedInUserID(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetLoggedInUserID", new object[0], callback, asyncState);
        }
        
        /// <summary>
        /// Unboxes the int once the call has finished; a failed call throws here instead.
        /// </summary>
        public int EndGetLoggedInUserID(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        public void GetLoggedInUserIDAsync() {
            this.GetLoggedInUserIDAsync(null);
        }
        
        /// <summary>
        /// Lazily creates the delegate in GetLoggedInUserIDOperationCompleted and starts the call
        /// with an empty argument array.
        /// </summary>
        public void GetLoggedInUserIDAsync(object userState) {
            if ((this.GetLoggedInUserIDOperationCompleted == null)) {
                this.GetLoggedInUserIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLoggedInUserIDOperationCompleted);
            }
            this.InvokeAsync("GetLoggedInUserID", new object[0], this.GetLoggedInUserIDOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the reply to the handler in getLoggedInUserIDCompletedField, if one is set.
        /// </summary>
        private void OnGetLoggedInUserIDOperationCompleted(object arg) {
            if ((this.getLoggedInUserIDCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getLoggedInUserIDCompletedField(this, new GetLoggedInUserIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// No VaultAuthValue header is sent, so this call does not depend on that member having
        /// been set.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/LoginPlainText", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int LoginPlainText(string strLogin, string strPassword, out string strAuthTicket) {
            // This method does not put the ticket into VaultAuthValue or anywhere else on the
            // instance. Keeping strAuthTicket and using it for later calls is left to the caller.
            object[] results = this.Invoke("LoginPlainText", new object[] {
                        strLogin,
                        strPassword});
            // strAuthTicket is an out parameter, so nothing is sent for it and it is read from
            // index 1 of the response.
            strAuthTicket = ((string)(results[1]));
            // strAuthTicket is assigned before the status is returned, so it is set whatever
            // status comes back; a null in the reply is cast through as null.
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// No ticket argument is taken; the ticket is read afterwards through EndLoginPlainText.
        /// </summary>
        public System.IAsyncResult BeginLoginPlainText(string strLogin, string strPassword, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("LoginPlainText", new object[] {
                        strLogin,
                        strPassword}, callback, asyncState);
        }
        
        /// <summary>
        /// Reads the ticket and status from the finished reply in the same positions as the
        /// blocking form.
        /// </summary>
        public int EndLoginPlainText(System.IAsyncResult asyncResult, out string strAuthTicket) {
            object[] results = this.EndInvoke(asyncResult);
            strAuthTicket = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        public void LoginPlainTextAsync(string strLogin, string strPassword) {
            this.LoginPlainTextAsync(strLogin, strPassword, null);
        }
        
        /// <summary>
        /// Starts the login without blocking, using the delegate kept in
        /// LoginPlainTextOperationCompleted.
        /// </summary>
        public void LoginPlainTextAsync(string strLogin, string strPassword, object userState) {
            if ((this.LoginPlainTextOperationCompleted == null)) {
                this.LoginPlainTextOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLoginPlainTextOperationCompleted);
            }
            this.InvokeAsync("LoginPlainText", new object[] {
                        strLogin,
                        strPassword}, this.LoginPlainTextOperationCompleted, userState);
        }
        
        /// <summary>
        /// Hands the reply to the handler in loginPlainTextCompletedField. The ticket is only
        /// available there, inside Results at index 1.
        /// </summary>
        private void OnLoginPlainTextOperationCompleted(object arg) {
            if ((this.loginPlainTextCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.loginPlainTextCompletedField(this, new LoginPlainTextCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends no arguments, only the VaultAuthValue header, and returns the service's answer as
        /// a bool.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/CheckLoggedIn", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckLoggedIn() {
            // The reply is unboxed as bool, unlike the other calls shown, which return an int.
            object[] results = this.Invoke("CheckLoggedIn", new object[0]);
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginCheckLoggedIn(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CheckLoggedIn", new object[0], callback, asyncState);
        }
        
        /// <summary>
        /// Unboxes the same bool at index 0 once the call has finished.
        /// </summary>
        public bool EndCheckLoggedIn(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void CheckLoggedInAsync() {
            this.CheckLoggedInAsync(null);
        }
        
        /// <summary>
        /// Lazily creates the delegate in CheckLoggedInOperationCompleted and starts the call.
        /// </summary>
        public void CheckLoggedInAsync(object userState) {
            if ((this.CheckLoggedInOperationCompleted == null)) {
                this.CheckLoggedInOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckLoggedInOperationCompleted);
            }
            this.InvokeAsync("CheckLoggedIn", new object[0], this.CheckLoggedInOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the bool reply to the handler in checkLoggedInCompletedField, if one is set.
        /// </summary>
        private void OnCheckLoggedInOperationCompleted(object arg) {
            if ((this.checkLoggedInCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.checkLoggedInCompletedField(this, new CheckLoggedInCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Like LoginPlainText, this call sends no VaultAuthValue header.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/Logout", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Logout() {
            // There is no return value, so the results array is not read.
            this.Invoke("Logout", new object[0]);
        }
        
        /// <summary>
        /// Still returns an IAsyncResult. EndLogout must be called with it to learn whether the
        /// call failed, since there is no value to read.
        /// </summary>
        public System.IAsyncResult BeginLogout(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Logout", new object[0], callback, asyncState);
        }
        
        /// <summary>
        /// Discards the results array. Its only effect is to wait for the call and throw its error.
        /// </summary>
        public void EndLogout(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void LogoutAsync() {
            this.LogoutAsync(null);
        }
        
        /// <summary>
        /// Uses the delegate in LogoutOperationCompleted, created on first use.
        /// </summary>
        public void LogoutAsync(object userState) {
            if ((this.LogoutOperationCompleted == null)) {
                this.LogoutOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLogoutOperationCompleted);
            }
            this.InvokeAsync("Logout", new object[0], this.LogoutOperationCompleted, userState);
        }
        
        /// <summary>
        /// Checks logoutCompletedField, since a Logout with no handler has nothing to report.
        /// </summary>
        private void OnLogoutOperationCompleted(object arg) {
            if ((this.logoutCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // With no results to carry, plain AsyncCompletedEventArgs is used. Only Error,
                // Cancelled and UserState reach the handler.
                this.logoutCompletedField(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends no arguments beyond the VaultAuthValue header. The caller gets a status plus an
        /// array of projects.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListProjects", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ListProjects(out MantisLib.MantisProject[] mProjects) {
            // mProjects is out only, so the request body is empty and the array is taken from
            // index 1.
            object[] results = this.Invoke("ListProjects", new object[0]);
            mProjects = ((MantisLib.MantisProject[])(results[1]));
            // The status is returned after mProjects has been assigned from the reply.
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// There is no array parameter, because mProjects is out only.
        /// </summary>
        public System.IAsyncResult BeginListProjects(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ListProjects", new object[0], callback, asyncState);
        }
        
        /// <summary>
        /// Reads the array from index 1 of the finished reply, as the blocking form does, after any
        /// error has been thrown.
        /// </summary>
        public int EndListProjects(System.IAsyncResult asyncResult, out MantisLib.MantisProject[] mProjects) {
            object[] results = this.EndInvoke(asyncResult);
            mProjects = ((MantisLib.MantisProject[])(results[1]));
            return ((int)(results[0]));
        }
        
        public void ListProjectsAsync() {
            this.ListProjectsAsync(null);
        }
        
        /// <summary>
        /// Lazily creates the delegate in ListProjectsOperationCompleted and starts the call with
        /// an empty argument array.
        /// </summary>
        public void ListProjectsAsync(object userState) {
            if ((this.ListProjectsOperationCompleted == null)) {
                this.ListProjectsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListProjectsOperationCompleted);
            }
            this.InvokeAsync("ListProjects", new object[0], this.ListProjectsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the reply to the handler in listProjectsCompletedField, with the projects at
        /// index 1 of Results.
        /// </summary>
        private void OnListProjectsOperationCompleted(object arg) {
            if ((this.listProjectsCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.listProjectsCompletedField(this, new ListProjectsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The user list is scoped by pid. mUsers is only assigned once Invoke has returned
        /// normally, since Invoke throws first on a fault.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListUsers", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ListUsers(int pid, out MantisLib.MantisUser[] mUsers) {
            // Only pid is sent. The user array is out only and comes back at index 1.
            object[] results = this.Invoke("ListUsers", new object[] {
                        pid});
            mUsers = ((MantisLib.MantisUser[])(results[1]));
            // Returns the status from index 0 after the users have been taken from index 1.
            return ((int)(results[0]));
        }
        
        /// <summary>
        /// The out array is not part of the request, so the begin form takes only pid.
        /// </summary>
        public System.IAsyncResult BeginListUsers(int pid, System.AsyncCallback callback, object asyncState) {
            // pid is the only request argument. The callback receives the IAsyncResult that
            // identifies this call.
            return this.BeginInvoke("ListUsers", new object[] {
                        pid}, callback, asyncState);
        }
    }
}
