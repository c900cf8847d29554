namespace VaultPluginClientLib.VaultIndexService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;


    /// <summary>
    /// Client proxy of the find-in-files plugin service (019's VaultIndexService.asmx); the namespace
    /// is the one that service declares.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="VaultPluginService", Namespace="http://www.sourcegear.com/schemas/vaultplugin")]
    public class VaultIndexService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        private const string strNamespace = "http://www.sourcegear.com/schemas/vaultplugin/";

        /// <remarks/>
        public VaultIndexService() {
            this.Url = "http://localhost/VaultIndexService/VaultIndexService.asmx";
        }

        /// <summary>
        /// Changes the find-in-files state of the given repositories; returns the service's status code.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(strNamespace + "ChangeRepositoryIndexState", RequestNamespace=strNamespace, ResponseNamespace=strNamespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ChangeRepositoryIndexState(System.Guid guidSecurityToken, RepositoryIndexStateChange[] arItems) {
            object[] results = this.Invoke("ChangeRepositoryIndexState", new object[] {
                        guidSecurityToken,
                        arItems});
            return ((int)(results[0]));
        }
    }
}
