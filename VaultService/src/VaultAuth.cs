/*
 * Carries a SOAP header whose token is a 36-character GUID string followed by the Base64 of a hash
 * of that GUID. GetGuid reads the GUID back, and CheckAuthTokenHash recomputes the hash to confirm
 * the two parts match.
 */
namespace VaultService {

    using System.Web.Services.Protocols;

    /// <summary>
	/// Summary description for VaultAuth.
	/// </summary>
	public class VaultAuth : SoapHeader
	{
		private string _strToken;
		
		public string		VaultSessionID;

		public VaultAuth()
		{
			
		}
		public VaultAuth(string str)
		{
			_strToken = str;
		}

		public string Token
		{
			get { return _strToken; }
			set { _strToken = value; }
		}
		/// <summary>
		/// Returns the GUID from the Token
		/// </summary>
		/// <param name="guid"></param>
		/// <returns></returns>
		public bool GetGuid(ref System.Guid guid) {
			bool retVal = false;
			// Only the first 36 characters are parsed, so the hash suffix is ignored. A null or
			// empty token leaves guid unchanged and returns false.
			if(_strToken != null && _strToken.Length > 0) {
				guid = new System.Guid(_strToken.Substring(0, 36));
				retVal = true;
			}
			return retVal;
		}
		/// <summary>
		/// Checks the hash of a token. If the wrong hash, returns false, 
		/// otherwise returns true. 
		/// </summary>
		/// <returns></returns>
		public bool CheckAuthTokenHash() {
			bool retVal = false;
			// Unlike GetGuid, a null or empty token throws here instead of returning false.
			if(_strToken != null && _strToken.Length > 0) {
				string guid = _strToken.Substring(0, 36);
				string suppliedHash = _strToken.Substring(36);
                VaultLib.VaultMD5CryptoServiceProvider md5 = new VaultLib.VaultMD5CryptoServiceProvider();

				// The GUID text is hashed as UTF-16 bytes and Base64-encoded, so the supplied
				// suffix must match that exact text, compared case-sensitively.
				byte[] hash = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(guid));
				string calculatedHash = System.Convert.ToBase64String (hash);			
				if(calculatedHash == suppliedHash) {
					retVal = true;
				}
			}
			else {
				throw new VaultServiceBase.VaultServerAuthException("Invalid Authorization Token");
			}
			return retVal;
		}

        public static bool CheckAuthTokenHash(string strToken)
        {
            VaultAuth vaultAuth = new VaultAuth(strToken);
            try
            {
                // The exception is rethrown unchanged, so callers see the same auth failure as
                // from the instance method.
                return vaultAuth.CheckAuthTokenHash();
            }
            catch (VaultServiceBase.VaultServerAuthException)
            {
                throw;
            }
        }
    }
}
