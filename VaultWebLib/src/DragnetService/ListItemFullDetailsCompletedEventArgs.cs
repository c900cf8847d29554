namespace VaultWebLib.DragnetService {
    
    
    /// <summary>
    /// Results of an asynchronous ListItemFullDetails call on the DragnetWebService proxy.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ListItemFullDetailsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ListItemFullDetailsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
        
        /// <remarks/>
        public MantisLib.MantisItemFullDetail mItem {
            get {
                this.RaiseExceptionIfNecessary();
                return ((MantisLib.MantisItemFullDetail)(this.results[1]));
            }
        }
    }
}
