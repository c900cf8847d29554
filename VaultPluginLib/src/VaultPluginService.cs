namespace VaultPluginLib {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="VaultPluginServiceSoap", Namespace="http://www.dorlaren.com/schemas/vaultplugin/")]
    public class VaultPluginService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback PluginTriggerEventOperationCompleted;
        
        /// <remarks/>
        public VaultPluginService() {
            this.Url = "http://localhost/vaultplugin/vaultplugin.asmx";
        }
        
        /// <remarks/>
        public event PluginTriggerEventCompletedEventHandler PluginTriggerEventCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vaultplugin/PluginTriggerEvent", RequestNamespace="http://www.dorlaren.com/schemas/vaultplugin/", ResponseNamespace="http://www.dorlaren.com/schemas/vaultplugin/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int PluginTriggerEvent(System.Guid guidSecurityToken, VaultLib.VaultTriggerEvent vte) {
            object[] results = this.Invoke("PluginTriggerEvent", new object[] {
                        guidSecurityToken,
                        vte});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginPluginTriggerEvent(System.Guid guidSecurityToken, VaultLib.VaultTriggerEvent vte, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("PluginTriggerEvent", new object[] {
                        guidSecurityToken,
                        vte}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndPluginTriggerEvent(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void PluginTriggerEventAsync(System.Guid guidSecurityToken, VaultLib.VaultTriggerEvent vte) {
            this.PluginTriggerEventAsync(guidSecurityToken, vte, null);
        }
        
        /// <remarks/>
        public void PluginTriggerEventAsync(System.Guid guidSecurityToken, VaultLib.VaultTriggerEvent vte, object userState) {
            if ((this.PluginTriggerEventOperationCompleted == null)) {
                this.PluginTriggerEventOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPluginTriggerEventOperationCompleted);
            }
            this.InvokeAsync("PluginTriggerEvent", new object[] {
                        guidSecurityToken,
                        vte}, this.PluginTriggerEventOperationCompleted, userState);
        }
        
        private void OnPluginTriggerEventOperationCompleted(object arg) {
            if ((this.PluginTriggerEventCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PluginTriggerEventCompleted(this, new PluginTriggerEventCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PluginTriggerEventCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        internal PluginTriggerEventCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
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
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void PluginTriggerEventCompletedEventHandler(object sender, PluginTriggerEventCompletedEventArgs e);
}
