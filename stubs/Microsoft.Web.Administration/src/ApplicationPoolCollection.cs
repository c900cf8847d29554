// Stand-in for Microsoft.Web.Administration.ApplicationPoolCollection (IIS configuration API).
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The application pools (the &lt;applicationPools&gt; section).
    /// </summary>
    public sealed class ApplicationPoolCollection : ConfigurationElementCollectionBase<ApplicationPool>
    {
        internal ApplicationPoolCollection(XElement pools)
            : base(pools, "add")
        {
        }

        /// <summary>The pool with the name, or null.</summary>
        public ApplicationPool this[string name]
        {
            get { return Find("name", name); }
        }

        /// <summary>Adds a pool with IIS's default settings.</summary>
        public ApplicationPool Add(string name)
        {
            return new ApplicationPool(AddElement("name", name));
        }

        internal override ApplicationPool Wrap(XElement element)
        {
            return new ApplicationPool(element);
        }

        internal override XElement Unwrap(ApplicationPool item)
        {
            return item.Element;
        }
    }
}
