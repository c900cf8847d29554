using System;
using System.Collections.Generic;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Named option values in the order they were set (a name occurs once; names ignore case).
	/// </summary>
	public class UserOptionsCollection
	{
		private List<string> _names = new List<string>();
		private List<string> _values = new List<string>();

		public UserOptionsCollection()
		{
		}

		/// <summary>
		/// The options names[i] = values[i].
		/// </summary>
		public UserOptionsCollection( string[] names, string[] values )
		{
			for ( int i = 0; names != null && i < names.Length; i++ )
			{
				SetOption( names[i], ( values != null && i < values.Length ) ? values[i] : string.Empty );
			}
		}

		public int Count
		{
			get { return _names.Count; }
		}

		private int IndexOf( string strName )
		{
			return _names.FindIndex( delegate( string s ) { return string.Compare( s, strName, StringComparison.OrdinalIgnoreCase ) == 0; } );
		}

		/// <summary>Sets (or adds) the option strName.</summary>
		public void SetOption( string strName, string strValue )
		{
			int i = IndexOf( strName );
			if ( i < 0 )
			{
				_names.Add( strName );
				_values.Add( strValue );
			}
			else
			{
				_values[i] = strValue;
			}
		}

		/// <summary>True when the option strName is set.</summary>
		public bool HasOption( string strName )
		{
			return IndexOf( strName ) >= 0;
		}

		/// <summary>The value of strName; null when it is not set.</summary>
		public string GetOption( string strName )
		{
			int i = IndexOf( strName );
			return ( i < 0 ) ? null : _values[i];
		}

		public string GetNameAt( int i )
		{
			return _names[i];
		}

		public string GetValueAt( int i )
		{
			return _values[i];
		}

		/// <summary>The i-th value as a boolean; false when it is none.</summary>
		public bool GetValueAtAsBool( int i )
		{
			bool b;
			return bool.TryParse( _values[i], out b ) && b;
		}

		/// <summary>The i-th value as a number; 0 when it is none.</summary>
		public int GetValueAtAsInt( int i )
		{
			int n;
			return int.TryParse( _values[i], out n ) ? n : 0;
		}

		/// <summary>The names, in order.</summary>
		public string[] Names
		{
			get { return _names.ToArray(); }
		}

		/// <summary>The values, in the order of the names.</summary>
		public string[] Values
		{
			get { return _values.ToArray(); }
		}
	}
}
