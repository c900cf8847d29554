namespace VaultWebLib.DragnetService {
    
    
    /// <summary>
    /// Results of an asynchronous ListCategories call on the DragnetWebService proxy.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ListCategoriesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ListCategoriesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
        public MantisLib.MantisCategory[] mCategories {
            get {
                this.RaiseExceptionIfNecessary();
                return ((MantisLib.MantisCategory[])(this.results[1]));
            }
        }
    }
}
