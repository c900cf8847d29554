/*
 * Wraps four project calls of the SOAP service (read by ID, change, add and delete), each offered
 * in three calling styles on the same instance. The blocking form packs its arguments into an
 * object array and passes it to Invoke, which sends them with the VaultAuthValue header and
 * returns the reply as an object array. In that array index 0 is always the status int, and for
 * GetProject index 1 is the project. The Begin/End pair splits the same call around an
 * IAsyncResult. The Async form hands the call to InvokeAsync with a per-operation completion
 * delegate, which later raises the matching Completed event declared in
 * DragnetWebService.QueriesAndLogin.cs.
 */
namespace VaultWebLib.DragnetService {
    
    
    /// <summary>
    /// The project operations of the work item tracking web service: read, add, change and delete a project.
    /// </summary>
    public partial class DragnetWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Reads project nPID into mProject; returns the service's status code (0 on success).
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/GetProject", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetProject(int nPID, out MantisLib.MantisProject mProject) {
            // Invoke blocks the calling thread until the reply has been read. A SOAP fault or a
            // transport failure is thrown from here as an exception, so in those cases no status
            // code is returned at all.
            object[] results = this.Invoke("GetProject", new object[] {
                        nPID});
            // The project sits at index 1 because it is the only out parameter. For a reply with
            // status 3 and a project, results is {3, project}, and mProject gets the second
            // element.
            mProject = ((MantisLib.MantisProject)(results[1]));
            // The status is unboxed after mProject is set, so the out parameter is always assigned
            // before a normal return.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetProject(int nPID, System.AsyncCallback callback, object asyncState) {
            // Nothing is sent for mProject. The caller keeps the returned IAsyncResult and passes
            // it to EndGetProject to obtain both the status and the project.
            return this.BeginInvoke("GetProject", new object[] {
                        nPID}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndGetProject(System.IAsyncResult asyncResult, out MantisLib.MantisProject mProject) {
            // EndInvoke waits if the call is still running and throws whatever error the call met.
            // The casts below therefore only run on a finished reply.
            object[] results = this.EndInvoke(asyncResult);
            mProject = ((MantisLib.MantisProject)(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void GetProjectAsync(int nPID) {
            // Uses a null userState; the overload below does the work.
            this.GetProjectAsync(nPID, null);
        }
        
        /// <remarks/>
        public void GetProjectAsync(int nPID, object userState) {
            // The SendOrPostCallback is built once per instance and kept in
            // GetProjectOperationCompleted, so every later asynchronous GetProject reuses it.
            if ((this.GetProjectOperationCompleted == null)) {
                this.GetProjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetProjectOperationCompleted);
            }
            // InvokeAsync returns at once. Failures do not surface as exceptions here; they arrive
            // later in the Error property of the completion arguments.
            this.InvokeAsync("GetProject", new object[] {
                        nPID}, this.GetProjectOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs as the completion callback. arg is the InvokeCompletedEventArgs produced by
        /// InvokeAsync, carrying the result array, error, cancel flag and userState.
        /// </summary>
        private void OnGetProjectOperationCompleted(object arg) {
            // GetProjectCompleted is a field-like event, so inside the class it can be tested for
            // null directly. When no handler is attached, the outcome is discarded.
            if ((this.GetProjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The raw result array is forwarded unchanged, so the event arguments see the same
                // layout as the blocking form: status at 0, project at 1.
                this.GetProjectCompleted(this, new GetProjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Saves the changed project mProject (found by its ID); returns the service's status code.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/ModifyProject", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ModifyProject(MantisLib.MantisProject mProject) {
            // mProject is serialized whole as the only argument. It is not a ref parameter, so any
            // change the service makes is not written back into the caller's object.
            object[] results = this.Invoke("ModifyProject", new object[] {
                        mProject});
            // Only the status at index 0 exists in this reply.
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginModifyProject(MantisLib.MantisProject mProject, System.AsyncCallback callback, object asyncState) {
            // The project is serialized for the request here. The status is obtained later from
            // EndModifyProject.
            return this.BeginInvoke("ModifyProject", new object[] {
                        mProject}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndModifyProject(System.IAsyncResult asyncResult) {
            // Reads only the status. Errors from the call are thrown by EndInvoke before this
            // line.
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void ModifyProjectAsync(MantisLib.MantisProject mProject) {
            this.ModifyProjectAsync(mProject, null);
        }
        
        /// <remarks/>
        public void ModifyProjectAsync(MantisLib.MantisProject mProject, object userState) {
            // Same lazily created completion delegate as GetProject, stored in
            // ModifyProjectOperationCompleted.
            if ((this.ModifyProjectOperationCompleted == null)) {
                this.ModifyProjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnModifyProjectOperationCompleted);
            }
            this.InvokeAsync("ModifyProject", new object[] {
                        mProject}, this.ModifyProjectOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises ModifyProjectCompleted when at least one handler is attached, forwarding the
        /// reply, error, cancel flag and userState.
        /// </summary>
        private void OnModifyProjectOperationCompleted(object arg) {
            if ((this.ModifyProjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ModifyProjectCompleted(this, new ModifyProjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Adds the new project mProject; returns the service's status code.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/AddProject", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddProject(MantisLib.MantisProject mProject) {
            // mProject travels the same way as in ModifyProject and only the status comes back, so
            // no value assigned by the service is copied into mProject.
            object[] results = this.Invoke("AddProject", new object[] {
                        mProject});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddProject(MantisLib.MantisProject mProject, System.AsyncCallback callback, object asyncState) {
            // The request is sent with the project. The callback receives the IAsyncResult that
            // EndAddProject needs.
            return this.BeginInvoke("AddProject", new object[] {
                        mProject}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndAddProject(System.IAsyncResult asyncResult) {
            // Returns the status from index 0 of the finished reply.
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void AddProjectAsync(MantisLib.MantisProject mProject) {
            this.AddProjectAsync(mProject, null);
        }
        
        /// <remarks/>
        public void AddProjectAsync(MantisLib.MantisProject mProject, object userState) {
            // Lazily creates and then reuses the delegate held in AddProjectOperationCompleted.
            if ((this.AddProjectOperationCompleted == null)) {
                this.AddProjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddProjectOperationCompleted);
            }
            this.InvokeAsync("AddProject", new object[] {
                        mProject}, this.AddProjectOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises AddProjectCompleted only when a handler is attached; otherwise the outcome,
        /// including any error, goes unseen.
        /// </summary>
        private void OnAddProjectOperationCompleted(object arg) {
            if ((this.AddProjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddProjectCompleted(this, new AddProjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Deletes project nPID with its items; returns the service's status code.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("VaultAuthValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/dragnet/DeleteProject", RequestNamespace="http://www.dorlaren.com/schemas/dragnet", ResponseNamespace="http://www.dorlaren.com/schemas/dragnet", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int DeleteProject(int nPID) {
            // Only the ID is sent, and the reply carries just the status at index 0.
            object[] results = this.Invoke("DeleteProject", new object[] {
                        nPID});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDeleteProject(int nPID, System.AsyncCallback callback, object asyncState) {
            // Sends the ID; the status is read later through EndDeleteProject.
            return this.BeginInvoke("DeleteProject", new object[] {
                        nPID}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndDeleteProject(System.IAsyncResult asyncResult) {
            // Waits for the call if needed and rethrows its error before the status is unboxed.
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void DeleteProjectAsync(int nPID) {
            this.DeleteProjectAsync(nPID, null);
        }
        
        /// <remarks/>
        public void DeleteProjectAsync(int nPID, object userState) {
            // Shares the delegate in DeleteProjectOperationCompleted across all asynchronous
            // DeleteProject calls on this instance; userState is what separates them.
            if ((this.DeleteProjectOperationCompleted == null)) {
                this.DeleteProjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteProjectOperationCompleted);
            }
            this.InvokeAsync("DeleteProject", new object[] {
                        nPID}, this.DeleteProjectOperationCompleted, userState);
        }
        
        /// <summary>
        /// Forwards the outcome to DeleteProjectCompleted handlers, with the status at index 0 of
        /// Results.
        /// </summary>
        private void OnDeleteProjectOperationCompleted(object arg) {
            if ((this.DeleteProjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteProjectCompleted(this, new DeleteProjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}
