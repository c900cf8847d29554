/*
 * Splits a semicolon-separated connection string into the part without the password and a password
 * segment. It then rebuilds the string on demand, decrypting the password as it does so. Assigning
 * RawString, which the constructor also does, re-parses everything, so ConnectString always
 * reflects the latest raw value.
 */
using System;
using System.Text;
using VaultLib;

namespace VaultServiceAPILib
{
	/// <summary>
	/// New to SP2, VaultServiceConnectString is used within client/service/proxy to manage a connection
	/// string.
	/// </summary>
	public class VaultServiceConnectString
	{
		protected string _strRawString;
		protected string _strBase = string.Empty;
		protected string _strPwdHdr = string.Empty;
		protected string _strPwd = string.Empty;
		protected VaultServiceCrypt _vsc = new VaultServiceCrypt();

		public VaultServiceConnectString(string strConnectString)
		{
			RawString = strConnectString;
		}

		public string RawString
		{
			get { return _strRawString; }
			set 
			{ 
				_strRawString = value;
				// Reset first so that a new raw value never keeps pieces of the previous parse; a
				// null or empty value leaves all three parts empty.
				_strBase = _strPwdHdr = _strPwd = string.Empty;
				if(_strRawString != null && _strRawString.Length > 0)
				{
					StringBuilder sb = new StringBuilder();

					string[] arrStrings = _strRawString.Split(new Char[] {';'});
					string tempLower = string.Empty;
					string pwdHdr = VaultServiceAPISystem.GetResourceString("ConnectPwd");
					int nPos;
					for(int i = 0, iLen = arrStrings.Length; i < iLen; i++)
					{
						tempLower = arrStrings[i].TrimStart(null).ToLower();
						// The segment is lowercased before the header search. When several
						// segments match, the last one wins. A matching segment with no '=' is
						// dropped from both parts.
						nPos = tempLower.IndexOf(pwdHdr);
						if(nPos >= 0)
						{
							nPos = arrStrings[i].IndexOf("=");
							if(nPos >= 0)
							{
								_strPwd = arrStrings[i].Substring(nPos+1).Trim();
								_strPwdHdr = arrStrings[i].Substring(0, nPos+1).Trim();
							}
						}
						else
						{
							sb.AppendFormat("{0}",arrStrings[i]);
							if(i+1 < iLen)
							{
								sb.Append(";");
							}
						}
					}
					_strBase = sb.ToString();
					// The password always ends up last. For "B=2;A=1" with B as the password
					// segment, the loop builds "A=1" and this adds ";", giving base "A=1;", header
					// "B=" and password "2".
					if(_strPwdHdr.Length > 0 && _strBase.Length > 0 && !_strBase.EndsWith(";"))
					{
						_strBase += ";";
					}
				}
			}
		}

		public string ConnectString
		{
			get
			{
				string clearPwd = string.Empty;

				if(_strPwd.Length > 0)
				{
					try
					{
						clearPwd = _vsc.Decrypt(_strPwd);
					} 
					catch
					{
						// A password that fails to decrypt makes the whole result null rather than
						// a partial string.
						return null;
					}
				}
				return string.Format("{0}{1}{2}", _strBase, _strPwdHdr, clearPwd);
			}

		}
	}
}
