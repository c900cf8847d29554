using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// The user's saved login profiles (server, user, password and repository), kept in the local
	/// settings: "LoginProfiles" lists the names separated by '|', and each profile's fields are
	/// under "LoginProfile_" + name + "_" + field (the password protected for the current user).
	/// </summary>
	public class LoginProfiles
	{
		private const string ListKey = "LoginProfiles";
		private const string KeyPrefix = "LoginProfile_";

		/// <summary>
		/// One saved login.
		/// </summary>
		public class Profile
		{
			/// <summary>The profile's name.</summary>
			public string Name = string.Empty;
			/// <summary>The server's address.</summary>
			public string Server = string.Empty;
			/// <summary>The user's login.</summary>
			public string UserName = string.Empty;
			/// <summary>The password; empty unless RememberPassword.</summary>
			public string Password = string.Empty;
			/// <summary>Whether the password is kept.</summary>
			public bool RememberPassword = false;
			/// <summary>The repository to open after login.</summary>
			public string Repository = string.Empty;
			/// <summary>Whether that repository is opened without asking.</summary>
			public bool AutoChooseRepository = false;
		}

		private ClientInstance _ci;

		/// <summary>
		/// The profiles of the client ci.
		/// </summary>
		public LoginProfiles( ClientInstance ci )
		{
			_ci = ci;
		}

		/// <summary>
		/// The names of the saved profiles, in the order saved.
		/// </summary>
		public ArrayList ListProfiles()
		{
			ArrayList names = new ArrayList();
			foreach ( string strName in LocalSettings.GetString( ListKey ).Split( '|' ) )
			{
				if ( strName.Length > 0 && !names.Contains( strName ) )
				{
					names.Add( strName );
				}
			}
			return names;
		}

		/// <summary>
		/// The profile named strName (names compared without regard to case), or null.
		/// </summary>
		public Profile GetProfile( string strName )
		{
			if ( strName == null || strName.Length == 0 )
			{
				return null;
			}
			foreach ( string strSaved in ListProfiles() )
			{
				if ( string.Compare( strSaved, strName, true ) == 0 )
				{
					Profile p = new Profile();
					p.Name = strSaved;
					p.Server = LocalSettings.GetString( Key( strSaved, "Server" ) );
					p.UserName = LocalSettings.GetString( Key( strSaved, "UserName" ) );
					p.RememberPassword = LocalSettings.GetBool( Key( strSaved, "RememberPassword" ) );
					p.Password = p.RememberPassword ? LocalSettings.GetPasswordString( Key( strSaved, "Password" ) ) : string.Empty;
					p.Repository = LocalSettings.GetString( Key( strSaved, "Repository" ) );
					p.AutoChooseRepository = LocalSettings.GetBool( Key( strSaved, "AutoChooseRepository" ) );
					return p;
				}
			}
			return null;
		}

		/// <summary>
		/// Saves p under its name (replacing a profile of that name); the password is kept, protected
		/// for the current user, only with RememberPassword.
		/// </summary>
		public void SaveProfile( Profile p )
		{
			if ( p == null || p.Name == null || p.Name.Trim().Length == 0 || p.Name.IndexOf( '|' ) >= 0 )
			{
				throw new ArgumentException( "A profile needs a name without '|'." );
			}
			string strName = p.Name.Trim();
			DeleteProfile( strName );
			ArrayList names = ListProfiles();
			names.Add( strName );
			LocalSettings.SetString( ListKey, string.Join( "|", (string[])names.ToArray( typeof( string ) ) ) );
			LocalSettings.SetString( Key( strName, "Server" ), p.Server );
			LocalSettings.SetString( Key( strName, "UserName" ), p.UserName );
			LocalSettings.SetBool( Key( strName, "RememberPassword" ), p.RememberPassword );
			LocalSettings.SetString( Key( strName, "Password" ), ( p.RememberPassword && !string.IsNullOrEmpty( p.Password ) )
				? Convert.ToBase64String( ProtectedData.Protect( Encoding.UTF8.GetBytes( p.Password ), null, DataProtectionScope.CurrentUser ) ) : string.Empty );
			LocalSettings.SetString( Key( strName, "Repository" ), p.Repository );
			LocalSettings.SetBool( Key( strName, "AutoChooseRepository" ), p.AutoChooseRepository );
		}

		/// <summary>
		/// Removes the profile named strName (names compared without regard to case) and its fields.
		/// </summary>
		public void DeleteProfile( string strName )
		{
			ArrayList kept = new ArrayList();
			foreach ( string strSaved in ListProfiles() )
			{
				if ( string.Compare( strSaved, strName, true ) == 0 )
				{
					foreach ( string strField in new string[] { "Server", "UserName", "Password", "Repository" } )
					{
						LocalSettings.SetString( Key( strSaved, strField ), string.Empty );
					}
					LocalSettings.SetBool( Key( strSaved, "RememberPassword" ), false );
					LocalSettings.SetBool( Key( strSaved, "AutoChooseRepository" ), false );
				}
				else
				{
					kept.Add( strSaved );
				}
			}
			LocalSettings.SetString( ListKey, string.Join( "|", (string[])kept.ToArray( typeof( string ) ) ) );
		}

		private static string Key( string strName, string strField )
		{
			return KeyPrefix + strName + "_" + strField;
		}
	}
}
