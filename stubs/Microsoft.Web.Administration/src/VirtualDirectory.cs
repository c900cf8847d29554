// Stand-in for Microsoft.Web.Administration.VirtualDirectory (IIS configuration API).
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// A virtual directory: a path within an application mapped to a physical folder.
    /// </summary>
    public sealed class VirtualDirectory
    {
        private readonly XElement _element;

        internal VirtualDirectory(XElement element)
        {
            _element = element;
        }

        internal XElement Element
        {
            get { return _element; }
        }

        /// <summary>The path relative to the application ("/" for its root).</summary>
        public string Path
        {
            get { return _element.GetString("path", ""); }
            set { _element.Set("path", value); }
        }

        /// <summary>The physical folder.</summary>
        public string PhysicalPath
        {
            get { return _element.GetString("physicalPath", ""); }
            set { _element.Set("physicalPath", value); }
        }

        public override string ToString()
        {
            return Path;
        }
    }
}
