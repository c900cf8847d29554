/*
 * Lists the repositories that the logged-in user administers, as id and name rows for a bound
 * control, and gives an empty list on a service error code or any exception.
 */
using System;
using VaultServiceAPILib;
using VaultServiceBase;
using VaultLib;
using System.Collections;

namespace VaultWebLib {

    public class RepositoryData {
        
        private int                 _id;
        private string              _name;

        public int                  ID { get { return _id; } }
        public string               Name { get { return _name; } }

        private                     RepositoryData(int id, string name) { _id = id; _name = name; }
        
        public static object        Select() {
            try {
                ArrayList list = new ArrayList();
                VaultRepositoryInfoColl repositoryList;
                // Asks only for repositories this logged-in user administers (the true argument);
                // a failure code returns an empty list silently.
                if (VaultAdminServiceAPI.GetUserRepositories(Helpers.LoggedInUserID(), true, out repositoryList) != (int)VaultLib.Errors.NONE) return list;
                // Rows keep the order the service returns, since no sort is applied.
                foreach (VaultRepositoryInfo ri in repositoryList) list.Add(new RepositoryData(ri.RepID, ri.RepName));
                return list;
            }
            catch (Exception e) { VaultLogManager.Instance.LogException(e); return new ArrayList(); }
        }

    }

}
