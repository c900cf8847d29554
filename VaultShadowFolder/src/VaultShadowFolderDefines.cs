/*
 * Names the application-state keys for the cached request path, the manager and debugging.
 */
namespace VaultShadowFolder
{
	public class VaultShadowFolderDefines
	{
		public const string RequestPathInfo = "requestpathinfo";
		public const string ShadowFolderManager = "ShadowFolderManager";
		public const string SHADOWFOLDERDEBUG = "shadowfolderdebug";
	}
}
