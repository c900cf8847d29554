using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// Encrypted login credentials (VaultServiceCrypt) handed over by another Vault service.
	/// </summary>
	[Serializable]
	public class LoginToken
	{
		private string _login;
		private string _password;

		/// <summary>
		/// Creates an empty LoginToken (XML serialization needs it).
		/// </summary>
		public LoginToken()
		{
		}

		/// <summary>
		/// Creates a LoginToken from the given values.
		/// </summary>
		public LoginToken(string login, string password)
		{
			_login = login;
			_password = password;
		}

		/// <summary>
		/// Encrypted login.
		/// </summary>
		public string Login
		{
			get { return _login; }
			set { _login = value; }
		}

		/// <summary>
		/// Encrypted password.
		/// </summary>
		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}
	}
}
