// Stand-in for Microsoft.Web.Administration.ApplicationPoolProcessModel (IIS configuration API).
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The &lt;processModel&gt; of a pool: the identity its worker process runs as and its idle timeout.
    /// </summary>
    public sealed class ApplicationPoolProcessModel
    {
        /// <summary>Marks a password stored encrypted for the current user.</summary>
        private const string ENCRYPTED_PREFIX = "[enc:";

        private readonly XElement _pool;

        internal ApplicationPoolProcessModel(XElement pool)
        {
            _pool = pool;
        }

        /// <summary>The element to write to, added when missing.</summary>
        private XElement Element
        {
            get { return _pool.GetOrAdd("processModel"); }
        }

        /// <summary>The element to read from; reading adds nothing to the file.</summary>
        private XElement Stored
        {
            get { return _pool.Element("processModel") ?? new XElement("processModel"); }
        }

        /// <summary>The identity type; ApplicationPoolIdentity by default.</summary>
        public ProcessModelIdentityType IdentityType
        {
            get { return Stored.GetEnum("identityType", ProcessModelIdentityType.ApplicationPoolIdentity); }
            set { Element.Set("identityType", value); }
        }

        /// <summary>Idle time after which the worker process shuts down; zero turns it off. 20 minutes by default.</summary>
        public TimeSpan IdleTimeout
        {
            get { return Stored.GetTimeSpan("idleTimeout", TimeSpan.FromMinutes(20)); }
            set { Element.Set("idleTimeout", value); }
        }

        /// <summary>The account name when IdentityType is SpecificUser.</summary>
        public string UserName
        {
            get { return Stored.GetString("userName", ""); }
            set { Element.Set("userName", value); }
        }

        /// <summary>
        /// The account's password. It is stored encrypted for the current user (as IIS keeps it
        /// encrypted), never as plain text in the file.
        /// </summary>
        public string Password
        {
            get
            {
                string strStored = Stored.GetString("password", "");
                if (!strStored.StartsWith(ENCRYPTED_PREFIX) || !strStored.EndsWith("]"))
                    return strStored;
                byte[] cipher = Convert.FromBase64String(strStored.Substring(ENCRYPTED_PREFIX.Length, strStored.Length - ENCRYPTED_PREFIX.Length - 1));
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(cipher, null, DataProtectionScope.CurrentUser));
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    Element.Set("password", null);
                    return;
                }
                byte[] cipher = ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser);
                Element.Set("password", ENCRYPTED_PREFIX + Convert.ToBase64String(cipher) + "]");
            }
        }
    }
}
