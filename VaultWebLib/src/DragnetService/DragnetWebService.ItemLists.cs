/*
 * Calls remote SOAP operations that list platforms, item types, custom labels, summaries, tag
 * clouds, at-a-glance rows, single items, open items, attachment details, audit trails and item
 * queries. Each operation can be reached in up to three ways, and all of them share one operation
 * name string. The blocking form calls Invoke and unpacks the object array it returns: slot 0
 * holds the return value, and the later slots hold the out parameters in declaration order. The
 * Begin/End pair splits the same exchange across BeginInvoke and EndInvoke. The Async overloads go
 * through InvokeAsync, whose callback is a private On…OperationCompleted method that re-raises a
 * matching Completed event using a completion delegate created once per operation and then reused.
 */
#pragma warning disable 1591

namespace VaultWebLib.DragnetService {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    /// <remarks/>
    public partial class DragnetWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public System.IAsyncResult BeginListPlatforms(System.AsyncCallback callback, object asyncState) {
            // The operation takes no inputs, so an empty argument array is sent. The name string
            // must match the web method exactly, because the base class looks up the SOAP action,
            // namespaces and header binding from the attributed method of that name; this method
            // has no attributes of its own. The IAsyncResult returned here must later be passed to
            // EndListPlatforms, which is where any fault or transport error surfaces.
            return this.BeginInvoke("ListPlatforms", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public int EndListPlatforms(System.IAsyncResult asyncResult, out MantisLib.MantisPlatform[] platforms) {
            // EndInvoke waits for the reply if it has not yet arrived and rethrows any failure
            // from the call, so the casts below run only on a successful reply.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 1 is the first out parameter. A reference cast leaves a null entry as null, so
            // callers should not assume platforms is a non-null array.
            platforms = ((MantisLib.MantisPlatform[])(results[1]));
            // Slot 0 holds the boxed return value, and unboxing to int throws if that slot is null
            // or holds another type. For example, a reply with value 0 and three platforms arrives
            // as {0, MantisPlatform[3]}: this method returns 0 and platforms has Length 3.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ListPlatformsAsync() {
            // Passes a null user state, so a completion started through this overload carries null
            // in UserState and cannot be told apart from other null-state calls by that value.
            this.ListPlatformsAsync(null);
        }
        
        /// <remarks/>
        public void ListPlatformsAsync(object userState) {
            // The completion delegate is built on the first asynchronous call and kept in a field,
            // so later calls on this instance reuse it instead of creating a new one each time.
            if ((this.ListPlatformsOperationCompleted == null)) {
                this.ListPlatformsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListPlatformsOperationCompleted);
            }
            // InvokeAsync returns at once. When the reply arrives, it calls the delegate above
            // with an InvokeCompletedEventArgs, posting through the synchronization context
            // captured when the call started if one exists, so a UI handler can run on its own
            // thread.
            this.InvokeAsync("ListPlatforms", new object[0], this.ListPlatformsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises the completion for ListPlatformsAsync. If no handler is attached to ListPlatformsCompleted, the
        /// result, any error and the user state are dropped without notice, and nothing is thrown
        /// on this path.
        /// </summary>
        private void OnListPlatformsOperationCompleted(object arg) {
            if ((this.ListPlatformsCompleted != null)) {
                // The cast holds because InvokeAsync hands this callback an
                // InvokeCompletedEventArgs; the parameter is typed object only to fit the
                // SendOrPostCallback signature.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results is handed on whole, with no unpacking or casting here, unlike
                // EndListPlatforms. Error, Cancelled and UserState are copied through unchanged,
                // so handlers must check Error before trusting any result.
                this.ListPlatformsCompleted(this, new ListPlatformsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListTypes", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ListTypes(out MantisLib.MantisItemType[] types) {
            // Invoke blocks the calling thread for the whole round trip and throws a SoapException
            // when the service returns a fault. The SoapHeader attribute above makes the value
            // held in the VaultAuthValue member go out as a header on this request. The same
            // binding also applies to BeginListTypes and ListTypesAsync, because they invoke by
            // this method's name.
            object[] results = this.Invoke("ListTypes", new object[0]);
            // The serializer has already built the MantisItemType objects from the wrapped reply
            // element, so this cast only re-types the reference found in slot 1.
            types = ((MantisLib.MantisItemType[])(results[1]));
            // A reply carrying value 2 and an empty type list yields {2, MantisItemType[0]}; the
            // method returns 2 and types is an empty array rather than null, as long as the
            // serializer produced an empty array for that slot.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListTypes(System.AsyncCallback callback, object asyncState) {
            // Same name string as the blocking call, so the request, namespaces and header are
            // identical. Only the waiting moves to EndListTypes.
            return this.BeginInvoke("ListTypes", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public int EndListTypes(System.IAsyncResult asyncResult, out MantisLib.MantisItemType[] types) {
            // The reply is unpacked with the same slot layout as ListTypes: return value in slot 0
            // and types in slot 1. Passing an IAsyncResult from a different Begin call makes
            // EndInvoke throw rather than return another operation's data.
            object[] results = this.EndInvoke(asyncResult);
            types = ((MantisLib.MantisItemType[])(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ListTypesAsync() {
            // Forwards with a null user state, like the other parameterless Async overloads here.
            this.ListTypesAsync(null);
        }
        
        /// <remarks/>
        public void ListTypesAsync(object userState) {
            // Lazy creation of the shared completion delegate for this operation; the field stays
            // set for the life of the instance.
            if ((this.ListTypesOperationCompleted == null)) {
                this.ListTypesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListTypesOperationCompleted);
            }
            // The empty argument array matches the zero-parameter signature of ListTypes.
            // Supplying any arguments would not line up with the request element the serializer
            // expects.
            this.InvokeAsync("ListTypes", new object[0], this.ListTypesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises the completion for ListTypesAsync only when ListTypesCompleted has a handler. With no handler
        /// attached, an error returned by the service goes unobserved.
        /// </summary>
        private void OnListTypesOperationCompleted(object arg) {
            if ((this.ListTypesCompleted != null)) {
                // This cast relies on the same InvokeAsync contract as the other completion
                // callbacks.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The whole Results array, including slot 0, goes to the event args, so the value
                // and the types list travel together to the handler.
                this.ListTypesCompleted(this, new ListTypesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListCustomLabels", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int ListCustomLabels(out MantisLib.MantisCustomLabel[] values) {
            // No inputs are sent. The VaultAuthValue header and the wrapped, literal document
            // style come from the two attributes above, which may be listed in either order
            // without effect.
            object[] results = this.Invoke("ListCustomLabels", new object[0]);
            // values takes slot 1 as a MantisCustomLabel array; a null slot stays null after the
            // cast.
            values = ((MantisLib.MantisCustomLabel[])(results[1]));
            // The int in slot 0 is the only signal of how the service handled the request, apart
            // from an exception for a SOAP fault.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListCustomLabels(System.AsyncCallback callback, object asyncState) {
            // Begins the same exchange as ListCustomLabels without blocking. The caller owns the
            // returned IAsyncResult and must pass it to EndListCustomLabels to get the labels.
            return this.BeginInvoke("ListCustomLabels", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public int EndListCustomLabels(System.IAsyncResult asyncResult, out MantisLib.MantisCustomLabel[] values) {
            // Any exception raised while the request was in flight is thrown here, not from
            // BeginListCustomLabels.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 1 again carries the label array, matching the blocking form so both paths yield
            // the same shape.
            values = ((MantisLib.MantisCustomLabel[])(results[1]));
            // Returns the same int the blocking call would have returned for the same reply.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ListCustomLabelsAsync() {
            // Null user state; see ListCustomLabelsAsync(object) for the path taken.
            this.ListCustomLabelsAsync(null);
        }
        
        /// <remarks/>
        public void ListCustomLabelsAsync(object userState) {
            // Created on first use and reused afterwards, so every ListCustomLabelsAsync call on
            // this instance completes through the same delegate.
            if ((this.ListCustomLabelsOperationCompleted == null)) {
                this.ListCustomLabelsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListCustomLabelsOperationCompleted);
            }
            // Returns before the reply arrives; the outcome is delivered only through
            // ListCustomLabelsCompleted.
            this.InvokeAsync("ListCustomLabels", new object[0], this.ListCustomLabelsOperationCompleted, userState);
        }
        
        private void OnListCustomLabelsOperationCompleted(object arg) {
            // The ListCustomLabelsAsync completion is forwarded only when ListCustomLabelsCompleted is not null.
            if ((this.ListCustomLabelsCompleted != null)) {
                // The argument is the InvokeCompletedEventArgs that InvokeAsync built for this
                // call.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raised with this proxy as sender, so one handler attached to several proxies can
                // tell them apart.
                this.ListCustomLabelsCompleted(this, new ListCustomLabelsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListSummaries", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ListSummaries(int pid, string summaryColumn, out MantisLib.MilestoneSummary[] summaries) {
            // The argument array must list pid before summaryColumn, matching this method's
            // parameter order, because the serializer maps array slots to the wrapped request's
            // child elements by position. Swapping them would fail the int or string cast during
            // serialization. A null summaryColumn is passed to the serializer unchanged.
            object[] results = this.Invoke("ListSummaries", new object[] {
                        pid,
                        summaryColumn});
            // summaries takes slot 1 as a MilestoneSummary array.
            summaries = ((MantisLib.MilestoneSummary[])(results[1]));
            // With pid 7, for example, a reply of value 0 and four summaries arrives as {0,
            // MilestoneSummary[4]}, giving a return of 0 and four entries in summaries.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListSummaries(int pid, string summaryColumn, System.AsyncCallback callback, object asyncState) {
            // The argument order is the same as in ListSummaries; the callback and state follow
            // the argument array and are not sent to the service.
            return this.BeginInvoke("ListSummaries", new object[] {
                        pid,
                        summaryColumn}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndListSummaries(System.IAsyncResult asyncResult, out MantisLib.MilestoneSummary[] summaries) {
            // EndInvoke throws here for any fault raised after BeginListSummaries returned.
            object[] results = this.EndInvoke(asyncResult);
            // Same slot 1 read as the blocking form.
            summaries = ((MantisLib.MilestoneSummary[])(results[1]));
            // Slot 0 is unboxed to int; any other type in that slot throws InvalidCastException.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ListSummariesAsync(int pid, string summaryColumn) {
            // Null user state is passed on; the request inputs are unchanged.
            this.ListSummariesAsync(pid, summaryColumn, null);
        }
        
        /// <remarks/>
        public void ListSummariesAsync(int pid, string summaryColumn, object userState) {
            // Lazy creation of the completion delegate field shared by all ListSummariesAsync
            // calls on this instance.
            if ((this.ListSummariesOperationCompleted == null)) {
                this.ListSummariesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListSummariesOperationCompleted);
            }
            // pid and summaryColumn are packed in the same order as the blocking call, and
            // userState is handed back unchanged in the completion args.
            this.InvokeAsync("ListSummaries", new object[] {
                        pid,
                        summaryColumn}, this.ListSummariesOperationCompleted, userState);
        }
        
        /// <summary>
        /// The ListSummariesAsync completion reaches ListSummariesCompleted only when a handler is attached. Results in
        /// the event args keeps index 0 for the status value and index 1 for the summaries.
        /// </summary>
        private void OnListSummariesOperationCompleted(object arg) {
            if ((this.ListSummariesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListSummariesCompleted(this, new ListSummariesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/GetOpenItemTags", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int GetOpenItemTags(int projID, bool bOrderFlatAlpha, int pageBy, [System.Xml.Serialization.XmlArrayItemAttribute("ArrayOfCloudItem")] [System.Xml.Serialization.XmlArrayItemAttribute(NestingLevel=1)] out MantisLib.CloudItem[][] cloudItems) {
            // The inputs go in the order projID, bOrderFlatAlpha, pageBy. The two XmlArrayItem
            // attributes on cloudItems shape the jagged reply: at the outer level, each inner
            // array is an element named ArrayOfCloudItem, and the NestingLevel=1 entry covers the
            // CloudItem elements inside each of those, with default settings.
            object[] results = this.Invoke("GetOpenItemTags", new object[] {
                        projID,
                        bOrderFlatAlpha,
                        pageBy});
            // The outer array groups the CloudItem arrays. A reply with two groups of 3 and 5 tags
            // gives cloudItems.Length 2, with inner lengths 3 and 5.
            cloudItems = ((MantisLib.CloudItem[][])(results[1]));
            // Slot 0 is the return value, as in every other int-returning operation in this class.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetOpenItemTags(int projID, bool bOrderFlatAlpha, int pageBy, System.AsyncCallback callback, object asyncState) {
            // The three inputs go in the same order as GetOpenItemTags. The nested-array naming
            // comes from that method's attributes, because the call is resolved by name.
            return this.BeginInvoke("GetOpenItemTags", new object[] {
                        projID,
                        bOrderFlatAlpha,
                        pageBy}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndGetOpenItemTags(System.IAsyncResult asyncResult, out MantisLib.CloudItem[][] cloudItems) {
            // Waits for and unpacks the reply started by BeginGetOpenItemTags; any failure of that
            // exchange is thrown here.
            object[] results = this.EndInvoke(asyncResult);
            // The jagged cast succeeds only because the serializer builds the reply with the
            // nesting declared on GetOpenItemTags.
            cloudItems = ((MantisLib.CloudItem[][])(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void GetOpenItemTagsAsync(int projID, bool bOrderFlatAlpha, int pageBy) {
            // Forwards all three inputs with a null user state.
            this.GetOpenItemTagsAsync(projID, bOrderFlatAlpha, pageBy, null);
        }
        
        /// <remarks/>
        public void GetOpenItemTagsAsync(int projID, bool bOrderFlatAlpha, int pageBy, object userState) {
            // The completion delegate is created once and then reused for every
            // GetOpenItemTagsAsync call.
            if ((this.GetOpenItemTagsOperationCompleted == null)) {
                this.GetOpenItemTagsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOpenItemTagsOperationCompleted);
            }
            // The inputs are packed in the blocking call's order, and the reply is delivered later
            // through GetOpenItemTagsCompleted.
            this.InvokeAsync("GetOpenItemTags", new object[] {
                        projID,
                        bOrderFlatAlpha,
                        pageBy}, this.GetOpenItemTagsOperationCompleted, userState);
        }
        
        /// <summary>
        /// The GetOpenItemTagsAsync completion is dropped when GetOpenItemTagsCompleted has no handler.
        /// </summary>
        private void OnGetOpenItemTagsOperationCompleted(object arg) {
            if ((this.GetOpenItemTagsCompleted != null)) {
                // The InvokeCompletedEventArgs built by InvokeAsync for this call.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The jagged tag arrays stay inside Results; this method does not inspect them.
                this.GetOpenItemTagsCompleted(this, new GetOpenItemTagsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListAtAGlance", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int ListAtAGlance(int pid, out MantisLib.MilestoneAaG[] ataglance) {
            // A single int input is wrapped in a one-element argument array.
            object[] results = this.Invoke("ListAtAGlance", new object[] {
                        pid});
            // ataglance takes slot 1 as a MilestoneAaG array.
            ataglance = ((MantisLib.MilestoneAaG[])(results[1]));
            // Slot 0 is unboxed to the int return; a null there throws NullReferenceException on
            // unboxing.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListAtAGlance(int pid, System.AsyncCallback callback, object asyncState) {
            // Same single-element argument array as ListAtAGlance.
            return this.BeginInvoke("ListAtAGlance", new object[] {
                        pid}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndListAtAGlance(System.IAsyncResult asyncResult, out MantisLib.MilestoneAaG[] ataglance) {
            // Any error from the exchange begun by BeginListAtAGlance surfaces here.
            object[] results = this.EndInvoke(asyncResult);
            // Slot layout matches the blocking form.
            ataglance = ((MantisLib.MilestoneAaG[])(results[1]));
            // Returns the same int the blocking form would return for this reply.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ListAtAGlanceAsync(int pid) {
            // Null user state is forwarded.
            this.ListAtAGlanceAsync(pid, null);
        }
        
        /// <remarks/>
        public void ListAtAGlanceAsync(int pid, object userState) {
            // The delegate field is filled on the first call and kept afterwards.
            if ((this.ListAtAGlanceOperationCompleted == null)) {
                this.ListAtAGlanceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListAtAGlanceOperationCompleted);
            }
            // pid is the only input sent; the outcome comes back through ListAtAGlanceCompleted.
            this.InvokeAsync("ListAtAGlance", new object[] {
                        pid}, this.ListAtAGlanceOperationCompleted, userState);
        }
        
        /// <summary>
        /// The ListAtAGlanceAsync completion is forwarded to ListAtAGlanceCompleted only when it is set.
        /// </summary>
        private void OnListAtAGlanceOperationCompleted(object arg) {
            if ((this.ListAtAGlanceCompleted != null)) {
                // The argument from InvokeAsync, cast to read its Results, Error, Cancelled and
                // UserState.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards the raw Results array together with the error, cancel flag and caller
                // state.
                this.ListAtAGlanceCompleted(this, new ListAtAGlanceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/IsItemIDValid", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsItemIDValid(int itemid) {
            // This operation has no out parameters, so the reply array has one slot. The bool is
            // its whole payload, and a SOAP fault arrives as an exception rather than as false.
            object[] results = this.Invoke("IsItemIDValid", new object[] {
                        itemid});
            // Unboxing slot 0 to bool throws if the reply slot holds anything else. For example,
            // {true} returns true.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginIsItemIDValid(int itemid, System.AsyncCallback callback, object asyncState) {
            // Same single-int argument array as IsItemIDValid.
            return this.BeginInvoke("IsItemIDValid", new object[] {
                        itemid}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndIsItemIDValid(System.IAsyncResult asyncResult) {
            // Faults from the call begun in BeginIsItemIDValid are thrown here.
            object[] results = this.EndInvoke(asyncResult);
            // Only slot 0 exists in this reply, so there is no out parameter to fill.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void IsItemIDValidAsync(int itemid) {
            // Null user state is forwarded.
            this.IsItemIDValidAsync(itemid, null);
        }
        
        /// <remarks/>
        public void IsItemIDValidAsync(int itemid, object userState) {
            // Created once per instance and reused for every IsItemIDValidAsync call.
            if ((this.IsItemIDValidOperationCompleted == null)) {
                this.IsItemIDValidOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsItemIDValidOperationCompleted);
            }
            // itemid is the only input sent.
            this.InvokeAsync("IsItemIDValid", new object[] {
                        itemid}, this.IsItemIDValidOperationCompleted, userState);
        }
        
        /// <summary>
        /// The IsItemIDValidAsync completion is raised through IsItemIDValidCompleted only when IsItemIDValidCompleted is not null. The
        /// bool is read from the event args, not from a status code.
        /// </summary>
        private void OnIsItemIDValidOperationCompleted(object arg) {
            if ((this.IsItemIDValidCompleted != null)) {
                // The argument from InvokeAsync, cast to read its fields.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The one-slot Results array is handed on whole.
                this.IsItemIDValidCompleted(this, new IsItemIDValidCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListItemForEdit", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ListItemForEdit(int itemid, out MantisLib.MantisItem item) {
            // One int input is sent; the reply carries an int and a single MantisItem rather than
            // an array.
            object[] results = this.Invoke("ListItemForEdit", new object[] {
                        itemid});
            // item takes slot 1; a null slot stays null, so callers should check item as well as
            // the return value.
            item = ((MantisLib.MantisItem)(results[1]));
            // Slot 0 is returned as the int result.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListItemForEdit(int itemid, System.AsyncCallback callback, object asyncState) {
            // Same single-int argument array as ListItemForEdit.
            return this.BeginInvoke("ListItemForEdit", new object[] {
                        itemid}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndListItemForEdit(System.IAsyncResult asyncResult, out MantisLib.MantisItem item) {
            // Rethrows any failure of the exchange begun by BeginListItemForEditAsync's
            // counterpart, BeginListItemForEdit.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 1 is cast to a single MantisItem, matching the blocking form.
            item = ((MantisLib.MantisItem)(results[1]));
            // Returns slot 0 unboxed to int.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ListItemForEditAsync(int itemid) {
            // Null user state is forwarded.
            this.ListItemForEditAsync(itemid, null);
        }
        
        /// <remarks/>
        public void ListItemForEditAsync(int itemid, object userState) {
            // The completion delegate is created on the first call and reused afterwards.
            if ((this.ListItemForEditOperationCompleted == null)) {
                this.ListItemForEditOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListItemForEditOperationCompleted);
            }
            // itemid is packed alone and the reply comes back through ListItemForEditCompleted.
            this.InvokeAsync("ListItemForEdit", new object[] {
                        itemid}, this.ListItemForEditOperationCompleted, userState);
        }
        
        /// <summary>
        /// The ListItemForEditAsync completion is forwarded to ListItemForEditCompleted only when it is set.
        /// </summary>
        private void OnListItemForEditOperationCompleted(object arg) {
            if ((this.ListItemForEditCompleted != null)) {
                // The argument from InvokeAsync for this call.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The single item stays inside Results for the handler to read.
                this.ListItemForEditCompleted(this, new ListItemForEditCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListItemFullDetails", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int ListItemFullDetails(int itemID, out MantisLib.MantisItemFullDetail mItem) {
            // The single input is named itemID here; the wrapped request element name comes from
            // this method's parameter name.
            object[] results = this.Invoke("ListItemFullDetails", new object[] {
                        itemID});
            // mItem takes slot 1 as one MantisItemFullDetail object.
            mItem = ((MantisLib.MantisItemFullDetail)(results[1]));
            // Slot 0 is the int result, as with the other single-item operation, ListItemForEdit.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListItemFullDetails(int itemID, System.AsyncCallback callback, object asyncState) {
            // Same single-int argument array as ListItemFullDetails.
            return this.BeginInvoke("ListItemFullDetails", new object[] {
                        itemID}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndListItemFullDetails(System.IAsyncResult asyncResult, out MantisLib.MantisItemFullDetail mItem) {
            // Failures of the exchange begun in BeginListItemFullDetails are thrown here.
            object[] results = this.EndInvoke(asyncResult);
            // Same slot 1 read as the blocking form.
            mItem = ((MantisLib.MantisItemFullDetail)(results[1]));
            // Slot 0 unboxed to int.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ListItemFullDetailsAsync(int itemID) {
            // Null user state is forwarded.
            this.ListItemFullDetailsAsync(itemID, null);
        }
        
        /// <remarks/>
        public void ListItemFullDetailsAsync(int itemID, object userState) {
            // Created once per instance and then reused.
            if ((this.ListItemFullDetailsOperationCompleted == null)) {
                this.ListItemFullDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListItemFullDetailsOperationCompleted);
            }
            // itemID is the only input; the outcome arrives through ListItemFullDetailsCompleted.
            this.InvokeAsync("ListItemFullDetails", new object[] {
                        itemID}, this.ListItemFullDetailsOperationCompleted, userState);
        }
        
        /// <summary>
        /// The ListItemFullDetailsAsync completion is forwarded to ListItemFullDetailsCompleted only when it is set.
        /// </summary>
        private void OnListItemFullDetailsOperationCompleted(object arg) {
            if ((this.ListItemFullDetailsCompleted != null)) {
                // The argument from InvokeAsync, cast to read its fields.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results is passed on as is.
                this.ListItemFullDetailsCompleted(this, new ListItemFullDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListOpenItems", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int ListOpenItems(int pid, bool bSendDetails, out MantisLib.MantisItemExpanded[] meiColl, out MantisLib.CloudColl clouds) {
            // The inputs are pid then bSendDetails; the reply has three slots because there are
            // two out parameters.
            object[] results = this.Invoke("ListOpenItems", new object[] {
                        pid,
                        bSendDetails});
            // meiColl takes slot 1, the first out parameter in declaration order.
            meiColl = ((MantisLib.MantisItemExpanded[])(results[1]));
            // clouds takes slot 2. A reply with value 0, five items and one cloud collection
            // arrives as {0, MantisItemExpanded[5], CloudColl}.
            clouds = ((MantisLib.CloudColl)(results[2]));
            // Slot 0 is returned last, after both out parameters are set, so a bad cast there
            // still leaves them assigned before the exception.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListOpenItems(int pid, bool bSendDetails, System.AsyncCallback callback, object asyncState) {
            // Same two-element argument array as ListOpenItems.
            return this.BeginInvoke("ListOpenItems", new object[] {
                        pid,
                        bSendDetails}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndListOpenItems(System.IAsyncResult asyncResult, out MantisLib.MantisItemExpanded[] meiColl, out MantisLib.CloudColl clouds) {
            // Any failure of the exchange begun by BeginListOpenItems is thrown here.
            object[] results = this.EndInvoke(asyncResult);
            // The slot order matches the blocking form: items in slot 1.
            meiColl = ((MantisLib.MantisItemExpanded[])(results[1]));
            // The cloud collection is read from slot 2.
            clouds = ((MantisLib.CloudColl)(results[2]));
            // Slot 0 unboxed to int.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ListOpenItemsAsync(int pid, bool bSendDetails) {
            // Null user state is forwarded.
            this.ListOpenItemsAsync(pid, bSendDetails, null);
        }
        
        /// <remarks/>
        public void ListOpenItemsAsync(int pid, bool bSendDetails, object userState) {
            // The delegate field is filled on the first call and reused afterwards.
            if ((this.ListOpenItemsOperationCompleted == null)) {
                this.ListOpenItemsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListOpenItemsOperationCompleted);
            }
            // pid and bSendDetails are packed in the blocking call's order.
            this.InvokeAsync("ListOpenItems", new object[] {
                        pid,
                        bSendDetails}, this.ListOpenItemsOperationCompleted, userState);
        }
        
        /// <summary>
        /// The ListOpenItemsAsync completion is forwarded to ListOpenItemsCompleted only when it is set.
        /// </summary>
        private void OnListOpenItemsOperationCompleted(object arg) {
            if ((this.ListOpenItemsCompleted != null)) {
                // The argument from InvokeAsync for this call.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The three-slot Results array is handed on whole.
                this.ListOpenItemsCompleted(this, new ListOpenItemsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListMyOpenItems", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int ListMyOpenItems(int pid, bool bSendDetails, out MantisLib.MantisItemExpanded[] meiColl, out MantisLib.CloudColl clouds) {
            // The request and reply have the same shape as ListOpenItems; only the operation name
            // string differs, so that string alone selects which service operation runs.
            object[] results = this.Invoke("ListMyOpenItems", new object[] {
                        pid,
                        bSendDetails});
            // Slot 1 again holds the expanded items.
            meiColl = ((MantisLib.MantisItemExpanded[])(results[1]));
            // Slot 2 holds the cloud collection.
            clouds = ((MantisLib.CloudColl)(results[2]));
            // Slot 0 is the int result.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListMyOpenItems(int pid, bool bSendDetails, System.AsyncCallback callback, object asyncState) {
            // Same two inputs and order as ListMyOpenItems.
            return this.BeginInvoke("ListMyOpenItems", new object[] {
                        pid,
                        bSendDetails}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndListMyOpenItems(System.IAsyncResult asyncResult, out MantisLib.MantisItemExpanded[] meiColl, out MantisLib.CloudColl clouds) {
            // Failures of the exchange begun by BeginListMyOpenItems are thrown here.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 1 is read as in the blocking form.
            meiColl = ((MantisLib.MantisItemExpanded[])(results[1]));
            // Slot 2 holds the cloud collection.
            clouds = ((MantisLib.CloudColl)(results[2]));
            // Slot 0 unboxed to int.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ListMyOpenItemsAsync(int pid, bool bSendDetails) {
            // Null user state is forwarded.
            this.ListMyOpenItemsAsync(pid, bSendDetails, null);
        }
        
        /// <remarks/>
        public void ListMyOpenItemsAsync(int pid, bool bSendDetails, object userState) {
            // Created once per instance and reused for later calls.
            if ((this.ListMyOpenItemsOperationCompleted == null)) {
                this.ListMyOpenItemsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListMyOpenItemsOperationCompleted);
            }
            // Packs the inputs as the blocking call does; the reply arrives through
            // ListMyOpenItemsCompleted.
            this.InvokeAsync("ListMyOpenItems", new object[] {
                        pid,
                        bSendDetails}, this.ListMyOpenItemsOperationCompleted, userState);
        }
        
        /// <summary>
        /// The ListMyOpenItemsAsync completion is forwarded to ListMyOpenItemsCompleted only when it is set.
        /// </summary>
        private void OnListMyOpenItemsOperationCompleted(object arg) {
            if ((this.ListMyOpenItemsCompleted != null)) {
                // The argument from InvokeAsync, cast to read its fields.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards Results with the error, cancel flag and user state.
                this.ListMyOpenItemsCompleted(this, new ListMyOpenItemsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListAttachmentInfo", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ListAttachmentInfo(int msgID, int attId, out MantisLib.MantisItemAttachmentFullDetail maifd) {
            // msgID goes before attId. Both are ints, so swapping them would still serialize and
            // would silently ask for a different attachment.
            object[] results = this.Invoke("ListAttachmentInfo", new object[] {
                        msgID,
                        attId});
            // maifd takes slot 1 as one MantisItemAttachmentFullDetail object.
            maifd = ((MantisLib.MantisItemAttachmentFullDetail)(results[1]));
            // Slot 0 is the int result.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListAttachmentInfo(int msgID, int attId, System.AsyncCallback callback, object asyncState) {
            // Same two-int argument array and order as ListAttachmentInfo.
            return this.BeginInvoke("ListAttachmentInfo", new object[] {
                        msgID,
                        attId}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndListAttachmentInfo(System.IAsyncResult asyncResult, out MantisLib.MantisItemAttachmentFullDetail maifd) {
            // Failures of the exchange begun by BeginListAttachmentInfo are thrown here.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 1 is read as in the blocking form.
            maifd = ((MantisLib.MantisItemAttachmentFullDetail)(results[1]));
            // Slot 0 unboxed to int.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ListAttachmentInfoAsync(int msgID, int attId) {
            // Null user state is forwarded with both ids.
            this.ListAttachmentInfoAsync(msgID, attId, null);
        }
        
        /// <remarks/>
        public void ListAttachmentInfoAsync(int msgID, int attId, object userState) {
            // The delegate field is created on the first call and reused afterwards.
            if ((this.ListAttachmentInfoOperationCompleted == null)) {
                this.ListAttachmentInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListAttachmentInfoOperationCompleted);
            }
            // The ids are packed in msgID, attId order.
            this.InvokeAsync("ListAttachmentInfo", new object[] {
                        msgID,
                        attId}, this.ListAttachmentInfoOperationCompleted, userState);
        }
        
        /// <summary>
        /// The ListAttachmentInfoAsync completion is forwarded to ListAttachmentInfoCompleted only when it is set.
        /// </summary>
        private void OnListAttachmentInfoOperationCompleted(object arg) {
            if ((this.ListAttachmentInfoCompleted != null)) {
                // The argument from InvokeAsync for this call.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results is passed on without inspection.
                this.ListAttachmentInfoCompleted(this, new ListAttachmentInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ListItemAudit", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int ListItemAudit(int itemid, out MantisLib.AuditTrail[] auditTrail) {
            // One int input is sent; the reply holds an int and an AuditTrail array.
            object[] results = this.Invoke("ListItemAudit", new object[] {
                        itemid});
            // auditTrail takes slot 1; a reply with three entries gives auditTrail.Length 3.
            auditTrail = ((MantisLib.AuditTrail[])(results[1]));
            // Slot 0 is the int result.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListItemAudit(int itemid, System.AsyncCallback callback, object asyncState) {
            // Same single-int argument array as ListItemAudit.
            return this.BeginInvoke("ListItemAudit", new object[] {
                        itemid}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndListItemAudit(System.IAsyncResult asyncResult, out MantisLib.AuditTrail[] auditTrail) {
            // Failures of the exchange begun by BeginListItemAudit are thrown here.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 1 is read as in the blocking form.
            auditTrail = ((MantisLib.AuditTrail[])(results[1]));
            // Slot 0 unboxed to int.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ListItemAuditAsync(int itemid) {
            // Null user state is forwarded.
            this.ListItemAuditAsync(itemid, null);
        }
        
        /// <remarks/>
        public void ListItemAuditAsync(int itemid, object userState) {
            // Created once per instance and reused afterwards.
            if ((this.ListItemAuditOperationCompleted == null)) {
                this.ListItemAuditOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListItemAuditOperationCompleted);
            }
            // itemid is the only input; the reply arrives through ListItemAuditCompleted.
            this.InvokeAsync("ListItemAudit", new object[] {
                        itemid}, this.ListItemAuditOperationCompleted, userState);
        }
        
        /// <summary>
        /// The ListItemAuditAsync completion is forwarded to ListItemAuditCompleted only when it is set.
        /// </summary>
        private void OnListItemAuditOperationCompleted(object arg) {
            if ((this.ListItemAuditCompleted != null)) {
                // The argument from InvokeAsync, cast to read its fields.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The audit array stays inside Results for the handler.
                this.ListItemAuditCompleted(this, new ListItemAuditCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/QueryItems", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        public int QueryItems(MantisLib.MantisItemQueryFilter qf, bool sendDetails, out MantisLib.MantisItemExpanded[] items, out MantisLib.CloudColl clouds) {
            // The filter object is serialized whole into the request, followed by sendDetails. A
            // null qf is handed to the serializer unchanged.
            object[] results = this.Invoke("QueryItems", new object[] {
                        qf,
                        sendDetails});
            // Slot 1 holds the matching expanded items, the same type ListOpenItems returns.
            items = ((MantisLib.MantisItemExpanded[])(results[1]));
            // Slot 2 holds the cloud collection, as in the other three-slot replies.
            clouds = ((MantisLib.CloudColl)(results[2]));
            // Slot 0 is returned as the int result after both out parameters are set.
            return ((int)(results[0]));
        }
    }
}

#pragma warning restore 1591
