using System.Resources;
using System.Reflection;

namespace MantisLib
{
	/// <summary>
	/// The messages of the work-item error codes, enclosed in a <see cref="ResourceManager"/>.
	/// </summary>
	public sealed class Resources
	{
		private Resources()
		{
		}

		/// <summary>
		/// The message of each error code the work-item calls return, keyed by the code's number.
		/// </summary>
		public static ResourceManager DragnetErrorStrings = new ResourceManager("MantisLib.StringResources.DragnetErrorStrings", Assembly.GetExecutingAssembly());
	}
}
