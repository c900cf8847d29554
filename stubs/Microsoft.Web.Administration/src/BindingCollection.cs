// Stand-in for Microsoft.Web.Administration.BindingCollection (IIS configuration API).
using System;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// A site's bindings (the &lt;bindings&gt; element).
    /// </summary>
    public sealed class BindingCollection : ConfigurationElementCollectionBase<Binding>
    {
        internal BindingCollection(XElement bindings)
            : base(bindings, "binding")
        {
        }

        /// <summary>
        /// Adds a binding. bindingInformation is "address:port:host", e.g. "*:80:".
        /// </summary>
        public Binding Add(string bindingInformation, string bindingProtocol)
        {
            if (String.IsNullOrEmpty(bindingProtocol))
                throw new ArgumentNullException("bindingProtocol");
            if (Binding.IsAddressPortHost(bindingProtocol))
                Binding.Parse(bindingInformation);  // refuses malformed information before it is stored
            foreach (Binding b in this)
            {
                if (String.Equals(b.Protocol, bindingProtocol, StringComparison.OrdinalIgnoreCase)
                    && String.Equals(b.BindingInformation, bindingInformation, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException(String.Format(
                        "Cannot add duplicate collection entry of type 'binding' with combined key attributes 'protocol, bindingInformation' respectively set to '{0}, {1}'.",
                        bindingProtocol, bindingInformation));
            }
            XElement e = new XElement("binding",
                new XAttribute("protocol", bindingProtocol),
                new XAttribute("bindingInformation", bindingInformation));
            Parent.Add(e);
            return new Binding(e);
        }

        internal override Binding Wrap(XElement element)
        {
            return new Binding(element);
        }

        internal override XElement Unwrap(Binding item)
        {
            return item.Element;
        }
    }
}
