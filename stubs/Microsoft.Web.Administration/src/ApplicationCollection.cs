// Stand-in for Microsoft.Web.Administration.ApplicationCollection (IIS configuration API).
using System;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// A site's applications (its &lt;application&gt; elements).
    /// </summary>
    public sealed class ApplicationCollection : ConfigurationElementCollectionBase<Application>
    {
        internal ApplicationCollection(XElement site)
            : base(site, "application")
        {
        }

        /// <summary>The application at the virtual path (e.g. "/VaultService"), or null.</summary>
        public Application this[string path]
        {
            get { return Find("path", path); }
        }

        /// <summary>
        /// Adds an application at the virtual path, with its root virtual directory ("/") pointing at
        /// the physical path. It runs in the site's default pool until ApplicationPoolName is set.
        /// </summary>
        public Application Add(string path, string physicalPath)
        {
            if (String.IsNullOrEmpty(path) || path[0] != '/')
                throw new ArgumentException("The application path must start with '/'.", "path");
            if (String.IsNullOrEmpty(physicalPath))
                throw new ArgumentNullException("physicalPath");
            XElement e = AddElement("path", path);
            Application app = new Application(e);
            app.VirtualDirectories.Add("/", physicalPath);
            return app;
        }

        internal override Application Wrap(XElement element)
        {
            return new Application(element);
        }

        internal override XElement Unwrap(Application item)
        {
            return item.Element;
        }
    }
}
