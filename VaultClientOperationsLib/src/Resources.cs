using System.Reflection;
using System.Resources;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// The client library's text resources, looked up by key.
	/// </summary>
	public class Resources
	{
		/// <summary>
		/// The status bar texts shown while operations run ("Working", "Ready", ...).
		/// </summary>
		public static ResourceManager StatusBarMessages = new ResourceManager( "VaultClientOperationsLib.Resources.StatusBarMessages", Assembly.GetExecutingAssembly() );
	}
}
