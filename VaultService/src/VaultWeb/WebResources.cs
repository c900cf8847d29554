/*
 * Exposes three shared ResourceManagers for the history, error and general web string tables, each
 * created once per AppDomain over resources embedded in the assembly that holds this class.
 */
using System.Web;
using System.Reflection;
using System.Resources;

namespace VaultService.VaultWeb
{
    public class WebResources
    {
        static public ResourceManager HistoryStrings = new ResourceManager("VaultService.VaultWeb.WebStringResources.HistoryExplorerStrings", Assembly.GetExecutingAssembly());
		static public ResourceManager WebErrors = new ResourceManager("VaultService.VaultWeb.WebStringResources.WebErrors", Assembly.GetExecutingAssembly());
		static public ResourceManager VaultWebStrings = new ResourceManager("VaultService.VaultWeb.WebStringResources.VaultWebStrings", Assembly.GetExecutingAssembly());
	}
}
