/*
 * Builds the list of user names in an external VSS database that have no matching login in Vault,
 * for binding by a data source control. Select finds the external source by ID and connects
 * through VSSOperations with that source's path, credentials and optional impersonation. It then
 * lists the VSS users, drops any whose name matches an existing Vault login ignoring case, and
 * sorts the rest with the nested comparer. Any exception along the way is logged and turned into
 * an empty list, so the caller never sees a failure.
 */
using System;
using System.Collections;
using VaultLib;
using VaultServiceBase;
using VaultWebLib;
using VaultServiceAPILib;

namespace VaultService.Admin {
	/// <summary>
	/// External User List
	/// </summary>
	public class ExternalUser {
        #region Object Members
        
        private string _username;
        
        public string UserName {
			get {
				return this._username;
			}
        set {
	        this._username = value;
        }
        }
        
        #endregion

        /// <summary>
        /// Private, so instances are created only inside Select, one per VSS user name that has no
        /// Vault login.
        /// </summary>
        private ExternalUser(string strName)
		{
            _username = strName;

		}

		#region Custom Comparer
		
		private class Comparer : FieldComparer
		{
			public Comparer(string field): base(field) { }

			/// <summary>
			/// Only "UserName" is a recognised field; any other sort expression yields 0 and falls
			/// through to the name tie-break below. Every sort therefore ends up ordered by user
			/// name ignoring case, with the result multiplied by the base class's Ascending value.
			/// </summary>
			protected override int _Compare(object x, object y) 
			{
                ExternalUser user1 = (ExternalUser)x;
                ExternalUser user2 = (ExternalUser)y;

				string field = this.Field;
				int val;
				switch (field) 
				{
                    case "UserName": val = string.Compare(user1.UserName, user2.UserName, true); break;
					default: val = 0; break;
				}

				if (val == 0)
                    return string.Compare(user1.UserName, user2.UserName, true) * this.Ascending;
				else
					return val * this.Ascending;

			}

			private static bool eq (string a, string b) 
			{
				return string.Compare(a, b, true) == 0;
			}
		}
		
		#endregion

        public static object Select(int externalID, string sortExpression)
        {
            try
            {
                VSSOperations op = new VSSOperations();

                VaultLib.VaultExternalSource[] external_source = null;
                VaultServiceAPILib.VaultServiceAPI.ListExternalSources(out external_source);
                string strPath = null;
                string strUserPath = null;
                string strPassword = null;

                foreach (VaultLib.VaultExternalSource es in external_source)
                {
                    // The first source whose ExternalID matches supplies the path, login and
                    // password for the connection; the loop stops there.
                    if (es.ExternalID == externalID)
                    {
                        strPath = es.Path;
                        strUserPath = es.Username;
                        strPassword = es.Password;
                        // Impersonation is turned on only when the source has a non-empty
                        // impersonated user, and it is set on op before the connect call below.
                        if ((es.ImpersonatedUser != null) && (es.ImpersonatedUser != string.Empty))
                        {
                            op.ImpersonationUser = es.ImpersonatedUser;
                            op.ImpersonatedPassword = es.ImpersonatedPassword;
                            op.DoImpersonation = true;
                        }
                        break;
                    }
                }

                op.ConnectToVSSDatabase(strPath, strUserPath, strPassword);

                string[] externalUsers = op.ListUsers();
                // A null user list from VSS gives an empty list instead of an error.
                if (externalUsers == null)
                {
                    return new ArrayList();
                }

                VaultUserColl all = null;
                VaultServiceAPILib.VaultServiceAPI.GetUserList(ref all);
                ArrayList al = new ArrayList();
                // Example: VSS users "Ann" and "bob" with an existing Vault login "BOB" leave only
                // Ann in the result. Each VSS name is checked by a linear scan of all Vault users.
                foreach (string user in externalUsers)
                {
                    bool fFound = false;
                    foreach (VaultUser u in (ArrayList)all)
                    {
                        if (string.Compare(u.Login, user, true) == 0)
                        {
                            fFound = true;
                            break;
                        }
                    }
                    if (!fFound)
                    {
                        al.Add(new ExternalUser(user));
                    }
                }
                al.Sort(new Comparer(sortExpression));
                return al;
				
			} 
            catch (Exception e) 
			{
				// There is a log file the significant errors. Writing them to the event log may confuse the user.
                VaultLogManager.Instance.LogException(e);
				return new ArrayList();
			}
		}
	}
}
