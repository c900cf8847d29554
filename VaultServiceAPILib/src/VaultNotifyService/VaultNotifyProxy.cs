namespace VaultServiceAPILib.VaultNotifyService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void AuthenticateCompletedEventHandler(object sender, AuthenticateCompletedEventArgs e);
    
    /// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void GetServiceNameCompletedEventHandler(object sender, GetServiceNameCompletedEventArgs e);
    
    /// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void InvalidateNotificationTicketCompletedEventHandler(object sender, InvalidateNotificationTicketCompletedEventArgs e);
    
    /// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void RetrieveNotificationsCompletedEventHandler(object sender, RetrieveNotificationsCompletedEventArgs e);
    
    /// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    public delegate void PluginTriggerEventCompletedEventHandler(object sender, PluginTriggerEventCompletedEventArgs e);
}
