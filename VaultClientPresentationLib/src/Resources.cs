/*
 * Exposes three ResourceManager instances over resources embedded in this assembly. Each is built
 * once, when the class is first used, and looks up localized strings by its base name.
 */
using System.Reflection;
using System.Resources;

namespace VaultClientPresentationLib
{
	public class Resources
	{
        public static ResourceManager DialogStrings = new ResourceManager("VaultClientPresentationLib.Resources.DialogStrings", Assembly.GetExecutingAssembly());
        public static ResourceManager Strings = new ResourceManager("VaultClientPresentationLib.Resources.Strings", Assembly.GetExecutingAssembly());
        public static ResourceManager IDEStrings = new ResourceManager("VaultClientPresentationLib.Resources.IDEComMessages.IDE", Assembly.GetExecutingAssembly());
		public Resources()
		{
		}
	}
}
