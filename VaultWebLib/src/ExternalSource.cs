/*
 * Wraps the external sources returned by VaultServiceAPI.ListExternalSources into read-only row
 * objects for a grid. Select builds one row per source and sorts the rows with the nested field
 * comparer, keyed by the sort expression it receives. A non-zero status, or any exception, gives
 * an empty list, and the exception is logged. Both password properties return a fixed mask, so the
 * real passwords kept in the fields never reach the page through them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using VaultLib;
using VaultServiceAPILib;
using VaultServiceBase;

namespace VaultWebLib
{
	public class ExternalSource
	{
		private int		_id;
		private short 	_externalType;
		private string	_path;
		private string 	_externalUsername;
		private	string	_externalPassword;
		private string	_impersonatedUsername;
		private string	_impersonatedPassword;

		public int ID
		{
			get
			{
				return _id;
			}
		}

		/// <summary>
		/// The stored short code is shown through VaultExternalSource.GetName, and the comparer
		/// sorts on this display name, not on the numeric code.
		/// </summary>
		public string ExternalType 
		{ 
			get 
			{
				return VaultExternalSource.GetName(_externalType);
			}
		} 

		public string ExternalTypeShort
		{
			get
			{
				return VaultExternalSource.GetShortName(_externalType);
			}
		}

		public string Path
		{
			get 
			{
				return _path;
			}
		}

		public string ExternalUsername
		{
			get 
			{ 
				return _externalUsername;
			}
		}

		/// <summary>
		/// Always the same mask, whatever _externalPassword holds.
		/// </summary>
		public string ExternalPassword
		{
			get
			{
				return "********";
			}
		}

		public string ImpersonatedUser
		{
			get 
			{ 
				return _impersonatedUsername;
			}
		}

		public string ImpersonatedPassword
		{
			get 
			{ 
				return "********";
			}
		}

		private class Comparer : FieldComparer
		{
			public Comparer(string field) : base(field)
			{
			}

			/// <summary>
			/// Path and type sort ascending, user name descending, each reversed by DESC; ties and
			/// unknown fields fall back to path, scaled by Ascending.
			/// </summary>
			override protected int _Compare(object x, object y)
			{
				ExternalSource lhs = (ExternalSource) x;
				ExternalSource rhs = (ExternalSource) y;

				int cmpval;
				switch(Field)
				{
					case "Path": cmpval = string.Compare(lhs.Path, rhs.Path, true); break;
					case "ExternalType": cmpval = string.Compare(lhs.ExternalType, rhs.ExternalType, true); break;
					case "ExternalUsername": cmpval = -string.Compare(lhs.ExternalUsername, rhs.ExternalUsername, true); break;
					default: cmpval = 0; break;
				}
					
				if(cmpval == 0)
					return string.Compare(lhs.Path, rhs.Path, true) * Ascending;
				else
					return cmpval * Ascending;
			}

			private static bool eq(string a, string b)
			{
				return string.Compare(a, b, true) == 0;
			}
		}

		private ExternalSource(int id, short externalType, string path,
			string externalUsername, string externalPassword, 
			string impersonatedUsername, string impersonatedPassword)
		{
			_id = id;
			_externalType = externalType;
			_path = path;
			_externalUsername = externalUsername;
			_externalPassword = externalPassword;
			_impersonatedUsername = impersonatedUsername;
			_impersonatedPassword = impersonatedPassword;
		}

		/// <summary>
		/// The sortExpression is handed unchanged to Comparer, whose field switch decides the
		/// order; an unknown expression gives every row a zero and so sorts by path.
		/// </summary>
		public static object Select(string sortExpression)
		{
			try
			{
				VaultExternalSource[] xss = null;
				if(VaultServiceAPI.ListExternalSources(out xss) != 0)
					return new ArrayList();

				ArrayList list = new ArrayList();
				foreach(VaultExternalSource xs in xss)
				{
					list.Add(new ExternalSource(xs.ExternalID, xs.ExternalType, xs.Path, 
						xs.Username, xs.Password, 
						xs.ImpersonatedUser, xs.ImpersonatedPassword));
				}
				
				// ArrayList.Sort is not stable, so only the path tie-break in the comparer fixes
				// the order; rows with equal paths may come back in any order.
				list.Sort(new Comparer(sortExpression));
				return list;
			}
			catch(Exception e)
			{
				VaultLogManager.Instance.LogException(e);
				return new ArrayList();
			}
		}
	}
}
