/*
 * Holds a connection string and derives a usable form of it. Assigning RawString splits the text
 * on ';', moves any password segment to the end and decrypts that segment's value with
 * VaultServiceCrypt, then stores the result as ConnectString. The constructor goes through the
 * same setter.
 */
using System;
using System.Text;

// Headers
using VaultLib;

namespace MantisServiceAPI
{
    /// <summary>
    /// Stores web.config connection strings.
    /// </summary>
    public class WebConfigConnectString
    {
        protected string _strRawString = string.Empty;
        protected string _strConnectString = string.Empty;
        /// <summary>
        /// Each instance owns the decryptor used for the password value.
        /// </summary>
        protected VaultServiceCrypt _mc = new VaultServiceCrypt();

        /// <summary>
        /// Constructor.
        /// </summary>
        public WebConfigConnectString(string strConnectString)
        {
            RawString = strConnectString;
            return;
        }
        /// <summary>
        /// Get/Set this connection string in raw (encrypted if applicable).
        /// </summary>
        public string RawString
        {
            get { return (_strRawString); }
            set
            {
                _strRawString = value;
                // Cleared first, so null or empty input, or a failed decrypt, leaves ConnectString
                // empty.
                _strConnectString = string.Empty;
                if (_strRawString != null && _strRawString.Length > 0)
                {
                    string strOrig = string.Empty;
                    string strPassword = string.Empty;
                    string strPasswordValue = string.Empty;
                    string s = null;

                    StringBuilder sb = new StringBuilder();

                    string strKey = _strRawString;
                    string[] strArKeys = strKey.Split(';');
                    string strPasswordKey = "pwd";
                    for (int n = 0, nLen = strArKeys.Length; n < nLen; n++)
                    {
                        // The test is case-insensitive and matches "pwd" anywhere in the segment.
                        // If several segments match, the last one that contains '=' wins. A
                        // matching segment with no '=' is dropped.
                        s = strArKeys[n].TrimStart().ToLower();
                        if (s.IndexOf(strPasswordKey) >= 0)
                        {
                            int nIdx = strArKeys[n].IndexOf("=");
                            if (nIdx >= 0)
                            {
                                // Everything after the first '=' is treated as the encrypted
                                // value. The key keeps its '=' so the two can be joined again.
                                strPasswordValue = strArKeys[n].Substring(nIdx + 1).Trim();
                                strPassword = strArKeys[n].Substring(0, nIdx + 1).Trim();
                            }
                        }
                        else
                        {
                            sb.AppendFormat("{0}", strArKeys[n]);
                            // A ';' follows every kept segment except the final one, so a dropped
                            // password in last place leaves a trailing ';'.
                            if (n + 1 < nLen)
                            {
                                sb.Append(";");
                            }
                        }
                    }
                    strOrig = sb.ToString();

                    // With no password value found, the kept segments are used unchanged.
                    if (strPasswordValue.Length == 0)
                    {
                        _strConnectString = strOrig;
                    }
                    else
                    {
                        // A decryption failure is swallowed, and ConnectString stays empty.
                        try
                        {
                            // For "Server=a;Pwd=X;Db=b" the kept text is "Server=a;Db=b". A ';' is
                            // added here, giving "Server=a;Db=b;Pwd=" plus Decrypt("X").
                            if (strOrig.EndsWith(";") == false)
                            {
                                strOrig += ";";
                            }
                            _strConnectString = strOrig + strPassword + _mc.Decrypt(strPasswordValue);
                        }
                        catch { }
                    }
                }
            }
        }
        /// <summary>
        /// Get this connection string in raw (decrypted if applicable).
        /// </summary>
        public string ConnectString
        {
            get { return (_strConnectString); }
        }
    }
}
