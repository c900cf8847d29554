// Stand-in for Microsoft.Web.Administration (IIS configuration API): XML helpers shared by the
// configuration elements, which all read and write an applicationHost.config-style document.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// Element and attribute access on the configuration document.
    /// </summary>
    internal static class ServerManagerXml
    {
        /// <summary>The child element with the given name, added when missing.</summary>
        internal static XElement GetOrAdd(this XElement parent, string strName)
        {
            XElement child = parent.Element(strName);
            if (child == null)
            {
                child = new XElement(strName);
                parent.Add(child);
            }
            return child;
        }

        /// <summary>The first child element whose attribute equals the value (case-insensitive, as IIS keys are).</summary>
        internal static XElement FindByAttribute(this XElement parent, string strElement, string strAttribute, string strValue)
        {
            return parent.Elements(strElement).FirstOrDefault(e =>
                String.Equals((string)e.Attribute(strAttribute), strValue, StringComparison.OrdinalIgnoreCase));
        }

        internal static string GetString(this XElement element, string strAttribute, string strDefault)
        {
            XAttribute a = element.Attribute(strAttribute);
            return a == null ? strDefault : a.Value;
        }

        internal static T GetEnum<T>(this XElement element, string strAttribute, T defaultValue) where T : struct
        {
            T value;
            XAttribute a = element.Attribute(strAttribute);
            if (a != null && Enum.TryParse<T>(a.Value, true, out value))
                return value;
            return defaultValue;
        }

        internal static TimeSpan GetTimeSpan(this XElement element, string strAttribute, TimeSpan defaultValue)
        {
            TimeSpan value;
            XAttribute a = element.Attribute(strAttribute);
            if (a != null && TimeSpan.TryParse(a.Value, out value))
                return value;
            return defaultValue;
        }

        internal static void Set(this XElement element, string strAttribute, object value)
        {
            element.SetAttributeValue(strAttribute, value == null ? null : value.ToString());
        }

        /// <summary>
        /// Adds the DefaultAppPool and the Default Web Site that a fresh IIS installation has.
        /// </summary>
        internal static void AddFreshInstallation(XDocument doc)
        {
            XElement host = doc.Root.Element("system.applicationHost");
            host.Element("applicationPools").Add(new XElement("add", new XAttribute("name", "DefaultAppPool")));
            host.Element("sites").Add(new XElement("site",
                new XAttribute("name", "Default Web Site"),
                new XAttribute("id", "1"),
                new XElement("application",
                    new XAttribute("path", "/"),
                    new XAttribute("applicationPool", "DefaultAppPool"),
                    new XElement("virtualDirectory",
                        new XAttribute("path", "/"),
                        new XAttribute("physicalPath", @"%SystemDrive%\inetpub\wwwroot"))),
                new XElement("bindings",
                    new XElement("binding",
                        new XAttribute("protocol", "http"),
                        new XAttribute("bindingInformation", "*:80:")))));
        }
    }
}
