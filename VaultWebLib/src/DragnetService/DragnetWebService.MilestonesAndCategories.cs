/*
 * Client-side SOAP proxy calls for a remote tracker service: listing users, milestones,
 * categories, groups, priorities, status values and platforms, and adding, modifying and deleting
 * milestones and categories. Most operations come in three shapes: a blocking call through Invoke,
 * a Begin/End pair for IAsyncResult callers, and an event-based Async pair. The Async pair runs
 * through a lazily cached SendOrPostCallback into an On…OperationCompleted handler, which raises a
 * completed event with typed arguments. Every shape sends the operation name and an object array
 * of arguments in declared order. The reply is an object array whose slot 0 is the int return code
 * and whose slot 1, when present, is the out value. Each request also carries whatever the
 * VaultAuthValue member holds at call time as a SOAP header.
 */
#pragma warning disable 1591

namespace VaultWebLib.DragnetService {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MantisLib.ItemPost))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MantisLib.ItemFieldBase))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MarshalByRefObject))]
    public partial class DragnetWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public int EndListUsers(System.IAsyncResult asyncResult, out MantisLib.MantisUser[] mUsers) {
            // EndInvoke finishes the call started by BeginListUsers, so the IAsyncResult must come
            // from that Begin. It blocks if the reply has not arrived yet, and it rethrows any
            // fault or transport error, in which case mUsers is never assigned.
            object[] results = this.EndInvoke(asyncResult);
            // Out values follow the return value in the reply array, so the users array sits in
            // slot 1. A null element passes through the cast unchanged, so callers can receive a
            // null array as well as an empty one.
            mUsers = ((MantisLib.MantisUser[])(results[1]));
            // Slot 0 always holds the operation's int return value; it is unboxed here.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ListUsersAsync(int pid) {
            // Passes a null userState, so the completion event carries no state that tells this
            // call apart from other pending ListUsersAsync calls.
            this.ListUsersAsync(pid, null);
        }
        
        /// <remarks/>
        public void ListUsersAsync(int pid, object userState) {
            // The callback delegate is built once, on first use, and kept in the field, so later
            // calls reuse it instead of allocating a new one.
            if ((this.ListUsersOperationCompleted == null)) {
                this.ListUsersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListUsersOperationCompleted);
            }
            // InvokeAsync captures the caller's synchronization context and later posts the
            // completion to OnListUsersOperationCompleted in that context. With a UI caller,
            // handlers therefore run on the UI thread, and the arguments travel as a one-element
            // array holding pid.
            this.InvokeAsync("ListUsers", new object[] {
                        pid}, this.ListUsersOperationCompleted, userState);
        }
        
        /// <summary>
        /// Receives an InvokeCompletedEventArgs carrying the raw Results array, any Error, the
        /// Cancelled flag and the caller's UserState. It rewraps them in
        /// ListUsersCompletedEventArgs so subscribers get typed access.
        /// </summary>
        private void OnListUsersOperationCompleted(object arg) {
            // When no handler is subscribed, the completion, including any error, is dropped
            // without notice.
            if ((this.listUsersCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The cast is safe to assume because InvokeAsync always hands this callback an
                // InvokeCompletedEventArgs. Error is passed along rather than thrown here.
                this.listUsersCompletedField(this, new ListUsersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListMilestones", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ListMilestones(int pid, out MantisLib.MantisMilestone[] mMilestones) {
            // Invoke blocks until the reply arrives and throws SoapException when the service
            // returns a fault. It looks up this method's SOAP metadata by the name string, so the
            // string must match the method name exactly, or the call fails before anything is
            // sent.
            object[] results = this.Invoke("ListMilestones", new object[] {
                        pid});
            // The milestone array comes back in slot 1 because the out parameter is serialized
            // after the return value; a null there becomes a null out array.
            mMilestones = ((MantisLib.MantisMilestone[])(results[1]));
            // Slot 0 is the int return value, unboxed as is; the proxy gives it no meaning of its
            // own.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListMilestones(int pid, System.AsyncCallback callback, object asyncState) {
            // BeginInvoke sends the request and returns at once. Unlike the Async form, callback
            // is not marshalled to the caller's synchronization context, and asyncState comes back
            // as the AsyncState of the returned IAsyncResult.
            return this.BeginInvoke("ListMilestones", new object[] {
                        pid}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndListMilestones(System.IAsyncResult asyncResult, out MantisLib.MantisMilestone[] mMilestones) {
            // Must receive the IAsyncResult from BeginListMilestones. It blocks until completion
            // and rethrows any failure, in which case mMilestones stays unassigned.
            object[] results = this.EndInvoke(asyncResult);
            // Same layout as the blocking call: the array is in slot 1, and null passes through
            // the cast.
            mMilestones = ((MantisLib.MantisMilestone[])(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ListMilestonesAsync(int pid) {
            // The convenience overload forwards a null userState, so its completion cannot be
            // matched by state.
            this.ListMilestonesAsync(pid, null);
        }
        
        /// <remarks/>
        public void ListMilestonesAsync(int pid, object userState) {
            // The shared delegate field is filled only on the first call, and every later
            // ListMilestonesAsync call posts through the same callback.
            if ((this.ListMilestonesOperationCompleted == null)) {
                this.ListMilestonesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListMilestonesOperationCompleted);
            }
            // The arguments are positional: element 0 fills the pid parameter. The completion goes
            // to OnListMilestonesOperationCompleted in the captured context.
            this.InvokeAsync("ListMilestones", new object[] {
                        pid}, this.ListMilestonesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Converts the untyped completion into ListMilestonesCompletedEventArgs for subscribers.
        /// </summary>
        private void OnListMilestonesOperationCompleted(object arg) {
            // Without subscribers the result and any error are discarded.
            if ((this.listMilestonesCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error and Cancelled are forwarded as they are, and UserState is returned
                // unchanged so callers can match concurrent requests.
                this.listMilestonesCompletedField(this, new ListMilestonesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/GetMilestone", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetMilestone(int nPID, int nMID, out MantisLib.MantisMilestone mMilestone) {
            // Arguments map by position onto the parameter list. For example, GetMilestone(3, 7,
            // out m) sends {3, 7}, with 3 filling nPID and 7 filling nMID, so reordering the array
            // would silently swap the two ids.
            object[] results = this.Invoke("GetMilestone", new object[] {
                        nPID,
                        nMID});
            // A single object rather than an array sits in slot 1; a null there reaches the caller
            // as a null mMilestone.
            mMilestone = ((MantisLib.MantisMilestone)(results[1]));
            // The int in slot 0 is returned as the method's result.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetMilestone(int nPID, int nMID, System.AsyncCallback callback, object asyncState) {
            // Same argument order as the blocking call; the IAsyncResult returned here must be
            // passed to EndGetMilestone.
            return this.BeginInvoke("GetMilestone", new object[] {
                        nPID,
                        nMID}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndGetMilestone(System.IAsyncResult asyncResult, out MantisLib.MantisMilestone mMilestone) {
            // Blocks until the reply is in and rethrows any fault, so mMilestone is set only when
            // the call succeeded.
            object[] results = this.EndInvoke(asyncResult);
            // Reads the milestone from slot 1 of the reply, as GetMilestone does.
            mMilestone = ((MantisLib.MantisMilestone)(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void GetMilestoneAsync(int nPID, int nMID) {
            // Forwards a null userState.
            this.GetMilestoneAsync(nPID, nMID, null);
        }
        
        /// <remarks/>
        public void GetMilestoneAsync(int nPID, int nMID, object userState) {
            // The completion callback is created lazily and then reused by every later
            // GetMilestoneAsync call.
            if ((this.GetMilestoneOperationCompleted == null)) {
                this.GetMilestoneOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetMilestoneOperationCompleted);
            }
            // Both ids are packed in declared order. The completion is posted back through
            // GetMilestoneOperationCompleted to the context captured here.
            this.InvokeAsync("GetMilestone", new object[] {
                        nPID,
                        nMID}, this.GetMilestoneOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the raw completion into GetMilestoneCompletedEventArgs.
        /// </summary>
        private void OnGetMilestoneOperationCompleted(object arg) {
            // No subscriber means the result and any error are dropped.
            if ((this.getMilestoneCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The error, cancel flag and user state pass through unchanged.
                this.getMilestoneCompletedField(this, new GetMilestoneCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ModifyMilestone", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ModifyMilestone(int nPID, MantisLib.MantisMilestone mMilestone) {
            // ModifyMilestone has no out parameter, so the reply array carries only the return
            // value and only slot 0 is read. The milestone object is serialized by XmlSerializer,
            // which is why the class-level XmlInclude attributes matter for derived types.
            object[] results = this.Invoke("ModifyMilestone", new object[] {
                        nPID,
                        mMilestone});
            // The int return value from slot 0.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginModifyMilestone(int nPID, MantisLib.MantisMilestone mMilestone, System.AsyncCallback callback, object asyncState) {
            // Sends nPID then the milestone object; the IAsyncResult must go back to
            // EndModifyMilestone.
            return this.BeginInvoke("ModifyMilestone", new object[] {
                        nPID,
                        mMilestone}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndModifyMilestone(System.IAsyncResult asyncResult) {
            // Blocks until completion and rethrows any failure raised during the call.
            object[] results = this.EndInvoke(asyncResult);
            // The only value in the reply is the int in slot 0.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ModifyMilestoneAsync(int nPID, MantisLib.MantisMilestone mMilestone) {
            // Forwards a null userState.
            this.ModifyMilestoneAsync(nPID, mMilestone, null);
        }
        
        /// <remarks/>
        public void ModifyMilestoneAsync(int nPID, MantisLib.MantisMilestone mMilestone, object userState) {
            // The delegate is built on first use and then shared by every later
            // ModifyMilestoneAsync call.
            if ((this.ModifyMilestoneOperationCompleted == null)) {
                this.ModifyMilestoneOperationCompleted = new System.Threading.SendOrPostCallback(this.OnModifyMilestoneOperationCompleted);
            }
            // Packs the project id and milestone in declared order; the completion comes back
            // through ModifyMilestoneOperationCompleted.
            this.InvokeAsync("ModifyMilestone", new object[] {
                        nPID,
                        mMilestone}, this.ModifyMilestoneOperationCompleted, userState);
        }
        
        /// <summary>
        /// Rewraps the raw completion into ModifyMilestoneCompletedEventArgs.
        /// </summary>
        private void OnModifyMilestoneOperationCompleted(object arg) {
            // The result is dropped when nobody has subscribed.
            if ((this.modifyMilestoneCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error and Cancelled are forwarded, not thrown, so each handler decides how to
                // treat them.
                this.modifyMilestoneCompletedField(this, new ModifyMilestoneCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/AddMilestone", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddMilestone(int nPID, MantisLib.MantisMilestone mMilestone) {
            // Blocking add. The milestone is serialized as the second wrapped parameter, and the
            // reply holds only the int in slot 0.
            object[] results = this.Invoke("AddMilestone", new object[] {
                        nPID,
                        mMilestone});
            // The int return value from slot 0, unboxed.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddMilestone(int nPID, MantisLib.MantisMilestone mMilestone, System.AsyncCallback callback, object asyncState) {
            // Starts the add without blocking; asyncState comes back through the IAsyncResult.
            return this.BeginInvoke("AddMilestone", new object[] {
                        nPID,
                        mMilestone}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndAddMilestone(System.IAsyncResult asyncResult) {
            // Must receive the IAsyncResult from BeginAddMilestone. It blocks until done and
            // rethrows any fault.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 0 is the only value in the reply.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void AddMilestoneAsync(int nPID, MantisLib.MantisMilestone mMilestone) {
            // Forwards a null userState.
            this.AddMilestoneAsync(nPID, mMilestone, null);
        }
        
        /// <remarks/>
        public void AddMilestoneAsync(int nPID, MantisLib.MantisMilestone mMilestone, object userState) {
            // The callback is created once and reused for later AddMilestoneAsync calls.
            if ((this.AddMilestoneOperationCompleted == null)) {
                this.AddMilestoneOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddMilestoneOperationCompleted);
            }
            // Arguments are in declared order, and the completion is marshalled to the context
            // captured by this call.
            this.InvokeAsync("AddMilestone", new object[] {
                        nPID,
                        mMilestone}, this.AddMilestoneOperationCompleted, userState);
        }
        
        /// <summary>
        /// Bridges the untyped completion to the strongly typed event.
        /// </summary>
        private void OnAddMilestoneOperationCompleted(object arg) {
            // A missing subscriber means the outcome, including failures, is never seen.
            if ((this.addMilestoneCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // AddMilestoneCompletedEventArgs.Result calls RaiseExceptionIfNecessary before
                // unboxing results[0]. Reading Result therefore throws when Error is set or the
                // call was cancelled, so handlers should check Error and Cancelled first.
                this.addMilestoneCompletedField(this, new AddMilestoneCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/DeleteMilestone", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int DeleteMilestone(int pid, int mid) {
            // Blocking delete. For example, DeleteMilestone(3, 7) sends {3, 7} by position, with 3
            // filling pid and 7 filling mid.
            object[] results = this.Invoke("DeleteMilestone", new object[] {
                        pid,
                        mid});
            // The int return value from slot 0.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeleteMilestone(int pid, int mid, System.AsyncCallback callback, object asyncState) {
            // Same argument order as the blocking form; pair the returned IAsyncResult with
            // EndDeleteMilestone.
            return this.BeginInvoke("DeleteMilestone", new object[] {
                        pid,
                        mid}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndDeleteMilestone(System.IAsyncResult asyncResult) {
            // Blocks until complete and rethrows any error raised during the call.
            object[] results = this.EndInvoke(asyncResult);
            // Only slot 0 is present in the reply.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void DeleteMilestoneAsync(int pid, int mid) {
            // Forwards a null userState.
            this.DeleteMilestoneAsync(pid, mid, null);
        }
        
        /// <remarks/>
        public void DeleteMilestoneAsync(int pid, int mid, object userState) {
            // Lazily creates the shared completion callback, then reuses it.
            if ((this.DeleteMilestoneOperationCompleted == null)) {
                this.DeleteMilestoneOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteMilestoneOperationCompleted);
            }
            // Sends pid then mid; the completion is posted back to the context captured here.
            this.InvokeAsync("DeleteMilestone", new object[] {
                        pid,
                        mid}, this.DeleteMilestoneOperationCompleted, userState);
        }
        
        /// <summary>
        /// Turns the raw completion into DeleteMilestoneCompletedEventArgs.
        /// </summary>
        private void OnDeleteMilestoneOperationCompleted(object arg) {
            // If nobody subscribed, the result and any error are dropped.
            if ((this.deleteMilestoneCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // As with AddMilestone, the Result getter of DeleteMilestoneCompletedEventArgs
                // calls RaiseExceptionIfNecessary, so a failed or cancelled delete throws only
                // when Result is read.
                this.deleteMilestoneCompletedField(this, new DeleteMilestoneCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListCategories", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ListCategories(int pid, out MantisLib.MantisCategory[] mCategories) {
            // Blocking list by project id; the reply carries the int code in slot 0 and the
            // category array in slot 1.
            object[] results = this.Invoke("ListCategories", new object[] {
                        pid});
            // A null element passes through the cast, so the out array may be null rather than
            // empty.
            mCategories = ((MantisLib.MantisCategory[])(results[1]));
            // The int return value from slot 0.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListCategories(int pid, System.AsyncCallback callback, object asyncState) {
            // Starts the request without blocking; the callback is not marshalled to the caller's
            // context.
            return this.BeginInvoke("ListCategories", new object[] {
                        pid}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndListCategories(System.IAsyncResult asyncResult, out MantisLib.MantisCategory[] mCategories) {
            // Must receive the IAsyncResult from BeginListCategories. It blocks until done and
            // rethrows any failure, leaving mCategories unassigned.
            object[] results = this.EndInvoke(asyncResult);
            // The category array is read from slot 1, the same layout as the blocking call.
            mCategories = ((MantisLib.MantisCategory[])(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ListCategoriesAsync(int pid) {
            // Forwards a null userState.
            this.ListCategoriesAsync(pid, null);
        }
        
        /// <remarks/>
        public void ListCategoriesAsync(int pid, object userState) {
            // Builds the completion delegate only once.
            if ((this.ListCategoriesOperationCompleted == null)) {
                this.ListCategoriesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListCategoriesOperationCompleted);
            }
            // The single pid argument is packed and the completion is posted back through
            // ListCategoriesOperationCompleted.
            this.InvokeAsync("ListCategories", new object[] {
                        pid}, this.ListCategoriesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Rewraps the raw completion into ListCategoriesCompletedEventArgs.
        /// </summary>
        private void OnListCategoriesOperationCompleted(object arg) {
            // Without subscribers the result is lost.
            if ((this.listCategoriesCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error, Cancelled and UserState are passed along unchanged.
                this.listCategoriesCompletedField(this, new ListCategoriesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/GetCategory", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetCategory(int nPID, int nCID, out MantisLib.MantisCategory mCategory) {
            // Arguments map by position: element 0 fills nPID and element 1 fills nCID, so the
            // order must follow the parameter list.
            object[] results = this.Invoke("GetCategory", new object[] {
                        nPID,
                        nCID});
            // The single category comes from slot 1; a null there becomes a null out value.
            mCategory = ((MantisLib.MantisCategory)(results[1]));
            // The int return value from slot 0.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetCategory(int nPID, int nCID, System.AsyncCallback callback, object asyncState) {
            // Same order as the blocking call; pair the returned IAsyncResult with EndGetCategory.
            return this.BeginInvoke("GetCategory", new object[] {
                        nPID,
                        nCID}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndGetCategory(System.IAsyncResult asyncResult, out MantisLib.MantisCategory mCategory) {
            // Blocks until complete and rethrows any fault, so mCategory is assigned only on
            // success.
            object[] results = this.EndInvoke(asyncResult);
            // Reads the category from slot 1 of the reply.
            mCategory = ((MantisLib.MantisCategory)(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void GetCategoryAsync(int nPID, int nCID) {
            // Forwards a null userState.
            this.GetCategoryAsync(nPID, nCID, null);
        }
        
        /// <remarks/>
        public void GetCategoryAsync(int nPID, int nCID, object userState) {
            // The shared callback is created lazily and reused afterwards.
            if ((this.GetCategoryOperationCompleted == null)) {
                this.GetCategoryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCategoryOperationCompleted);
            }
            // Both ids are packed in declared order.
            this.InvokeAsync("GetCategory", new object[] {
                        nPID,
                        nCID}, this.GetCategoryOperationCompleted, userState);
        }
        
        /// <summary>
        /// Converts the raw completion into GetCategoryCompletedEventArgs.
        /// </summary>
        private void OnGetCategoryOperationCompleted(object arg) {
            // Nothing is reported when no handler is attached.
            if ((this.getCategoryCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Any error is forwarded to handlers rather than thrown.
                this.getCategoryCompletedField(this, new GetCategoryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ModifyCategory", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ModifyCategory(int nPID, MantisLib.MantisCategory mCategory) {
            // The category object is serialized as the second wrapped parameter; the reply holds
            // only the int result.
            object[] results = this.Invoke("ModifyCategory", new object[] {
                        nPID,
                        mCategory});
            // The int return value from slot 0.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginModifyCategory(int nPID, MantisLib.MantisCategory mCategory, System.AsyncCallback callback, object asyncState) {
            // Pair the returned IAsyncResult with EndModifyCategory.
            return this.BeginInvoke("ModifyCategory", new object[] {
                        nPID,
                        mCategory}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndModifyCategory(System.IAsyncResult asyncResult) {
            // Blocks until done and rethrows any failure.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 0 is the only value read from the reply.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ModifyCategoryAsync(int nPID, MantisLib.MantisCategory mCategory) {
            // Forwards a null userState.
            this.ModifyCategoryAsync(nPID, mCategory, null);
        }
        
        /// <remarks/>
        public void ModifyCategoryAsync(int nPID, MantisLib.MantisCategory mCategory, object userState) {
            // The callback is built once and shared by later ModifyCategoryAsync calls.
            if ((this.ModifyCategoryOperationCompleted == null)) {
                this.ModifyCategoryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnModifyCategoryOperationCompleted);
            }
            // Sends nPID then the category object, and the completion returns to the captured
            // context.
            this.InvokeAsync("ModifyCategory", new object[] {
                        nPID,
                        mCategory}, this.ModifyCategoryOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the completion into ModifyCategoryCompletedEventArgs.
        /// </summary>
        private void OnModifyCategoryOperationCompleted(object arg) {
            // The outcome is dropped without subscribers.
            if ((this.modifyCategoryCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error and the cancel flag are forwarded for handlers to inspect.
                this.modifyCategoryCompletedField(this, new ModifyCategoryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/AddCategory", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddCategory(int nPID, MantisLib.MantisCategory mCategory) {
            // Blocking add of a category under nPID; only the int result comes back.
            object[] results = this.Invoke("AddCategory", new object[] {
                        nPID,
                        mCategory});
            // The int return value from slot 0.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddCategory(int nPID, MantisLib.MantisCategory mCategory, System.AsyncCallback callback, object asyncState) {
            // Non-blocking start; asyncState comes back through the IAsyncResult.
            return this.BeginInvoke("AddCategory", new object[] {
                        nPID,
                        mCategory}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndAddCategory(System.IAsyncResult asyncResult) {
            // Blocks until completion and rethrows any fault.
            object[] results = this.EndInvoke(asyncResult);
            // Only slot 0 is present in the reply.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void AddCategoryAsync(int nPID, MantisLib.MantisCategory mCategory) {
            // Forwards a null userState.
            this.AddCategoryAsync(nPID, mCategory, null);
        }
        
        /// <remarks/>
        public void AddCategoryAsync(int nPID, MantisLib.MantisCategory mCategory, object userState) {
            // Creates the completion delegate only on the first AddCategoryAsync call.
            if ((this.AddCategoryOperationCompleted == null)) {
                this.AddCategoryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddCategoryOperationCompleted);
            }
            // Arguments are in declared order, and the completion is posted back through
            // AddCategoryOperationCompleted.
            this.InvokeAsync("AddCategory", new object[] {
                        nPID,
                        mCategory}, this.AddCategoryOperationCompleted, userState);
        }
        
        /// <summary>
        /// Rewraps the raw completion into AddCategoryCompletedEventArgs.
        /// </summary>
        private void OnAddCategoryOperationCompleted(object arg) {
            // Results are discarded when there is no subscriber.
            if ((this.addCategoryCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error, Cancelled and UserState are forwarded unchanged.
                this.addCategoryCompletedField(this, new AddCategoryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/DeleteCategory", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int DeleteCategory(int pid, int cid) {
            // Blocking delete. For example, DeleteCategory(3, 9) sends {3, 9}, with 3 filling pid
            // and 9 filling cid.
            object[] results = this.Invoke("DeleteCategory", new object[] {
                        pid,
                        cid});
            // The int return value from slot 0.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeleteCategory(int pid, int cid, System.AsyncCallback callback, object asyncState) {
            // Same argument order; pair the returned IAsyncResult with EndDeleteCategory.
            return this.BeginInvoke("DeleteCategory", new object[] {
                        pid,
                        cid}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndDeleteCategory(System.IAsyncResult asyncResult) {
            // Blocks until done and rethrows any failure.
            object[] results = this.EndInvoke(asyncResult);
            // Only slot 0 is read.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void DeleteCategoryAsync(int pid, int cid) {
            // Forwards a null userState.
            this.DeleteCategoryAsync(pid, cid, null);
        }
        
        /// <remarks/>
        public void DeleteCategoryAsync(int pid, int cid, object userState) {
            // The callback is created once, then reused.
            if ((this.DeleteCategoryOperationCompleted == null)) {
                this.DeleteCategoryOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteCategoryOperationCompleted);
            }
            // Sends pid then cid, and the completion comes back to the captured context.
            this.InvokeAsync("DeleteCategory", new object[] {
                        pid,
                        cid}, this.DeleteCategoryOperationCompleted, userState);
        }
        
        /// <summary>
        /// Turns the raw completion into DeleteCategoryCompletedEventArgs.
        /// </summary>
        private void OnDeleteCategoryOperationCompleted(object arg) {
            // Nothing is raised when no handler is attached.
            if ((this.deleteCategoryCompletedField != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // DeleteCategoryCompletedEventArgs.Result calls RaiseExceptionIfNecessary, so a
                // failed or cancelled delete throws only when a handler reads Result.
                this.deleteCategoryCompletedField(this, new DeleteCategoryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListGroups", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ListGroups(int pid, out MantisLib.MantisGroup[] mGroups) {
            // Blocking list of groups for pid; the group array arrives in slot 1 and the int code
            // in slot 0.
            object[] results = this.Invoke("ListGroups", new object[] {
                        pid});
            // Null passes through the cast, so the out array can be null.
            mGroups = ((MantisLib.MantisGroup[])(results[1]));
            // The int return value from slot 0.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListGroups(int pid, System.AsyncCallback callback, object asyncState) {
            // Non-blocking start of the same request.
            return this.BeginInvoke("ListGroups", new object[] {
                        pid}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndListGroups(System.IAsyncResult asyncResult, out MantisLib.MantisGroup[] mGroups) {
            // Must receive the IAsyncResult from BeginListGroups. It rethrows any failure, in
            // which case mGroups is never set.
            object[] results = this.EndInvoke(asyncResult);
            // Reads the group array from slot 1.
            mGroups = ((MantisLib.MantisGroup[])(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ListGroupsAsync(int pid) {
            // Forwards a null userState.
            this.ListGroupsAsync(pid, null);
        }
        
        /// <remarks/>
        public void ListGroupsAsync(int pid, object userState) {
            // The shared callback is built once and reused.
            if ((this.ListGroupsOperationCompleted == null)) {
                this.ListGroupsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListGroupsOperationCompleted);
            }
            // The single pid argument is sent, and the completion is posted back through
            // ListGroupsOperationCompleted.
            this.InvokeAsync("ListGroups", new object[] {
                        pid}, this.ListGroupsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the completion into ListGroupsCompletedEventArgs.
        /// </summary>
        private void OnListGroupsOperationCompleted(object arg) {
            // The null test is made on the ListGroupsCompleted event itself; with no subscriber
            // the result is dropped.
            if ((this.ListGroupsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The error and cancel flag are forwarded rather than thrown.
                this.ListGroupsCompleted(this, new ListGroupsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListPriorities", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ListPriorities(out MantisLib.MantisPriority[] priorities) {
            // The operation takes no arguments, so an empty array is sent; the request is still
            // wrapped in an element named after the operation.
            object[] results = this.Invoke("ListPriorities", new object[0]);
            // The priority array comes from slot 1 and may be null.
            priorities = ((MantisLib.MantisPriority[])(results[1]));
            // The int return value from slot 0.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListPriorities(System.AsyncCallback callback, object asyncState) {
            // Sends an empty argument array without blocking.
            return this.BeginInvoke("ListPriorities", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public int EndListPriorities(System.IAsyncResult asyncResult, out MantisLib.MantisPriority[] priorities) {
            // Blocks until completion and rethrows any fault, so priorities is set only on
            // success.
            object[] results = this.EndInvoke(asyncResult);
            // Reads the priority array from slot 1.
            priorities = ((MantisLib.MantisPriority[])(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ListPrioritiesAsync() {
            // Forwards a null userState.
            this.ListPrioritiesAsync(null);
        }
        
        /// <remarks/>
        public void ListPrioritiesAsync(object userState) {
            // The callback is created on first use and then reused.
            if ((this.ListPrioritiesOperationCompleted == null)) {
                this.ListPrioritiesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListPrioritiesOperationCompleted);
            }
            // The empty argument array is sent, and the completion returns to the captured
            // context.
            this.InvokeAsync("ListPriorities", new object[0], this.ListPrioritiesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Rewraps the completion into ListPrioritiesCompletedEventArgs.
        /// </summary>
        private void OnListPrioritiesOperationCompleted(object arg) {
            // Tests the ListPrioritiesCompleted event directly; no subscriber means no
            // notification.
            if ((this.ListPrioritiesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error, Cancelled and UserState pass through unchanged.
                this.ListPrioritiesCompleted(this, new ListPrioritiesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListStatusValues", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ListStatusValues(out MantisLib.MantisStatus[] statusValues) {
            // Parameterless call; the status array comes back in slot 1 after the int result.
            object[] results = this.Invoke("ListStatusValues", new object[0]);
            // Null in slot 1 reaches the caller as a null array.
            statusValues = ((MantisLib.MantisStatus[])(results[1]));
            // The int return value from slot 0.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListStatusValues(System.AsyncCallback callback, object asyncState) {
            // Non-blocking start with an empty argument array.
            return this.BeginInvoke("ListStatusValues", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public int EndListStatusValues(System.IAsyncResult asyncResult, out MantisLib.MantisStatus[] statusValues) {
            // Must receive the IAsyncResult from BeginListStatusValues, and rethrows any failure.
            object[] results = this.EndInvoke(asyncResult);
            // Reads the status array from slot 1.
            statusValues = ((MantisLib.MantisStatus[])(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ListStatusValuesAsync() {
            // Forwards a null userState.
            this.ListStatusValuesAsync(null);
        }
        
        /// <remarks/>
        public void ListStatusValuesAsync(object userState) {
            // The shared callback is built once.
            if ((this.ListStatusValuesOperationCompleted == null)) {
                this.ListStatusValuesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListStatusValuesOperationCompleted);
            }
            // The completion is posted back through ListStatusValuesOperationCompleted in the
            // captured context.
            this.InvokeAsync("ListStatusValues", new object[0], this.ListStatusValuesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the raw completion into ListStatusValuesCompletedEventArgs.
        /// </summary>
        private void OnListStatusValuesOperationCompleted(object arg) {
            // The result is dropped when no handler is attached.
            if ((this.ListStatusValuesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Any error is handed to subscribers, not thrown here.
                this.ListStatusValuesCompleted(this, new ListStatusValuesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListPlatforms", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ListPlatforms(out MantisLib.MantisPlatform[] platforms) {
            // Blocking parameterless call returning the platform list through the out parameter.
            object[] results = this.Invoke("ListPlatforms", new object[0]);
            // The platform array is taken from slot 1; null passes through the cast.
            platforms = ((MantisLib.MantisPlatform[])(results[1]));
            // The int in slot 0 is returned as the method's result.
            return ((int)(results[0]));
        }
    }
}

#pragma warning restore 1591
