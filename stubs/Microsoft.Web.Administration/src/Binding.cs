// Stand-in for Microsoft.Web.Administration.Binding (IIS configuration API).
using System;
using System.Globalization;
using System.Net;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// One site binding: a protocol and "address:port:host" binding information.
    /// </summary>
    public sealed class Binding
    {
        private readonly XElement _element;

        internal Binding(XElement element)
        {
            _element = element;
        }

        internal XElement Element
        {
            get { return _element; }
        }

        /// <summary>The protocol, e.g. "http" or "https".</summary>
        public string Protocol
        {
            get { return _element.GetString("protocol", ""); }
            set { _element.Set("protocol", value); }
        }

        /// <summary>The binding information, "address:port:host".</summary>
        public string BindingInformation
        {
            get { return _element.GetString("bindingInformation", ""); }
            set
            {
                if (IsAddressPortHost(Protocol))
                    Parse(value);
                _element.Set("bindingInformation", value);
            }
        }

        /// <summary>The host name ("" when the binding answers any host).</summary>
        public string Host
        {
            get
            {
                string strHost;
                IPEndPoint ep;
                return TryParse(BindingInformation, out ep, out strHost) ? strHost : "";
            }
        }

        /// <summary>
        /// The address and port; "*" is the unspecified address. Null for information that is not
        /// address:port:host (bindings of non-HTTP protocols).
        /// </summary>
        public IPEndPoint EndPoint
        {
            get
            {
                string strHost;
                IPEndPoint ep;
                return TryParse(BindingInformation, out ep, out strHost) ? ep : null;
            }
        }

        public override string ToString()
        {
            return Protocol + " " + BindingInformation;
        }

        /// <summary>True for the protocols whose binding information is "address:port:host".</summary>
        internal static bool IsAddressPortHost(string strProtocol)
        {
            return String.Equals(strProtocol, "http", StringComparison.OrdinalIgnoreCase)
                || String.Equals(strProtocol, "https", StringComparison.OrdinalIgnoreCase)
                || String.Equals(strProtocol, "ftp", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Checks "address:port:host" binding information; throws when it is malformed.</summary>
        internal static void Parse(string strInformation)
        {
            string strHost;
            IPEndPoint ep;
            if (!TryParse(strInformation, out ep, out strHost))
                throw new ArgumentException(String.Format("The binding information '{0}' is not valid; expected 'address:port:host'.", strInformation));
        }

        private static bool TryParse(string strInformation, out IPEndPoint ep, out string strHost)
        {
            ep = null;
            strHost = null;
            if (strInformation == null)
                return false;

            // The address may be an IPv6 literal in brackets, which holds colons itself.
            string strAddress, strRest;
            if (strInformation.StartsWith("["))
            {
                int nClose = strInformation.IndexOf(']');
                if (nClose < 0 || nClose + 1 >= strInformation.Length || strInformation[nClose + 1] != ':')
                    return false;
                strAddress = strInformation.Substring(1, nClose - 1);
                strRest = strInformation.Substring(nClose + 2);
            }
            else
            {
                int nColon = strInformation.IndexOf(':');
                if (nColon < 0)
                    return false;
                strAddress = strInformation.Substring(0, nColon);
                strRest = strInformation.Substring(nColon + 1);
            }

            int nHostColon = strRest.IndexOf(':');
            if (nHostColon < 0)
                return false;
            int nPort;
            if (!int.TryParse(strRest.Substring(0, nHostColon), NumberStyles.None, CultureInfo.InvariantCulture, out nPort)
                || nPort < IPEndPoint.MinPort || nPort > IPEndPoint.MaxPort)
                return false;

            IPAddress address;
            if (strAddress == "*" || strAddress == "")
                address = IPAddress.Any;
            else if (!IPAddress.TryParse(strAddress, out address))
                return false;

            ep = new IPEndPoint(address, nPort);
            strHost = strRest.Substring(nHostColon + 1);
            return true;
        }
    }
}
