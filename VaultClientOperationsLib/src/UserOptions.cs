using System;
using System.Collections.Generic;

using VaultClientNetLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// The user's options that the server keeps (read at login, written by SaveToServer), and
	/// the few kept on this machine only (GetLocalInt / SetLocalInt, in LocalSettings). An
	/// option that was never set reads as its default: the table below (what Tools - Options
	/// shows for it), else false, 0 or "".
	/// </summary>
	public class UserOptions
	{
		/// <summary>The server's option category of the client's options.</summary>
		public const int CATEGORY_CLIENT = 1;

		private static readonly Dictionary<string, string> _defaults = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase )
		{
			{ "Recursive", "True" },
			{ OptionKeys.RequireCheckOut, "True" },
			{ OptionKeys.UseChangeSets, "True" },
			{ OptionKeys.ExclusiveLocks, "True" },
			{ OptionKeys.UndoLocalCopy, ( (int)LocalCopyType.Replace ).ToString() },
			{ "WarnResolveMergeStatus", "True" },
			{ "WarnCheckOutFolder", "True" },
			{ "WarnEditBinaryFile", "True" },
			{ "WarnCommitFailed", "True" },
			{ "WarnMergeFailedOnGet", "True" },
			{ "WarnFilesToAdd", "True" },
			{ "ShowGetLatestFile", "True" },
			{ "ShowGetLatestFolder", "True" },
			{ "ShowCheckOutFile", "True" },
			{ "ShowCheckOutFolder", "True" },
			{ "ShowUndoCheckOutFile", "True" },
			{ "ShowUndoCheckOutFolder", "True" },
			{ "ShowHistoryFilterFile", "True" },
			{ "ShowHistoryFilterFolder", "True" },
			{ "ShowEdit", "True" },
			{ "ShowView", "True" },
			{ "ShowHistoryDiffFile", "True" },
			{ "ShowHistoryDiffFolder", "True" },
			{ "ShowDiffFile", "True" },
			{ "ShowDiffFolder", "True" },
			{ "ShowLabelDiffFile", "True" },
			{ "ShowLabelDiffFolder", "True" },
			{ "HistoryDiff", ( (int)DiffAgainstType.ds_Net_Prev_Version ).ToString() },
			{ "LabelDiff", ( (int)DiffAgainstType.ds_Net_Prev_Version ).ToString() },
			{ "FolderDiff", "True" },
			{ "QueryRecursively", "True" },
			{ "HistoryMaxRows", "1000" },
			{ "HistoryFetchRows", "200" },
			{ "AutoRefresh", "True" },
			{ "AutoRefreshInterval", "10" },
			{ "UseDefaultLocale", "True" },
			{ "UseCheckBoxForSelect", "True" },
			{ "ShowColumn_Checkouts", "True" },
			{ "ShowColumn_LocalVersion", "True" },
			{ "ShowColumn_RemoteVersion", "True" },
			{ "ShowColumn_Status", "True" },
			{ "DisplayVirtualFolders", "True" },
			{ "DisplayCloakedFolders", "True" },
			{ "MaximumSizeForCRCs", "1024" },
			{ "MakeBackups", "True" },
			{ "BackupsToKeep", "5" },
			{ OptionKeys.FileTime, ( (int)SetFileTimeType.Current ).ToString() }
		};

		private VaultConnection _connection;
		private UserOptionsCollection _options = new UserOptionsCollection();

		public UserOptions( VaultConnection connection )
		{
			_connection = connection;
		}

		/// <summary>Reads the options from the server.</summary>
		public void LoadFromServer()
		{
			string[] names = new string[0];
			string[] values = new string[0];
			_connection.GetUserOptions( CATEGORY_CLIENT, ref names, ref values );
			_options = new UserOptionsCollection( names, values );
		}

		/// <summary>Writes all options to the server.</summary>
		public void SaveToServer()
		{
			_connection.SetUserOptions( CATEGORY_CLIENT, _options.Names, _options.Values );
		}

		/// <summary>Sets the options of keyValues and writes only those to the server.</summary>
		public void SaveOnlyTheseOptions( UserOptionsCollection keyValues )
		{
			for ( int i = 0; i < keyValues.Count; i++ )
			{
				_options.SetOption( keyValues.GetNameAt( i ), keyValues.GetValueAt( i ) );
			}
			_connection.SetUserOptions( CATEGORY_CLIENT, keyValues.Names, keyValues.Values );
		}

		/// <summary>The options that are set.</summary>
		public UserOptionsCollection Options
		{
			get { return _options; }
		}

		public bool HasOption( string strName )
		{
			return _options.HasOption( strName );
		}

		private string GetValue( string strName )
		{
			string strValue = _options.GetOption( strName );
			if ( strValue == null )
			{
				_defaults.TryGetValue( strName, out strValue );
			}
			return strValue;
		}

		public string GetString( string strName )
		{
			string strValue = GetValue( strName );
			return ( strValue != null ) ? strValue : string.Empty;
		}

		public bool GetBool( string strName )
		{
			bool b;
			return bool.TryParse( GetValue( strName ), out b ) && b;
		}

		public int GetInt( string strName )
		{
			int n;
			return int.TryParse( GetValue( strName ), out n ) ? n : 0;
		}

		public void SetString( string strName, string strValue )
		{
			_options.SetOption( strName, strValue );
		}

		public void SetBool( string strName, bool bValue )
		{
			_options.SetOption( strName, bValue.ToString() );
		}

		/// <summary>A number option kept on this machine only.</summary>
		public int GetLocalInt( string strName )
		{
			return LocalSettings.GetInt( strName );
		}

		/// <summary>Sets a number option kept on this machine only.</summary>
		public void SetLocalInt( string strName, int nValue )
		{
			LocalSettings.SetString( strName, nValue.ToString() );
		}
	}
}
