// Stand-in for Microsoft.Web.Administration.VirtualDirectoryCollection (IIS configuration API).
using System;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// An application's virtual directories (its &lt;virtualDirectory&gt; elements).
    /// </summary>
    public sealed class VirtualDirectoryCollection : ConfigurationElementCollectionBase<VirtualDirectory>
    {
        internal VirtualDirectoryCollection(XElement application)
            : base(application, "virtualDirectory")
        {
        }

        /// <summary>The virtual directory at the path relative to the application ("/" is its root), or null.</summary>
        public VirtualDirectory this[string path]
        {
            get { return Find("path", path); }
        }

        /// <summary>Adds a virtual directory mapping the path to a physical folder.</summary>
        public VirtualDirectory Add(string path, string physicalPath)
        {
            if (String.IsNullOrEmpty(path) || path[0] != '/')
                throw new ArgumentException("The virtual directory path must start with '/'.", "path");
            if (String.IsNullOrEmpty(physicalPath))
                throw new ArgumentNullException("physicalPath");
            XElement e = AddElement("path", path);
            e.Set("physicalPath", physicalPath);
            return new VirtualDirectory(e);
        }

        internal override VirtualDirectory Wrap(XElement element)
        {
            return new VirtualDirectory(element);
        }

        internal override XElement Unwrap(VirtualDirectory item)
        {
            return item.Element;
        }
    }
}
