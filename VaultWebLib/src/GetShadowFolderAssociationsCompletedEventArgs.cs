namespace VaultWebLib {
    
    
    /// <summary>
    /// Results of an asynchronous GetShadowFolderAssociations call on the VaultShadowFolderService proxy.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetShadowFolderAssociationsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetShadowFolderAssociationsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
        public VaultShadowFolder.ShadowFolderAssociation[] associations {
            get {
                this.RaiseExceptionIfNecessary();
                return ((VaultShadowFolder.ShadowFolderAssociation[])(this.results[1]));
            }
        }
    }
}
