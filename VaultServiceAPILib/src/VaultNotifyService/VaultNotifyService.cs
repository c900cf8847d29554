namespace VaultServiceAPILib.VaultNotifyService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Client proxy of the notification plugin service (020's VaultNotifyService.asmx).
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="VaultPluginService", Namespace="http://www.dorlaren.com/schemas/vaultplugin")]
    public class VaultNotifyService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private const string strNamespace = "http://www.dorlaren.com/schemas/vaultplugin/";
        
        private System.Threading.SendOrPostCallback AuthenticateOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetServiceNameOperationCompleted;
        
        private System.Threading.SendOrPostCallback InvalidateNotificationTicketOperationCompleted;
        
        private System.Threading.SendOrPostCallback PluginTriggerEventOperationCompleted;
        
        /// <remarks/>
        public VaultNotifyService() {
            this.Url = "http://localhost/VaultNotifyService/VaultNotifyService.asmx";
        }
        
        /// <remarks/>
        public event AuthenticateCompletedEventHandler AuthenticateCompleted;
        
        /// <remarks/>
        public event GetServiceNameCompletedEventHandler GetServiceNameCompleted;
        
        /// <remarks/>
        public event InvalidateNotificationTicketCompletedEventHandler InvalidateNotificationTicketCompleted;
        
        /// <remarks/>
        public event PluginTriggerEventCompletedEventHandler PluginTriggerEventCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(strNamespace + "Authenticate", RequestNamespace=strNamespace, ResponseNamespace=strNamespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int Authenticate(System.Guid guidSecurityToken, string strClientUserHostAddress, int nUserID, string strVaultServiceSessionID, out string strAuthTicket, out int nAppNotifyEnabled) {
            object[] results = this.Invoke("Authenticate", new object[] {
                        guidSecurityToken,
                        strClientUserHostAddress,
                        nUserID,
                        strVaultServiceSessionID});
            strAuthTicket = ((string)(results[1]));
            nAppNotifyEnabled = ((int)(results[2]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void AuthenticateAsync(System.Guid guidSecurityToken, string strClientUserHostAddress, int nUserID, string strVaultServiceSessionID, object userState) {
            if ((this.AuthenticateOperationCompleted == null)) {
                this.AuthenticateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAuthenticateOperationCompleted);
            }
            this.InvokeAsync("Authenticate", new object[] {
                        guidSecurityToken,
                        strClientUserHostAddress,
                        nUserID,
                        strVaultServiceSessionID}, this.AuthenticateOperationCompleted, userState);
        }
        
        private void OnAuthenticateOperationCompleted(object arg) {
            if ((this.AuthenticateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AuthenticateCompleted(this, new AuthenticateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(strNamespace + "GetServiceName", RequestNamespace=strNamespace, ResponseNamespace=strNamespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetServiceName(System.Guid guidSecurityToken, out string strServiceName) {
            object[] results = this.Invoke("GetServiceName", new object[] {
                        guidSecurityToken});
            strServiceName = ((string)(results[1]));
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void GetServiceNameAsync(System.Guid guidSecurityToken, object userState) {
            if ((this.GetServiceNameOperationCompleted == null)) {
                this.GetServiceNameOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetServiceNameOperationCompleted);
            }
            this.InvokeAsync("GetServiceName", new object[] {
                        guidSecurityToken}, this.GetServiceNameOperationCompleted, userState);
        }
        
        private void OnGetServiceNameOperationCompleted(object arg) {
            if ((this.GetServiceNameCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetServiceNameCompleted(this, new GetServiceNameCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(strNamespace + "InvalidateNotificationTicket", RequestNamespace=strNamespace, ResponseNamespace=strNamespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int InvalidateNotificationTicket(System.Guid guidSecurityToken, string strVaultServiceSessionID) {
            object[] results = this.Invoke("InvalidateNotificationTicket", new object[] {
                        guidSecurityToken,
                        strVaultServiceSessionID});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void InvalidateNotificationTicketAsync(System.Guid guidSecurityToken, string strVaultServiceSessionID, object userState) {
            if ((this.InvalidateNotificationTicketOperationCompleted == null)) {
                this.InvalidateNotificationTicketOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInvalidateNotificationTicketOperationCompleted);
            }
            this.InvokeAsync("InvalidateNotificationTicket", new object[] {
                        guidSecurityToken,
                        strVaultServiceSessionID}, this.InvalidateNotificationTicketOperationCompleted, userState);
        }
        
        private void OnInvalidateNotificationTicketOperationCompleted(object arg) {
            if ((this.InvalidateNotificationTicketCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.InvalidateNotificationTicketCompleted(this, new InvalidateNotificationTicketCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(strNamespace + "PluginTriggerEvent", RequestNamespace=strNamespace, ResponseNamespace=strNamespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int PluginTriggerEvent(System.Guid guidSecurityToken, VaultLib.VaultTriggerEvent vte) {
            object[] results = this.Invoke("PluginTriggerEvent", new object[] {
                        guidSecurityToken,
                        vte});
            return ((int)(results[0]));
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
