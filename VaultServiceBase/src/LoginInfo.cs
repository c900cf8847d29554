/*
 * Holds the login and session details for one client: login name and host, session host, address,
 * SSL value and session ID, plus the logged-in VaultUser. The static Current property finds the
 * details for the running code by looking in the HTTP session first, then in a named data slot on
 * the current thread, and throws if neither has them. VaultServiceMisc.countem reads the
 * "SimpleSerials" list from application state and passes it to vs.slic.c with an expiry date by
 * reference.
 */
using System;
using System.Collections;
using System.Threading;
using VaultLib;
using VaultPluginLib;
using System.Web;

namespace VaultServiceBase
{
   
    [Serializable]
    public sealed class VaultLoginInfo
    {
        private VaultUser _vu = null;
        private string _strLogin = string.Empty;
        private string _strLoginHostname = string.Empty;
        private string _strSessionHostname = string.Empty;
        private string _strSessionAddress = string.Empty;
        private string _strSessionSSL = string.Empty;
        private string _strSessionID = string.Empty;

        #region Constructors and Destructors
        public VaultLoginInfo()
        {
        }

        /// <summary>
        /// Sets only the session fields. Login, LoginHostname and LoginVaultUser keep their empty
        /// or null defaults until they are assigned.
        /// </summary>
        public VaultLoginInfo (string strSessionHostname, string strSessionAddress,
                               string strSessionSSL, string strSessionID)
        {
            _strSessionHostname = strSessionHostname;
            _strSessionAddress    = strSessionAddress;
            _strSessionSSL = strSessionSSL;
            _strSessionID = strSessionID;
        }
        #endregion Constructors and Destructors

        #region Public Properties

        public string Login
        {
            get { return _strLogin; }
            set { _strLogin = value;}
        }

        public string LoginHostname
        {
            get { return _strLoginHostname; }
            set { _strLoginHostname = value; }
        }

        public string SessionHostname
        {
            get { return _strSessionHostname; }
            set { _strSessionHostname = value; }
        }

        public string SessionAddress
        {
            get { return _strSessionAddress; }
            set { _strSessionAddress = value; }
        }

        public string SessionSSL
        {
            get { return _strSessionSSL; }
            set { _strSessionSSL = value; }
        }

        public string SessionID
        {
            get { return _strSessionID; }
            set { _strSessionID = value; }
        }

        public VaultUser LoginVaultUser
        {
            get { return _vu; }
            // The value must be non-null, because its Login is read right after it is stored and
            // copied into the Login property.
            set { 
                _vu = value;
                _strLogin = _vu.Login;
            }
        }
        #endregion

        #region Static Public Methods

        static public VaultLoginInfo Current
        {
            get 
            {
                // A web request is checked first. Its session must hold this type under the key
                // "SessionLoginInfo", or the cast throws.
                if((HttpContext.Current != null) && (HttpContext.Current.Session != null) &&
                   (HttpContext.Current.Session["SessionLoginInfo"] != null))
                {   // running as web service
                    return (VaultLoginInfo)HttpContext.Current.Session["SessionLoginInfo"];
                }
                else if(Thread.GetData(Thread.GetNamedDataSlot("LoginInfo")) != null)
                { // Must be on a work thread.
                    // Worker threads are found through the "LoginInfo" named data slot, which code
                    // on that thread must fill with Thread.SetData before anything reads Current.
                    return ((VaultLoginInfo)Thread.GetData(Thread.GetNamedDataSlot("LoginInfo")));
                }
                else 
                {
                    // Code that runs outside a request, or on a thread whose slot was not filled,
                    // gets NoLoginInfoException.
                    throw new NoLoginInfoException("No Login Info available.");
                }
            }
        }
        #endregion Static Public Methods
    } // class
    
    public class VaultServiceMisc
    {
        /// <summary>
        /// Same as countem(false, ref dtExpires).
        /// </summary>
        static public int countem(ref DateTime dtExpires)
        {           
            return countem(false, ref dtExpires);
        }

        /// <summary>
        /// If the serial list is empty and webonly is false, 1 is returned and vs.slic.c is not
        /// called. An empty list with webonly true is still passed on. The second argument is 0
        /// when Brander.IsVaultStd() is true, otherwise 5 for webonly and 4 when not. For example,
        /// a non-standard build with webonly false calls c(serialnos, 4, 7, ref dtExpires).
        /// </summary>
        static public int countem(bool webonly, ref DateTime dtExpires)
        {
            VaultStringColl serialnos = (VaultStringColl)ApplicationState.Instance["SimpleSerials"];

            if ( (serialnos.Count == 0) && (! webonly) ) 
                return 1;
            else
                return vs.slic.c((System.Collections.IList) serialnos, (VaultLib.Brander.IsVaultStd() ? 0 : (webonly ? 5 : 4)), 7, ref dtExpires);
        }
    }
}
