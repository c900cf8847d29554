using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace GalviLio
{
	/// <summary>
	/// Active Directory sign-in for the services: checks a login and password by an LDAP simple
	/// bind (RFC 4511) against the domain's directory, trying each domain of a ";"-separated list.
	/// Failures are written to the log file at LogFileLocation when one is set.
	/// </summary>
	public sealed class GalviLio
	{
		private const int LDAP_PORT = 389;
		private const int LDAP_TIMEOUT_MS = 15000;
		private static string _strLogFileLocation = null;
		private static readonly object _lockLog = new object();

		private GalviLio() {}

		/// <summary>
		/// The log file that sign-in failures are appended to (null or empty: not logged).
		/// </summary>
		public static string LogFileLocation
		{
			get { return _strLogFileLocation; }
			set { _strLogFileLocation = value; }
		}

		/// <summary>
		/// True when strLogin and strPassword bind to the directory of one of the domains in
		/// strDomains (";"-separated). The login is sent as login@domain unless it already names a
		/// domain ("DOMAIN\user" or "user@domain"). An empty password is refused, since LDAP treats
		/// it as an anonymous bind that always succeeds.
		/// </summary>
		public static bool AuthorizeActiveDirectory(string strLogin, string strPassword, string strDomains)
		{
			if (string.IsNullOrEmpty(strLogin) || string.IsNullOrEmpty(strPassword) || string.IsNullOrEmpty(strDomains))
			{
				return false;
			}
			foreach (string s in strDomains.Split(';'))
			{
				string strDomain = s.Trim();
				if (strDomain.Length == 0)
				{
					continue;
				}
				string strBindName = (strLogin.IndexOf('@') >= 0 || strLogin.IndexOf('\\') >= 0) ? strLogin : strLogin + "@" + strDomain;
				try
				{
					int nResult = SimpleBind(strDomain, strBindName, strPassword);
					if (nResult == 0)
					{
						return true;
					}
					WriteLog(string.Format("Active Directory sign-in of {0} at {1} refused (LDAP result {2}).", strBindName, strDomain, nResult));
				}
				catch (Exception e)
				{
					WriteLog(string.Format("Active Directory sign-in of {0} at {1} failed: {2}", strBindName, strDomain, e.Message));
				}
			}
			return false;
		}

		/// <summary>
		/// Sends one LDAPv3 simple BindRequest to strHost and returns the resultCode of the
		/// BindResponse (0 = success).
		/// </summary>
		private static int SimpleBind(string strHost, string strBindName, string strPassword)
		{
			// BindRequest ::= [APPLICATION 0] SEQUENCE { version INTEGER, name OCTET STRING, simple [0] OCTET STRING }
			byte[] bufBind = Concat(Tlv(0x02, new byte[] { 3 }), Tlv(0x04, Encoding.UTF8.GetBytes(strBindName)), Tlv(0x80, Encoding.UTF8.GetBytes(strPassword)));
			byte[] bufMsg = Tlv(0x30, Concat(Tlv(0x02, new byte[] { 1 }), Tlv(0x60, bufBind)));

			using (TcpClient tc = new TcpClient())
			{
				IAsyncResult ar = tc.BeginConnect(strHost, LDAP_PORT, null, null);
				if (!ar.AsyncWaitHandle.WaitOne(LDAP_TIMEOUT_MS))
				{
					throw new IOException("no answer from " + strHost);
				}
				tc.EndConnect(ar);
				tc.ReceiveTimeout = LDAP_TIMEOUT_MS;
				NetworkStream ns = tc.GetStream();
				ns.Write(bufMsg, 0, bufMsg.Length);

				// LDAPMessage ::= SEQUENCE { messageID, BindResponse [APPLICATION 1] { resultCode ENUMERATED, ... } }
				ReadHeader(ns, 0x30);
				int nIdLen = ReadHeader(ns, 0x02);
				ReadBytes(ns, nIdLen);
				ReadHeader(ns, 0x61);
				int nCodeLen = ReadHeader(ns, 0x0A);
				int nCode = 0;
				foreach (byte b in ReadBytes(ns, nCodeLen))
				{
					nCode = (nCode << 8) | b;
				}
				return nCode;
			}
		}

		private static byte[] Tlv(byte bTag, byte[] bufValue)
		{
			byte[] bufLen;
			int n = bufValue.Length;
			if (n < 0x80)
			{
				bufLen = new byte[] { (byte)n };
			}
			else if (n < 0x100)
			{
				bufLen = new byte[] { 0x81, (byte)n };
			}
			else
			{
				bufLen = new byte[] { 0x82, (byte)(n >> 8), (byte)n };
			}
			return Concat(new byte[] { bTag }, bufLen, bufValue);
		}

		private static byte[] Concat(params byte[][] arBufs)
		{
			MemoryStream ms = new MemoryStream();
			foreach (byte[] b in arBufs)
			{
				ms.Write(b, 0, b.Length);
			}
			return ms.ToArray();
		}

		/// <summary>
		/// Reads a tag (which must be bTag) and a BER length; returns the length.
		/// </summary>
		private static int ReadHeader(Stream s, byte bTag)
		{
			byte[] buf = ReadBytes(s, 2);
			if (buf[0] != bTag)
			{
				throw new IOException(string.Format("unexpected LDAP tag 0x{0:X2}", buf[0]));
			}
			int nLen = buf[1];
			if ((nLen & 0x80) != 0)
			{
				int nCount = nLen & 0x7F;
				nLen = 0;
				foreach (byte b in ReadBytes(s, nCount))
				{
					nLen = (nLen << 8) | b;
				}
			}
			return nLen;
		}

		private static byte[] ReadBytes(Stream s, int nCount)
		{
			byte[] buf = new byte[nCount];
			int nRead = 0;
			while (nRead < nCount)
			{
				int n = s.Read(buf, nRead, nCount - nRead);
				if (n <= 0)
				{
					throw new IOException("LDAP connection closed");
				}
				nRead += n;
			}
			return buf;
		}

		private static void WriteLog(string strMsg)
		{
			string strFile = _strLogFileLocation;
			if (string.IsNullOrEmpty(strFile))
			{
				return;
			}
			try
			{
				lock (_lockLog)
				{
					File.AppendAllText(Environment.ExpandEnvironmentVariables(strFile), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + strMsg + Environment.NewLine);
				}
			}
			catch (Exception)
			{
				// sign-in goes on without the log
			}
		}
	}
}
