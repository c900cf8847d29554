using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A Fortress user.
	/// </summary>
	[Serializable]
	public class MantisUser : IComparable
	{
		private int _id;
		private string _login;
		private string _name;
		private string _email;
		private string _password;
		private bool _active;
		private MantisUserAuthType _authType;
		private string _authDomain;
		private bool _htmlEmail;
		private int _defaultProjectID;
		private MantisGroupColl _groups;

		/// <summary>
		/// Creates an empty MantisUser (XML serialization needs it).
		/// </summary>
		public MantisUser()
		{
		}

		/// <summary>
		/// Creates a MantisUser from the given values.
		/// </summary>
		public MantisUser(int id, string login)
		{
			_id = id;
			_login = login;
		}

		/// <summary>
		/// Creates a MantisUser from the given values.
		/// </summary>
		public MantisUser(int id, string login, string name, string email, string password, bool active, MantisUserAuthType authType, string authDomain, bool htmlEmail, int defaultProjectID)
		{
			_id = id;
			_login = login;
			_name = name;
			_email = email;
			_password = password;
			_active = active;
			_authType = authType;
			_authDomain = authDomain;
			_htmlEmail = htmlEmail;
			_defaultProjectID = defaultProjectID;
		}

		/// <summary>
		/// User ID.
		/// </summary>
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Login name.
		/// </summary>
		public string Login
		{
			get { return _login; }
			set { _login = value; }
		}

		/// <summary>
		/// Display name.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// E-mail address.
		/// </summary>
		public string Email
		{
			get { return _email; }
			set { _email = value; }
		}

		/// <summary>
		/// Password (hashed on the way to the database).
		/// </summary>
		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}

		/// <summary>
		/// Whether the user may log in.
		/// </summary>
		public bool Active
		{
			get { return _active; }
			set { _active = value; }
		}

		/// <summary>
		/// How the user is authenticated.
		/// </summary>
		public MantisUserAuthType AuthType
		{
			get { return _authType; }
			set { _authType = value; }
		}

		/// <summary>
		/// Active Directory domain, for AuthType ActiveDirectory.
		/// </summary>
		public string AuthDomain
		{
			get { return _authDomain; }
			set { _authDomain = value; }
		}

		/// <summary>
		/// Whether e-mail goes as HTML.
		/// </summary>
		public bool HtmlEmail
		{
			get { return _htmlEmail; }
			set { _htmlEmail = value; }
		}

		/// <summary>
		/// Project shown first.
		/// </summary>
		public int DefaultProjectID
		{
			get { return _defaultProjectID; }
			set { _defaultProjectID = value; }
		}

		/// <summary>
		/// Groups the user belongs to.
		/// </summary>
		public MantisGroupColl Groups
		{
			get { return _groups; }
			set { _groups = value; }
		}

		/// <summary>
		/// Clears the password, so that no password matches it (used for the external-submission user).
		/// </summary>
		public void SetBlankPassword()
		{
			_password = string.Empty;
		}

		/// <summary>
		/// Login name, HTML-encoded for writing into a page.
		/// </summary>
		public string LoginHtml
		{
			get { return System.Net.WebUtility.HtmlEncode(Login ?? string.Empty); }
		}

		/// <summary>
		/// Orders by login, ignoring case (List.Sort uses it).
		/// </summary>
		public int CompareTo(object obj)
		{
			MantisUser other = obj as MantisUser;
			if (other == null)
				return 1;
			return string.Compare(Login, other.Login, StringComparison.CurrentCultureIgnoreCase);
		}
	}
}
