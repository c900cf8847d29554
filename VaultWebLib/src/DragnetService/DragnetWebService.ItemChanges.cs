#pragma warning disable 1591

namespace VaultWebLib.DragnetService {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    public partial class DragnetWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public System.IAsyncResult BeginQueryItems(MantisLib.MantisItemQueryFilter qf, bool sendDetails, System.AsyncCallback callback, object asyncState) {
            // Starts the QueryItems call without blocking the caller. The string selects the SOAP
            // operation, and the array must list qf then sendDetails, because arguments are
            // serialized by position. The IAsyncResult returned here must later be handed to
            // EndQueryItems to collect the outcome.
            return this.BeginInvoke("QueryItems", new object[] {
                        qf,
                        sendDetails}, callback, asyncState);
        }

        /// <remarks/>
        public int EndQueryItems(System.IAsyncResult asyncResult, out MantisLib.MantisItemExpanded[] items, out MantisLib.CloudColl clouds) {
            // EndInvoke blocks until the reply arrives if it has not yet. It rethrows any SOAP
            // fault or transport error raised by the call, so on failure no out value below is
            // assigned and no count is returned.
            object[] results = this.EndInvoke(asyncResult);
            // The reply array puts the int return value in slot 0 and the out values after it in
            // declaration order. Here items is in slot 1 and clouds in slot 2. A null element
            // casts to null without error, but an element of another type throws
            // InvalidCastException.
            items = ((MantisLib.MantisItemExpanded[])(results[1]));
            clouds = ((MantisLib.CloudColl)(results[2]));
            // Cast last so both out parameters are assigned before the method returns, as C#
            // requires for out arguments.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void QueryItemsAsync(MantisLib.MantisItemQueryFilter qf, bool sendDetails) {
            // Delegates with a null userState, so the QueryItemsCompleted handler receives null as
            // its UserState and cannot tell this call apart from other null-state calls by state
            // alone.
            this.QueryItemsAsync(qf, sendDetails, null);
        }
        
        /// <remarks/>
        public void QueryItemsAsync(MantisLib.MantisItemQueryFilter qf, bool sendDetails, object userState) {
            // The SendOrPostCallback is built once per proxy instance and kept in the field. Later
            // QueryItemsAsync calls reuse the same delegate instead of allocating a new one.
            if ((this.QueryItemsOperationCompleted == null)) {
                this.QueryItemsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnQueryItemsOperationCompleted);
            }
            // InvokeAsync returns at once. When the call finishes, the callback receives an
            // InvokeCompletedEventArgs carrying the reply array, any error, the cancelled flag and
            // the userState given here. Passing that same userState to CancelAsync is how one
            // outstanding call is singled out for cancellation.
            this.InvokeAsync("QueryItems", new object[] {
                        qf,
                        sendDetails}, this.QueryItemsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Bridges the library's untyped completion into the typed QueryItemsCompleted event. The
        /// arg it receives is always the InvokeCompletedEventArgs that InvokeAsync produced, which
        /// is why the unchecked cast below holds.
        /// </summary>
        private void OnQueryItemsOperationCompleted(object arg) {
            // If no handler is attached, the completion is discarded here, including any error it
            // carries, and the caller gets no notice that the call failed.
            if ((this.QueryItemsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState pass through unchanged, so a handler
                // sees exactly the failure or cancellation state the transport reported, with its
                // own userState for matching.
                this.QueryItemsCompleted(this, new QueryItemsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/RunSavedQuery", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int RunSavedQuery(int qid, bool sendDetails, ref MantisLib.SavedQuery sq, out MantisLib.MantisItemExpanded[] items, out MantisLib.CloudColl clouds) {
            // sq is both sent and received. It is serialized into the request together with qid
            // and sendDetails, and after the call the caller's variable is replaced by the
            // server's returned copy, not updated in place.
            object[] results = this.Invoke("RunSavedQuery", new object[] {
                        qid,
                        sendDetails,
                        sq});
            // Reply layout for RunSavedQuery: slot 0 is the int return value, slot 1 the updated
            // saved query, slot 2 the items and slot 3 the clouds. The ref parameter comes first
            // among the returned values because it is declared before the two outs.
            sq = ((MantisLib.SavedQuery)(results[1]));
            items = ((MantisLib.MantisItemExpanded[])(results[2]));
            clouds = ((MantisLib.CloudColl)(results[3]));
            // The int return is read last, after sq, items and clouds have been assigned from the
            // same reply array.
            return ((int)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginRunSavedQuery(int qid, bool sendDetails, MantisLib.SavedQuery sq, System.AsyncCallback callback, object asyncState) {
            // The Begin form takes sq by value because a ref argument cannot outlive this call.
            // The server's updated query is handed back through EndRunSavedQuery's out parameter
            // instead.
            return this.BeginInvoke("RunSavedQuery", new object[] {
                        qid,
                        sendDetails,
                        sq}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndRunSavedQuery(System.IAsyncResult asyncResult, out MantisLib.SavedQuery sq, out MantisLib.MantisItemExpanded[] items, out MantisLib.CloudColl clouds) {
            // Any fault from the RunSavedQuery call is rethrown here. In that case sq is not
            // reassigned, and the caller's earlier reference stays as it was.
            object[] results = this.EndInvoke(asyncResult);
            // Same slot order as the synchronous form: 1 is the saved query, 2 the items and 3 the
            // clouds, with the return value in 0.
            sq = ((MantisLib.SavedQuery)(results[1]));
            items = ((MantisLib.MantisItemExpanded[])(results[2]));
            clouds = ((MantisLib.CloudColl)(results[3]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void RunSavedQueryAsync(int qid, bool sendDetails, MantisLib.SavedQuery sq) {
            // Forwards with a null userState, so RunSavedQueryCompleted handlers get no state to
            // match against.
            this.RunSavedQueryAsync(qid, sendDetails, sq, null);
        }
        
        /// <remarks/>
        public void RunSavedQueryAsync(int qid, bool sendDetails, MantisLib.SavedQuery sq, object userState) {
            // Lazily creates and caches the completion delegate for RunSavedQuery, pointing it at
            // OnRunSavedQueryOperationCompleted. Later calls reuse it.
            if ((this.RunSavedQueryOperationCompleted == null)) {
                this.RunSavedQueryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRunSavedQueryOperationCompleted);
            }
            // The arguments go in the same order as in the synchronous form. The updated saved
            // query is reported only through the completion event's results, never written back to
            // the sq passed in here.
            this.InvokeAsync("RunSavedQuery", new object[] {
                        qid,
                        sendDetails,
                        sq}, this.RunSavedQueryOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises RunSavedQueryCompleted with typed args built from the generic
        /// InvokeCompletedEventArgs. Without subscribers the result and any error are dropped.
        /// </summary>
        private void OnRunSavedQueryOperationCompleted(object arg) {
            if ((this.RunSavedQueryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The full reply array is passed on, so the typed args carry the saved query,
                // items and clouds alongside the return value.
                this.RunSavedQueryCompleted(this, new RunSavedQueryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ModifyItemFromSCC", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int ModifyItemFromSCC(MantisLib.MantisItemFullDetail mItem, MantisLib.MantisItemComment comment) {
            // Sends the full-detail item and a comment in one request. Only the int comes back, so
            // any change the server makes to the item is not reflected in the caller's mItem
            // object.
            object[] results = this.Invoke("ModifyItemFromSCC", new object[] {
                        mItem,
                        comment});
            // ModifyItemFromSCC has no ref or out parameters, so the reply array holds only the
            // return value in slot 0.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginModifyItemFromSCC(MantisLib.MantisItemFullDetail mItem, MantisLib.MantisItemComment comment, System.AsyncCallback callback, object asyncState) {
            // The argument order, mItem then comment, must stay in step with the synchronous
            // signature, because the request is built positionally.
            return this.BeginInvoke("ModifyItemFromSCC", new object[] {
                        mItem,
                        comment}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndModifyItemFromSCC(System.IAsyncResult asyncResult) {
            // Rethrows any fault from the ModifyItemFromSCC call. Otherwise it returns the single
            // int in slot 0.
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ModifyItemFromSCCAsync(MantisLib.MantisItemFullDetail mItem, MantisLib.MantisItemComment comment) {
            // Forwards with a null userState to the overload that wires up the completion
            // callback.
            this.ModifyItemFromSCCAsync(mItem, comment, null);
        }
        
        /// <remarks/>
        public void ModifyItemFromSCCAsync(MantisLib.MantisItemFullDetail mItem, MantisLib.MantisItemComment comment, object userState) {
            // Creates the ModifyItemFromSCC completion delegate on first use and reuses it for
            // later calls on this instance.
            if ((this.ModifyItemFromSCCOperationCompleted == null)) {
                this.ModifyItemFromSCCOperationCompleted = new System.Threading.SendOrPostCallback(this.OnModifyItemFromSCCOperationCompleted);
            }
            // Returns immediately; the outcome is delivered through ModifyItemFromSCCCompleted.
            this.InvokeAsync("ModifyItemFromSCC", new object[] {
                        mItem,
                        comment}, this.ModifyItemFromSCCOperationCompleted, userState);
        }
        
        /// <summary>
        /// Converts the generic completion into ModifyItemFromSCCCompletedEventArgs and raises the
        /// event only when a handler is attached.
        /// </summary>
        private void OnModifyItemFromSCCOperationCompleted(object arg) {
            if ((this.ModifyItemFromSCCCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ModifyItemFromSCCCompleted(this, new ModifyItemFromSCCCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ModifyItem", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int ModifyItem(MantisLib.MantisItem mItem) {
            // ModifyItem passes the item by value. The returned int is the whole reply, and the
            // caller's mItem is left exactly as sent.
            object[] results = this.Invoke("ModifyItem", new object[] {
                        mItem});
            // Slot 0 is the only element read, since this operation returns no ref or out values.
            return ((int)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginModifyItem(MantisLib.MantisItem mItem, System.AsyncCallback callback, object asyncState) {
            // Begin form of ModifyItem. The single item is wrapped in a one-element array as the
            // operation's only parameter.
            return this.BeginInvoke("ModifyItem", new object[] {
                        mItem}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndModifyItem(System.IAsyncResult asyncResult) {
            // Blocks if needed until the reply arrives, rethrows any call error, and otherwise
            // returns slot 0.
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ModifyItemAsync(MantisLib.MantisItem mItem) {
            // Null userState overload; the ModifyItemCompleted event will report null state.
            this.ModifyItemAsync(mItem, null);
        }
        
        /// <remarks/>
        public void ModifyItemAsync(MantisLib.MantisItem mItem, object userState) {
            // The completion delegate is cached per instance after the first ModifyItemAsync call.
            if ((this.ModifyItemOperationCompleted == null)) {
                this.ModifyItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OnModifyItemOperationCompleted);
            }
            this.InvokeAsync("ModifyItem", new object[] {
                        mItem}, this.ModifyItemOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises ModifyItemCompleted with the transport's results, error, cancellation flag and
        /// userState. With no subscriber the completion is dropped.
        /// </summary>
        private void OnModifyItemOperationCompleted(object arg) {
            if ((this.ModifyItemCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ModifyItemCompleted(this, new ModifyItemCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ModifyItem2", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int ModifyItem2(ref MantisLib.MantisItem mItem) {
            // Unlike ModifyItem, ModifyItem2 takes the item by ref. It is sent in the request and
            // then replaced by the item object the server returns.
            object[] results = this.Invoke("ModifyItem2", new object[] {
                        mItem});
            // Slot 1 holds the returned item and slot 0 the int. For example, a reply of {0,
            // itemX} sets mItem to itemX and returns 0.
            mItem = ((MantisLib.MantisItem)(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginModifyItem2(MantisLib.MantisItem mItem, System.AsyncCallback callback, object asyncState) {
            // The async form passes the item by value. The server's version comes back through
            // EndModifyItem2's out parameter.
            return this.BeginInvoke("ModifyItem2", new object[] {
                        mItem}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndModifyItem2(System.IAsyncResult asyncResult, out MantisLib.MantisItem mItem) {
            // EndInvoke rethrows call errors before mItem is assigned, so on failure the out value
            // is never set and the method returns no value.
            object[] results = this.EndInvoke(asyncResult);
            // Same layout as the synchronous ModifyItem2: the item is in slot 1 and the int in
            // slot 0.
            mItem = ((MantisLib.MantisItem)(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ModifyItem2Async(MantisLib.MantisItem mItem) {
            // Forwards with null userState.
            this.ModifyItem2Async(mItem, null);
        }
        
        /// <remarks/>
        public void ModifyItem2Async(MantisLib.MantisItem mItem, object userState) {
            // Caches the ModifyItem2 completion delegate on first use.
            if ((this.ModifyItem2OperationCompleted == null)) {
                this.ModifyItem2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnModifyItem2OperationCompleted);
            }
            // The returned item is available only through the completion event's results, not
            // through the mItem passed here.
            this.InvokeAsync("ModifyItem2", new object[] {
                        mItem}, this.ModifyItem2OperationCompleted, userState);
        }
        
        /// <summary>
        /// Builds ModifyItem2CompletedEventArgs from the generic completion and raises
        /// ModifyItem2Completed when a handler exists.
        /// </summary>
        private void OnModifyItem2OperationCompleted(object arg) {
            if ((this.ModifyItem2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ModifyItem2Completed(this, new ModifyItem2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/AddItem", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int AddItem(MantisLib.MantisItem item) {
            // AddItem sends the item by value and returns only an int. The caller's item object is
            // not updated with anything the server assigns to it.
            object[] results = this.Invoke("AddItem", new object[] {
                        item});
            // The reply array has just slot 0 for this operation.
            return ((int)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginAddItem(MantisLib.MantisItem item, System.AsyncCallback callback, object asyncState) {
            // Begin form of AddItem, with the item as the sole positional argument.
            return this.BeginInvoke("AddItem", new object[] {
                        item}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndAddItem(System.IAsyncResult asyncResult) {
            // Rethrows any fault from the AddItem call. Otherwise it returns the int in slot 0.
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void AddItemAsync(MantisLib.MantisItem item) {
            // Null userState overload of AddItemAsync.
            this.AddItemAsync(item, null);
        }
        
        /// <remarks/>
        public void AddItemAsync(MantisLib.MantisItem item, object userState) {
            // Lazily creates the AddItem completion delegate and keeps it for reuse.
            if ((this.AddItemOperationCompleted == null)) {
                this.AddItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddItemOperationCompleted);
            }
            this.InvokeAsync("AddItem", new object[] {
                        item}, this.AddItemOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises AddItemCompleted with typed args. Without subscribers the outcome and any error
        /// are lost.
        /// </summary>
        private void OnAddItemOperationCompleted(object arg) {
            if ((this.AddItemCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddItemCompleted(this, new AddItemCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/AddItem2", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int AddItem2(ref MantisLib.MantisItem item) {
            // AddItem2 takes the item by ref. After the call the caller's variable points to the
            // object the server returned, so values the server fills in become visible, unlike
            // with AddItem.
            object[] results = this.Invoke("AddItem2", new object[] {
                        item});
            // Slot 1 carries the returned item and slot 0 the int return value.
            item = ((MantisLib.MantisItem)(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddItem2(MantisLib.MantisItem item, System.AsyncCallback callback, object asyncState) {
            // By-value Begin form. The server's item is recovered through EndAddItem2.
            return this.BeginInvoke("AddItem2", new object[] {
                        item}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndAddItem2(System.IAsyncResult asyncResult, out MantisLib.MantisItem item) {
            // EndInvoke throws before item is assigned if the call failed.
            object[] results = this.EndInvoke(asyncResult);
            // Same slot order as AddItem2: item in 1, return value in 0.
            item = ((MantisLib.MantisItem)(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void AddItem2Async(MantisLib.MantisItem item) {
            // Forwards with a null userState.
            this.AddItem2Async(item, null);
        }
        
        /// <remarks/>
        public void AddItem2Async(MantisLib.MantisItem item, object userState) {
            // Caches the AddItem2 completion delegate after the first call.
            if ((this.AddItem2OperationCompleted == null)) {
                this.AddItem2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddItem2OperationCompleted);
            }
            // The item the server returns is reachable only through AddItem2Completed's results.
            this.InvokeAsync("AddItem2", new object[] {
                        item}, this.AddItem2OperationCompleted, userState);
        }
        
        /// <summary>
        /// Converts the generic completion to AddItem2CompletedEventArgs and raises the event when
        /// it has subscribers.
        /// </summary>
        private void OnAddItem2OperationCompleted(object arg) {
            if ((this.AddItem2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddItem2Completed(this, new AddItem2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/AddItemExternal", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int AddItemExternal(MantisLib.MantisItem item) {
            // Same shape as AddItem, by-value item and int result, but it targets the separate
            // AddItemExternal SOAP operation.
            object[] results = this.Invoke("AddItemExternal", new object[] {
                        item});
            // Slot 0 only, since this operation returns no ref or out values.
            return ((int)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginAddItemExternal(MantisLib.MantisItem item, System.AsyncCallback callback, object asyncState) {
            // Begin form of AddItemExternal with the item as its only argument.
            return this.BeginInvoke("AddItemExternal", new object[] {
                        item}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndAddItemExternal(System.IAsyncResult asyncResult) {
            // Rethrows any call error. Otherwise it returns the int in slot 0.
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void AddItemExternalAsync(MantisLib.MantisItem item) {
            // Null userState overload.
            this.AddItemExternalAsync(item, null);
        }
        
        /// <remarks/>
        public void AddItemExternalAsync(MantisLib.MantisItem item, object userState) {
            // Caches the AddItemExternal completion delegate per instance.
            if ((this.AddItemExternalOperationCompleted == null)) {
                this.AddItemExternalOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddItemExternalOperationCompleted);
            }
            this.InvokeAsync("AddItemExternal", new object[] {
                        item}, this.AddItemExternalOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises AddItemExternalCompleted with typed args. With no handler the result is dropped.
        /// </summary>
        private void OnAddItemExternalOperationCompleted(object arg) {
            if ((this.AddItemExternalCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddItemExternalCompleted(this, new AddItemExternalCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/UpdateItemsFromSCC", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int[] UpdateItemsFromSCC(int[] itemIDs, MantisLib.MantisItemComment comment, bool bResolve) {
            // Sends an array of item IDs, one comment and the bResolve flag in a single request.
            // The itemIDs array is serialized as one argument, not one call per ID.
            object[] results = this.Invoke("UpdateItemsFromSCC", new object[] {
                        itemIDs,
                        comment,
                        bResolve});
            // Here slot 0 holds an entire int array as the return value, not values spread across
            // slots. A null reply element yields a null array rather than an empty one.
            return ((int[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUpdateItemsFromSCC(int[] itemIDs, MantisLib.MantisItemComment comment, bool bResolve, System.AsyncCallback callback, object asyncState) {
            // The argument order itemIDs, comment, bResolve must match the synchronous form for
            // positional serialization.
            return this.BeginInvoke("UpdateItemsFromSCC", new object[] {
                        itemIDs,
                        comment,
                        bResolve}, callback, asyncState);
        }
        
        /// <remarks/>
        public int[] EndUpdateItemsFromSCC(System.IAsyncResult asyncResult) {
            // Rethrows any fault. Otherwise it returns the int array from slot 0.
            object[] results = this.EndInvoke(asyncResult);
            return ((int[])(results[0]));
        }
        
        /// <remarks/>
        public void UpdateItemsFromSCCAsync(int[] itemIDs, MantisLib.MantisItemComment comment, bool bResolve) {
            // Forwards with null userState.
            this.UpdateItemsFromSCCAsync(itemIDs, comment, bResolve, null);
        }
        
        /// <remarks/>
        public void UpdateItemsFromSCCAsync(int[] itemIDs, MantisLib.MantisItemComment comment, bool bResolve, object userState) {
            // Caches the UpdateItemsFromSCC completion delegate on first use.
            if ((this.UpdateItemsFromSCCOperationCompleted == null)) {
                this.UpdateItemsFromSCCOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateItemsFromSCCOperationCompleted);
            }
            // Returns immediately; the int array arrives through UpdateItemsFromSCCCompleted.
            this.InvokeAsync("UpdateItemsFromSCC", new object[] {
                        itemIDs,
                        comment,
                        bResolve}, this.UpdateItemsFromSCCOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the generic completion in UpdateItemsFromSCCCompletedEventArgs and raises the
        /// event if it has subscribers.
        /// </summary>
        private void OnUpdateItemsFromSCCOperationCompleted(object arg) {
            if ((this.UpdateItemsFromSCCCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateItemsFromSCCCompleted(this, new UpdateItemsFromSCCCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/BatchModifyItems", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int BatchModifyItems(MantisLib.MantisItem[] items, MantisLib.MantisItemComment comment) {
            // The whole items array and a single comment travel together in one request, and the
            // server's answer is one int for the batch, not one per item.
            object[] results = this.Invoke("BatchModifyItems", new object[] {
                        items,
                        comment});
            // Slot 0 is the only reply element read.
            return ((int)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginBatchModifyItems(MantisLib.MantisItem[] items, MantisLib.MantisItemComment comment, System.AsyncCallback callback, object asyncState) {
            // Begin form of BatchModifyItems; the array is passed as one positional argument.
            return this.BeginInvoke("BatchModifyItems", new object[] {
                        items,
                        comment}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndBatchModifyItems(System.IAsyncResult asyncResult) {
            // Rethrows any call error. Otherwise it returns the single int.
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void BatchModifyItemsAsync(MantisLib.MantisItem[] items, MantisLib.MantisItemComment comment) {
            // Null userState overload.
            this.BatchModifyItemsAsync(items, comment, null);
        }
        
        /// <remarks/>
        public void BatchModifyItemsAsync(MantisLib.MantisItem[] items, MantisLib.MantisItemComment comment, object userState) {
            // Creates the BatchModifyItems completion delegate once and reuses it.
            if ((this.BatchModifyItemsOperationCompleted == null)) {
                this.BatchModifyItemsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnBatchModifyItemsOperationCompleted);
            }
            this.InvokeAsync("BatchModifyItems", new object[] {
                        items,
                        comment}, this.BatchModifyItemsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises BatchModifyItemsCompleted with the transport's outcome. It is silently skipped
        /// without subscribers.
        /// </summary>
        private void OnBatchModifyItemsOperationCompleted(object arg) {
            if ((this.BatchModifyItemsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.BatchModifyItemsCompleted(this, new BatchModifyItemsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/AddCheckinComments", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int[] AddCheckinComments(MantisLib.MantisItem[] mItems, MantisLib.MantisItemComment comment) {
            // Sends an array of items with one shared comment. Like UpdateItemsFromSCC, it gets an
            // int array back as its return value.
            object[] results = this.Invoke("AddCheckinComments", new object[] {
                        mItems,
                        comment});
            // The int array is read whole from slot 0.
            return ((int[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddCheckinComments(MantisLib.MantisItem[] mItems, MantisLib.MantisItemComment comment, System.AsyncCallback callback, object asyncState) {
            // Begin form of AddCheckinComments; the argument order is mItems, then comment.
            return this.BeginInvoke("AddCheckinComments", new object[] {
                        mItems,
                        comment}, callback, asyncState);
        }
        
        /// <remarks/>
        public int[] EndAddCheckinComments(System.IAsyncResult asyncResult) {
            // Rethrows any fault. Otherwise it returns the int array from slot 0.
            object[] results = this.EndInvoke(asyncResult);
            return ((int[])(results[0]));
        }
        
        /// <remarks/>
        public void AddCheckinCommentsAsync(MantisLib.MantisItem[] mItems, MantisLib.MantisItemComment comment) {
            // Forwards with null userState.
            this.AddCheckinCommentsAsync(mItems, comment, null);
        }
        
        /// <remarks/>
        public void AddCheckinCommentsAsync(MantisLib.MantisItem[] mItems, MantisLib.MantisItemComment comment, object userState) {
            // Caches the AddCheckinComments completion delegate per instance.
            if ((this.AddCheckinCommentsOperationCompleted == null)) {
                this.AddCheckinCommentsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddCheckinCommentsOperationCompleted);
            }
            this.InvokeAsync("AddCheckinComments", new object[] {
                        mItems,
                        comment}, this.AddCheckinCommentsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Converts the completion into AddCheckinCommentsCompletedEventArgs and raises the event
        /// when a handler is attached.
        /// </summary>
        private void OnAddCheckinCommentsOperationCompleted(object arg) {
            if ((this.AddCheckinCommentsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddCheckinCommentsCompleted(this, new AddCheckinCommentsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/AddItemComment", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int AddItemComment(MantisLib.MantisItem item, MantisLib.MantisItemComment comment) {
            // Sends the item and the comment together, and the comment is by value. The int
            // returned is the only reply, and neither argument object is updated by the call.
            object[] results = this.Invoke("AddItemComment", new object[] {
                        item,
                        comment});
            return ((int)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginAddItemComment(MantisLib.MantisItem item, MantisLib.MantisItemComment comment, System.AsyncCallback callback, object asyncState) {
            // Begin form of AddItemComment, with item then comment as positional arguments.
            return this.BeginInvoke("AddItemComment", new object[] {
                        item,
                        comment}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndAddItemComment(System.IAsyncResult asyncResult) {
            // Rethrows any call error. Otherwise it returns slot 0.
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void AddItemCommentAsync(MantisLib.MantisItem item, MantisLib.MantisItemComment comment) {
            // Null userState overload.
            this.AddItemCommentAsync(item, comment, null);
        }
        
        /// <remarks/>
        public void AddItemCommentAsync(MantisLib.MantisItem item, MantisLib.MantisItemComment comment, object userState) {
            // Caches the AddItemComment completion delegate after first use.
            if ((this.AddItemCommentOperationCompleted == null)) {
                this.AddItemCommentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddItemCommentOperationCompleted);
            }
            this.InvokeAsync("AddItemComment", new object[] {
                        item,
                        comment}, this.AddItemCommentOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises AddItemCommentCompleted with typed args. Without a handler the outcome is lost.
        /// </summary>
        private void OnAddItemCommentOperationCompleted(object arg) {
            if ((this.AddItemCommentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddItemCommentCompleted(this, new AddItemCommentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ModifyItemComment", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int ModifyItemComment(MantisLib.MantisItemComment comment) {
            // Only the comment object is sent, so whatever identifies the comment to change must
            // travel inside it. The result is a single int.
            object[] results = this.Invoke("ModifyItemComment", new object[] {
                        comment});
            return ((int)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginModifyItemComment(MantisLib.MantisItemComment comment, System.AsyncCallback callback, object asyncState) {
            // Begin form of ModifyItemComment with the comment as its only argument.
            return this.BeginInvoke("ModifyItemComment", new object[] {
                        comment}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndModifyItemComment(System.IAsyncResult asyncResult) {
            // Rethrows any fault. Otherwise it returns the int in slot 0.
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ModifyItemCommentAsync(MantisLib.MantisItemComment comment) {
            // Forwards with null userState.
            this.ModifyItemCommentAsync(comment, null);
        }
        
        /// <remarks/>
        public void ModifyItemCommentAsync(MantisLib.MantisItemComment comment, object userState) {
            // Creates the ModifyItemComment completion delegate once per instance.
            if ((this.ModifyItemCommentOperationCompleted == null)) {
                this.ModifyItemCommentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnModifyItemCommentOperationCompleted);
            }
            this.InvokeAsync("ModifyItemComment", new object[] {
                        comment}, this.ModifyItemCommentOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises ModifyItemCommentCompleted when subscribed, passing results, error, cancellation
        /// flag and userState through unchanged.
        /// </summary>
        private void OnModifyItemCommentOperationCompleted(object arg) {
            if ((this.ModifyItemCommentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ModifyItemCommentCompleted(this, new ModifyItemCommentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/DeleteItemComment", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int DeleteItemComment(int itemid, int commentid) {
            // Sends two plain integers, the item ID then the comment ID, in that order. Swapping
            // them would send each value under the other's parameter position.
            object[] results = this.Invoke("DeleteItemComment", new object[] {
                        itemid,
                        commentid});
            // This operation returns no ref or out values, so only the int in slot 0 is read.
            return ((int)(results[0]));
        }
    }
}

#pragma warning restore 1591
