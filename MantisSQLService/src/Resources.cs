using System.Resources;
using System.Reflection;

namespace MantisSQLService
{
	/// <summary>
	/// Stores the ErrorStrings (messages of MantisKeywordParser) enclosed in a <see cref="ResourceManager"/>.
	/// </summary>
	public sealed class Resources
	{
		private Resources() { }

		/// <summary>
		/// ResourceManager holding error strings. Strings might require localization.
		/// </summary>
		public static ResourceManager ErrorStrings = new ResourceManager("MantisSQLService.StringResources.ErrorStrings", Assembly.GetExecutingAssembly());
	}
}
