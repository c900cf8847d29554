/*
 * Shares two static ResourceManager instances that look up dialog and menu strings embedded in the
 * running assembly.
 */
using System.Resources;
using System.Reflection;

namespace VaultGUIClient
{
	/// <summary>
	/// Static global accessors for string resources.
	/// </summary>
	public class Resources
	{
		/// <summary>
		/// The base name must match the embedded resource's full name, or string lookups throw
		/// MissingManifestResourceException.
		/// </summary>
		public static ResourceManager DialogStrings = new ResourceManager("VaultGUIClient.Resources.DialogStrings", Assembly.GetExecutingAssembly());
		public static ResourceManager MenuStrings = new ResourceManager("VaultGUIClient.Resources.MenuStrings", Assembly.GetExecutingAssembly());
	}
}
