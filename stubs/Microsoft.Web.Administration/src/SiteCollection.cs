// Stand-in for Microsoft.Web.Administration.SiteCollection (IIS configuration API).
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The web sites (the &lt;sites&gt; section).
    /// </summary>
    public sealed class SiteCollection : ConfigurationElementCollectionBase<Site>
    {
        internal SiteCollection(XElement sites)
            : base(sites, "site")
        {
        }

        /// <summary>The site with the name, or null.</summary>
        public Site this[string name]
        {
            get { return Find("name", name); }
        }

        internal override Site Wrap(XElement element)
        {
            return new Site(element);
        }

        internal override XElement Unwrap(Site item)
        {
            return item.Element;
        }
    }
}
