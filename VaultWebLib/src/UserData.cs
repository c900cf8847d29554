/*
 * Builds the user rows for a grid. Select reads every user from the admin API, optionally drops
 * inactive ones, and keeps only members of the group given as text. It turns the rights bit flags
 * into letter codes and the status sign into text, then sorts the rows with the nested comparer
 * for the sort expression. Errors give an empty list.
 */
using System;
using System.Collections;

using VaultLib;
using VaultServiceAPILib;
using VaultServiceBase;

namespace VaultWebLib
{
	public class UserData
	{
		int _id;
		string _login;
		string _name;
		string _email;
		string _defaultrights;
		string _status;

		class Comparer : FieldComparer
		{
			public Comparer(string field) : base(field)
			{
			}

			override protected int _Compare(object x, object y)
			{
				UserData lhs = (UserData) x;
				UserData rhs = (UserData) y;

				int cmpval;
				switch(Field)
				{
					// Login returns at once, since a Login tie-break would add nothing.
					case "Login": return string.Compare(lhs.Login, rhs.Login, true) * Ascending;
					case "Name": cmpval = string.Compare(lhs.Name, rhs.Name, true); break;
					case "Email":
						cmpval = string.Compare(lhs.Email, rhs.Email, true);
						// If either does not specify an e-mail address...
						if(lhs.Email == string.Empty || rhs.Email == string.Empty)
							cmpval *= -1; // reverse the normal comparand
						break;
					// Negated, so "RCA" comes before "RC", then "R", then "" (a shorter prefix
					// compares lower before negation).
					case "DefaultRights": cmpval = -string.Compare(lhs.DefaultRights, rhs.DefaultRights, true); break;
					case "Status":
						if(eq(lhs.Status, rhs.Status))
							cmpval = 0;
						else
						{
							// The case-insensitive eq lets "Logged in" match; the order is
							// logged-in users first, then blank, then inactive.
							if(eq(lhs.Status, "Logged In") || eq(rhs.Status, "Inactive"))
								cmpval = -1;
							else
								cmpval = 1;
						}
						break;
					default: cmpval = 0; break;
				}

				if(cmpval == 0)
					return string.Compare(lhs.Login, rhs.Login, true) * Ascending;
				else
					return cmpval * Ascending;
			}

			private static bool eq(string a, string b)
			{
				return string.Compare(a, b, true) == 0;
			}
		}

		public int ID
		{
			get
			{
				return _id;
			}
		}

		public string Login
		{
			get
			{
				return _login;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}
		
		public string Email
		{
			get
			{
				return _email;
			}
		}

		public string DefaultRights
		{
			get
			{
				return _defaultrights;
			}
		}

		public string Status
		{
			get
			{
				return _status;
			}
		}
		
		private UserData(int id, string login, string name, string email, string defaultrights, string status)
		{
			_id = id;
			_login = login;
			_name = name;
			_email = email;
			_defaultrights = defaultrights;
			_status = status;
		}

		public static object Select(bool hideInactiveUsers, string groupFilterID, string sortExpression)
		{
			try
			{
				VaultUserColl users = new VaultUserColl();
				if(VaultAdminServiceAPI.GetUserList(ref users) != 0)
					return new ArrayList();

				ArrayList UD = new ArrayList();
				foreach(VaultUser v in users)
				{
					if(v.isActive || !hideInactiveUsers)
					{
						string rights;
						// The highest set bit wins: DefaultRights 6 gives "RCA", and 3 gives "RC".
						if((v.DefaultRights & 4u) > 0u)
							rights = "RCA";
						else if((v.DefaultRights & 2u) > 0u)
							rights = "RC";
						else if((v.DefaultRights & 1u) > 0u)
							rights = "R";
						else
							rights = "";

						string status;
						if(v.Status > 0)
							status = "Logged in";
						else if(v.Status < 0)
							status = "Inactive";
						else
							status = "";

						bool ok = false;
						// Parsed for each kept user; non-numeric text throws a FormatException,
						// which ends in the empty list. A negative ID turns the group filter off.
						int gid = int.Parse(groupFilterID);
						if(gid < 0)
							ok = true;
						else
						{
							foreach(VaultGroup g in v.BelongToGroups)
							{
								if(gid == g.GroupID)
								{
									ok = true;
									break;
								}
							}
						}

						if(ok)
							UD.Add(new UserData(v.UserID, v.Login, v.Name, v.Email, rights, status));
					}
				}

				UD.Sort(new Comparer(sortExpression));
				return UD;
			}
			catch(Exception e)
			{
				VaultLogManager.Instance.LogException(e);
				return new ArrayList();
			}
		}
	}
}
