namespace VaultWebLib {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using VaultShadowFolder;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="VaultShadowFolderServiceSoap", Namespace="http://www.dorlaren.com/schemas/vaultplugin/")]
    public partial class VaultShadowFolderService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback AddShadowFolderAssociationOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateConfigSettingsOperationCompleted;
        
        private System.Threading.SendOrPostCallback RemoveShadowFolderAssociationOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetShadowFolderAssociationsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetShadowFolderLoginOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateWorkingFolderAssociationsOperationCompleted;
        
        private System.Threading.SendOrPostCallback TestServerConnectionOperationCompleted;
        
        private System.Threading.SendOrPostCallback PluginTriggerEventOperationCompleted;
        
        /// <remarks/>
        public VaultShadowFolderService() {
            this.Url = "http://localhost/VaultShadowFolder/VaultShadowFolderService.asmx";
        }

        /// <remarks/>
        public event AddShadowFolderAssociationCompletedEventHandler AddShadowFolderAssociationCompleted;
        
        /// <remarks/>
        public event UpdateConfigSettingsCompletedEventHandler UpdateConfigSettingsCompleted;
        
        /// <remarks/>
        public event RemoveShadowFolderAssociationCompletedEventHandler RemoveShadowFolderAssociationCompleted;
        
        /// <remarks/>
        public event GetShadowFolderAssociationsCompletedEventHandler GetShadowFolderAssociationsCompleted;
        
        /// <remarks/>
        public event GetShadowFolderLoginCompletedEventHandler GetShadowFolderLoginCompleted;
        
        /// <remarks/>
        public event UpdateWorkingFolderAssociationsCompletedEventHandler UpdateWorkingFolderAssociationsCompleted;
        
        /// <remarks/>
        public event TestServerConnectionCompletedEventHandler TestServerConnectionCompleted;
        
        /// <remarks/>
        public event PluginTriggerEventCompletedEventHandler PluginTriggerEventCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vaultplugin/AddShadowFolderAssociation", RequestNamespace="http://www.dorlaren.com/schemas/vaultplugin/", ResponseNamespace="http://www.dorlaren.com/schemas/vaultplugin/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddShadowFolderAssociation(System.Guid guidSecurityToken, int repID, string repPath, string localPath, bool readOnly, bool synchRepository, int fileDateOption) {
            object[] results = this.Invoke("AddShadowFolderAssociation", new object[] {
                        guidSecurityToken,
                        repID,
                        repPath,
                        localPath,
                        readOnly,
                        synchRepository,
                        fileDateOption});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAddShadowFolderAssociation(System.Guid guidSecurityToken, int repID, string repPath, string localPath, bool readOnly, bool synchRepository, int fileDateOption, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AddShadowFolderAssociation", new object[] {
                        guidSecurityToken,
                        repID,
                        repPath,
                        localPath,
                        readOnly,
                        synchRepository,
                        fileDateOption}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndAddShadowFolderAssociation(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void AddShadowFolderAssociationAsync(System.Guid guidSecurityToken, int repID, string repPath, string localPath, bool readOnly, bool synchRepository, int fileDateOption) {
            this.AddShadowFolderAssociationAsync(guidSecurityToken, repID, repPath, localPath, readOnly, synchRepository, fileDateOption, null);
        }
        
        /// <remarks/>
        public void AddShadowFolderAssociationAsync(System.Guid guidSecurityToken, int repID, string repPath, string localPath, bool readOnly, bool synchRepository, int fileDateOption, object userState) {
            if ((this.AddShadowFolderAssociationOperationCompleted == null)) {
                this.AddShadowFolderAssociationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddShadowFolderAssociationOperationCompleted);
            }
            this.InvokeAsync("AddShadowFolderAssociation", new object[] {
                        guidSecurityToken,
                        repID,
                        repPath,
                        localPath,
                        readOnly,
                        synchRepository,
                        fileDateOption}, this.AddShadowFolderAssociationOperationCompleted, userState);
        }
        
        private void OnAddShadowFolderAssociationOperationCompleted(object arg) {
            if ((this.AddShadowFolderAssociationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddShadowFolderAssociationCompleted(this, new AddShadowFolderAssociationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vaultplugin/UpdateConfigSettings", RequestNamespace="http://www.dorlaren.com/schemas/vaultplugin/", ResponseNamespace="http://www.dorlaren.com/schemas/vaultplugin/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int UpdateConfigSettings(System.Guid guidSecurityToken, string login, string password, string vaultserverurl) {
            object[] results = this.Invoke("UpdateConfigSettings", new object[] {
                        guidSecurityToken,
                        login,
                        password,
                        vaultserverurl});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUpdateConfigSettings(System.Guid guidSecurityToken, string login, string password, string vaultserverurl, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpdateConfigSettings", new object[] {
                        guidSecurityToken,
                        login,
                        password,
                        vaultserverurl}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndUpdateConfigSettings(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void UpdateConfigSettingsAsync(System.Guid guidSecurityToken, string login, string password, string vaultserverurl) {
            this.UpdateConfigSettingsAsync(guidSecurityToken, login, password, vaultserverurl, null);
        }
        
        /// <remarks/>
        public void UpdateConfigSettingsAsync(System.Guid guidSecurityToken, string login, string password, string vaultserverurl, object userState) {
            if ((this.UpdateConfigSettingsOperationCompleted == null)) {
                this.UpdateConfigSettingsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateConfigSettingsOperationCompleted);
            }
            this.InvokeAsync("UpdateConfigSettings", new object[] {
                        guidSecurityToken,
                        login,
                        password,
                        vaultserverurl}, this.UpdateConfigSettingsOperationCompleted, userState);
        }
        
        private void OnUpdateConfigSettingsOperationCompleted(object arg) {
            if ((this.UpdateConfigSettingsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateConfigSettingsCompleted(this, new UpdateConfigSettingsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vaultplugin/RemoveShadowFolderAssociation", RequestNamespace="http://www.dorlaren.com/schemas/vaultplugin/", ResponseNamespace="http://www.dorlaren.com/schemas/vaultplugin/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int RemoveShadowFolderAssociation(System.Guid guidSecurityToken, int repID, ShadowFolderAssociation association) {
            object[] results = this.Invoke("RemoveShadowFolderAssociation", new object[] {
                        guidSecurityToken,
                        repID,
                        association});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRemoveShadowFolderAssociation(System.Guid guidSecurityToken, int repID, ShadowFolderAssociation association, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RemoveShadowFolderAssociation", new object[] {
                        guidSecurityToken,
                        repID,
                        association}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndRemoveShadowFolderAssociation(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void RemoveShadowFolderAssociationAsync(System.Guid guidSecurityToken, int repID, ShadowFolderAssociation association) {
            this.RemoveShadowFolderAssociationAsync(guidSecurityToken, repID, association, null);
        }
        
        /// <remarks/>
        public void RemoveShadowFolderAssociationAsync(System.Guid guidSecurityToken, int repID, ShadowFolderAssociation association, object userState) {
            if ((this.RemoveShadowFolderAssociationOperationCompleted == null)) {
                this.RemoveShadowFolderAssociationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRemoveShadowFolderAssociationOperationCompleted);
            }
            this.InvokeAsync("RemoveShadowFolderAssociation", new object[] {
                        guidSecurityToken,
                        repID,
                        association}, this.RemoveShadowFolderAssociationOperationCompleted, userState);
        }
        
        private void OnRemoveShadowFolderAssociationOperationCompleted(object arg) {
            if ((this.RemoveShadowFolderAssociationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RemoveShadowFolderAssociationCompleted(this, new RemoveShadowFolderAssociationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vaultplugin/GetShadowFolderAssociations", RequestNamespace="http://www.dorlaren.com/schemas/vaultplugin/", ResponseNamespace="http://www.dorlaren.com/schemas/vaultplugin/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetShadowFolderAssociations(System.Guid guidSecurityToken, int repID, out ShadowFolderAssociation[] associations) {
            object[] results = this.Invoke("GetShadowFolderAssociations", new object[] {
                        guidSecurityToken,
                        repID});
            associations = ((ShadowFolderAssociation[])(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetShadowFolderAssociations(System.Guid guidSecurityToken, int repID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetShadowFolderAssociations", new object[] {
                        guidSecurityToken,
                        repID}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndGetShadowFolderAssociations(System.IAsyncResult asyncResult, out ShadowFolderAssociation[] associations) {
            object[] results = this.EndInvoke(asyncResult);
            associations = ((ShadowFolderAssociation[])(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void GetShadowFolderAssociationsAsync(System.Guid guidSecurityToken, int repID) {
            this.GetShadowFolderAssociationsAsync(guidSecurityToken, repID, null);
        }
        
        /// <remarks/>
        public void GetShadowFolderAssociationsAsync(System.Guid guidSecurityToken, int repID, object userState) {
            if ((this.GetShadowFolderAssociationsOperationCompleted == null)) {
                this.GetShadowFolderAssociationsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetShadowFolderAssociationsOperationCompleted);
            }
            this.InvokeAsync("GetShadowFolderAssociations", new object[] {
                        guidSecurityToken,
                        repID}, this.GetShadowFolderAssociationsOperationCompleted, userState);
        }
        
        private void OnGetShadowFolderAssociationsOperationCompleted(object arg) {
            if ((this.GetShadowFolderAssociationsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetShadowFolderAssociationsCompleted(this, new GetShadowFolderAssociationsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vaultplugin/GetShadowFolderLogin", RequestNamespace="http://www.dorlaren.com/schemas/vaultplugin/", ResponseNamespace="http://www.dorlaren.com/schemas/vaultplugin/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetShadowFolderLogin(System.Guid guidSecurityToken) {
            object[] results = this.Invoke("GetShadowFolderLogin", new object[] {
                        guidSecurityToken});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetShadowFolderLogin(System.Guid guidSecurityToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetShadowFolderLogin", new object[] {
                        guidSecurityToken}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGetShadowFolderLogin(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetShadowFolderLoginAsync(System.Guid guidSecurityToken) {
            this.GetShadowFolderLoginAsync(guidSecurityToken, null);
        }
        
        /// <remarks/>
        public void GetShadowFolderLoginAsync(System.Guid guidSecurityToken, object userState) {
            if ((this.GetShadowFolderLoginOperationCompleted == null)) {
                this.GetShadowFolderLoginOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetShadowFolderLoginOperationCompleted);
            }
            this.InvokeAsync("GetShadowFolderLogin", new object[] {
                        guidSecurityToken}, this.GetShadowFolderLoginOperationCompleted, userState);
        }
        
        private void OnGetShadowFolderLoginOperationCompleted(object arg) {
            if ((this.GetShadowFolderLoginCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetShadowFolderLoginCompleted(this, new GetShadowFolderLoginCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vaultplugin/UpdateWorkingFolderAssociations", RequestNamespace="http://www.dorlaren.com/schemas/vaultplugin/", ResponseNamespace="http://www.dorlaren.com/schemas/vaultplugin/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int UpdateWorkingFolderAssociations(System.Guid guidSecurityToken, ShadowFolderAssociation sfa) {
            object[] results = this.Invoke("UpdateWorkingFolderAssociations", new object[] {
                        guidSecurityToken,
                        sfa});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUpdateWorkingFolderAssociations(System.Guid guidSecurityToken, ShadowFolderAssociation sfa, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpdateWorkingFolderAssociations", new object[] {
                        guidSecurityToken,
                        sfa}, callback, asyncState);
        }
        
        /// <remarks/>
        public int EndUpdateWorkingFolderAssociations(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void UpdateWorkingFolderAssociationsAsync(System.Guid guidSecurityToken, ShadowFolderAssociation sfa) {
            this.UpdateWorkingFolderAssociationsAsync(guidSecurityToken, sfa, null);
        }
        
        /// <remarks/>
        public void UpdateWorkingFolderAssociationsAsync(System.Guid guidSecurityToken, ShadowFolderAssociation sfa, object userState) {
            if ((this.UpdateWorkingFolderAssociationsOperationCompleted == null)) {
                this.UpdateWorkingFolderAssociationsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateWorkingFolderAssociationsOperationCompleted);
            }
            this.InvokeAsync("UpdateWorkingFolderAssociations", new object[] {
                        guidSecurityToken,
                        sfa}, this.UpdateWorkingFolderAssociationsOperationCompleted, userState);
        }
        
        private void OnUpdateWorkingFolderAssociationsOperationCompleted(object arg) {
            if ((this.UpdateWorkingFolderAssociationsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateWorkingFolderAssociationsCompleted(this, new UpdateWorkingFolderAssociationsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.dorlaren.com/schemas/vaultplugin/TestServerConnection", RequestNamespace="http://www.dorlaren.com/schemas/vaultplugin/", ResponseNamespace="http://www.dorlaren.com/schemas/vaultplugin/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool TestServerConnection(System.Guid guidSecurityToken) {
            object[] results = this.Invoke("TestServerConnection", new object[] {
                        guidSecurityToken});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginTestServerConnection(System.Guid guidSecurityToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("TestServerConnection", new object[] {
                        guidSecurityToken}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndTestServerConnection(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void TestServerConnectionAsync(System.Guid guidSecurityToken) {
            this.TestServerConnectionAsync(guidSecurityToken, null);
        }
        
        /// <remarks/>
        public void TestServerConnectionAsync(System.Guid guidSecurityToken, object userState) {
            if ((this.TestServerConnectionOperationCompleted == null)) {
                this.TestServerConnectionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTestServerConnectionOperationCompleted);
            }
            this.InvokeAsync("TestServerConnection", new object[] {
                        guidSecurityToken}, this.TestServerConnectionOperationCompleted, userState);
        }
        
        private void OnTestServerConnectionOperationCompleted(object arg) {
            if ((this.TestServerConnectionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TestServerConnectionCompleted(this, new TestServerConnectionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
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
}
