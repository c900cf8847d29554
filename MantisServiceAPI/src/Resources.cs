using System.Resources;
using System.Reflection;

namespace MantisServiceAPI
{
    /// <summary>    
    /// Stores the ErrorStrings enclosed in a <see cref="ResourceManager"/>
    /// </summary>
    public sealed class Resources
    {
        /// <summary>
        /// The private constructor stops instances; only the static ErrorStrings member is used.
        /// </summary>
        private Resources() { }
        /// <summary>
        /// ResourceManager holding error strings. Strings might require localization.
        /// </summary>
        public static ResourceManager ErrorStrings = new ResourceManager("MantisServiceAPI.StringResources.ErrorStrings", Assembly.GetExecutingAssembly());
    }
}
