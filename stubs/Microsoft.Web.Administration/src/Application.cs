// Stand-in for Microsoft.Web.Administration.Application (IIS configuration API).
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// An application of a site: its virtual path, pool and virtual directories.
    /// </summary>
    public sealed class Application
    {
        private readonly XElement _element;

        internal Application(XElement element)
        {
            _element = element;
        }

        internal XElement Element
        {
            get { return _element; }
        }

        /// <summary>The virtual path, e.g. "/VaultService".</summary>
        public string Path
        {
            get { return _element.GetString("path", ""); }
            set { _element.Set("path", value); }
        }

        /// <summary>
        /// The name of the pool the application runs in; "DefaultAppPool" when none is configured.
        /// </summary>
        public string ApplicationPoolName
        {
            get { return _element.GetString("applicationPool", "DefaultAppPool"); }
            set { _element.Set("applicationPool", value); }
        }

        /// <summary>The application's virtual directories.</summary>
        public VirtualDirectoryCollection VirtualDirectories
        {
            get { return new VirtualDirectoryCollection(_element); }
        }

        public override string ToString()
        {
            return Path;
        }
    }
}
