using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using Xunit;

/// <summary>
/// The server's event dispatcher (VaultServiceBase) calls every plugin through VaultPluginLib.VaultPluginService: the service must
/// read its request in that XML namespace.
/// </summary>
public class PluginNamespaceTests
{
	[Fact]
	public void TheServiceTakesPluginTriggerEventInTheDispatchersNamespace()
	{
		SoapDocumentMethodAttribute call = (SoapDocumentMethodAttribute)Attribute.GetCustomAttribute(
			typeof(VaultPluginLib.VaultPluginService).GetMethod("PluginTriggerEvent"), typeof(SoapDocumentMethodAttribute));
		WebServiceAttribute service = (WebServiceAttribute)Attribute.GetCustomAttribute(typeof(VaultNotifyService.VaultNotifyService), typeof(WebServiceAttribute));
		Assert.Equal(call.RequestNamespace, service.Namespace);
	}
}
