// Stand-in for Microsoft.Web.Administration.Site (IIS configuration API).
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// A web site: its name, bindings and applications.
    /// </summary>
    public sealed class Site
    {
        private readonly XElement _element;

        internal Site(XElement element)
        {
            _element = element;
        }

        internal XElement Element
        {
            get { return _element; }
        }

        /// <summary>The site's name.</summary>
        public string Name
        {
            get { return _element.GetString("name", ""); }
            set { _element.Set("name", value); }
        }

        /// <summary>The site's numeric ID.</summary>
        public long Id
        {
            get
            {
                long nId;
                return long.TryParse(_element.GetString("id", "0"), out nId) ? nId : 0;
            }
            set { _element.Set("id", value); }
        }

        /// <summary>The site's bindings.</summary>
        public BindingCollection Bindings
        {
            get { return new BindingCollection(_element.GetOrAdd("bindings")); }
        }

        /// <summary>The site's applications.</summary>
        public ApplicationCollection Applications
        {
            get { return new ApplicationCollection(_element); }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
