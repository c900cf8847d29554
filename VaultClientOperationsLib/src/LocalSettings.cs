using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Typed access to the client's settings on this machine (LocalSettingsCore keeps them).
	/// A setting that was never saved reads as its default: the defaults table below, else
	/// false, 0 or an empty string.
	/// </summary>
	public class LocalSettings : LocalSettingsCore
	{
		/// <summary>
		/// An external program the user set for files with some extensions: one to view or
		/// edit them, one to compare two versions, one to merge.
		/// </summary>
		public class CustomExternalApp
		{
			private string _strName;
			private List<string> _listExtensions = new List<string>();

			public bool ViewEditEnabled = false;
			public string ViewEditApp = string.Empty;
			public bool DiffEnabled = false;
			public string DiffApp = string.Empty;
			public string DiffArgs = string.Empty;
			public bool MergeEnabled = false;
			public string MergeApp = string.Empty;
			public string MergeArgs = string.Empty;
			public bool MergeAutoResolve = false;
			/// <summary>The exit code by which the merge program reports success.</summary>
			public string MergeAppReturnCode = "0";

			/// <summary>
			/// An application named strName for the extensions in strExtensions, separated
			/// by ';', ',' or blanks; a leading "*" or "." of each is dropped.
			/// </summary>
			public CustomExternalApp( string strName, string strExtensions )
			{
				_strName = ( strName != null ) ? strName.Trim() : string.Empty;
				if ( strExtensions != null )
				{
					foreach ( string str in strExtensions.Split( new char[] { ';', ',', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries ) )
					{
						string strExt = str.TrimStart( '*', '.' );
						if ( strExt.Length > 0 && HasExtension( strExt, true ) == false )
						{
							_listExtensions.Add( strExt );
						}
					}
				}
			}

			public string GetName()
			{
				return _strName;
			}

			/// <summary>
			/// A copy of the extension list (without dots).
			/// </summary>
			public List<string> GetExtensionList()
			{
				return new List<string>( _listExtensions );
			}

			/// <summary>
			/// The extensions as the user writes them: "*.cs;*.txt".
			/// </summary>
			public string ExtensionListToString()
			{
				List<string> list = new List<string>();
				foreach ( string str in _listExtensions )
				{
					list.Add( "*." + str );
				}
				return string.Join( ";", list.ToArray() );
			}

			/// <summary>
			/// True when the application is set for strExtension (with or without a dot).
			/// </summary>
			public bool HasExtension( string strExtension, bool bIgnoreCase )
			{
				string strExt = ( strExtension != null ) ? strExtension.TrimStart( '*', '.' ) : string.Empty;
				foreach ( string str in _listExtensions )
				{
					if ( string.Compare( str, strExt, bIgnoreCase ) == 0 )
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Settings whose default is not false, 0 or empty.
		/// </summary>
		private static readonly Dictionary<string, string> _defaults = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase )
		{
			{ "EnableVisualStyles", "True" },
			{ "ShowSplash", "True" },
			{ "BackupFilesInWorkingFolder", "True" },
			{ "NotifyAppLimit", "100" },
			{ "NotifyAppDetailsThreshold", "10" },
			{ "ExpectContinue", "True" },
			{ "UseHTTP11", "True" },
			{ "RequestDBRepositoryDelta", "True" }
		};

		protected LocalSettings()
		{
		}

		private static string GetValueOrDefault( string strKey )
		{
			string strValue = GetValue( strKey );
			if ( strValue == null )
			{
				_defaults.TryGetValue( strKey, out strValue );
			}
			return strValue;
		}

		/// <summary>
		/// The text of a setting; empty when unset.
		/// </summary>
		public static string GetString( string strKey )
		{
			string strValue = GetValueOrDefault( strKey );
			return ( strValue != null ) ? strValue : string.Empty;
		}

		/// <summary>
		/// A true/false setting; false when unset or not a boolean.
		/// </summary>
		public static bool GetBool( string strKey )
		{
			bool bRet;
			return bool.TryParse( GetValueOrDefault( strKey ), out bRet ) && bRet;
		}

		/// <summary>
		/// A number setting; 0 when unset or not a number.
		/// </summary>
		public static int GetInt( string strKey )
		{
			int nRet;
			return int.TryParse( GetValueOrDefault( strKey ), out nRet ) ? nRet : 0;
		}

		/// <summary>
		/// A password kept protected for the current user (base64 of the DPAPI-protected
		/// UTF-8 text); empty when unset or when it cannot be read back.
		/// </summary>
		public static string GetPasswordString( string strKey )
		{
			string strValue = GetValue( strKey );
			if ( string.IsNullOrEmpty( strValue ) )
			{
				return string.Empty;
			}
			try
			{
				byte[] data = ProtectedData.Unprotect( Convert.FromBase64String( strValue ), null, DataProtectionScope.CurrentUser );
				return Encoding.UTF8.GetString( data );
			}
			catch ( Exception e )
			{
				SimpleLogger.Log.WriteLine( null, "The saved password " + strKey + " could not be read.", e );
				return string.Empty;
			}
		}

		public static void SetString( string strKey, string strValue )
		{
			SetValue( strKey, strValue );
		}

		public static void SetBool( string strKey, bool bValue )
		{
			SetValue( strKey, bValue.ToString() );
		}
	}
}
