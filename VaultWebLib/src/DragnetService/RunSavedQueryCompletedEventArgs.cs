namespace VaultWebLib.DragnetService {
    
    
    /// <summary>
    /// Results of an asynchronous RunSavedQuery call on the DragnetWebService proxy.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RunSavedQueryCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal RunSavedQueryCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
        public MantisLib.SavedQuery sq {
            get {
                this.RaiseExceptionIfNecessary();
                return ((MantisLib.SavedQuery)(this.results[1]));
            }
        }
        
        /// <remarks/>
        public MantisLib.MantisItemExpanded[] items {
            get {
                this.RaiseExceptionIfNecessary();
                return ((MantisLib.MantisItemExpanded[])(this.results[2]));
            }
        }
        
        /// <remarks/>
        public MantisLib.CloudColl clouds {
            get {
                this.RaiseExceptionIfNecessary();
                return ((MantisLib.CloudColl)(this.results[3]));
            }
        }
    }
}
