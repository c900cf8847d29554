/*
 * Supplies rows for repository access grids in two forms. Group rows show groups' rights on the
 * requested repository, or one group's rights across repositories. User rows show users' rights on
 * the requested repository, or one user's rights across repositories. Select methods call the
 * admin service, map the results into rows and sort them. Delete, Update and Insert forward
 * changes to RemoveRepositoryAccess or AddRepositoryAccess, passing true for groups and false for
 * users. Repository, group and user IDs come from the current request through Helpers, and errors
 * are logged and swallowed.
 */
using System;
using VaultServiceAPILib;
using VaultServiceBase;
using VaultLib;
using System.Collections;

namespace VaultWebLib {

    public class RepositoryAccessForGroupData {
        
        /// <summary>
        /// Always sorts ascending by Name, using String.Compare, which is culture-sensitive and
        /// case-sensitive.
        /// </summary>
        private class Comparer : System.Collections.IComparer {
            int System.Collections.IComparer.Compare(object x, object y) { return String.Compare(((RepositoryAccessForGroupData)x).Name, ((RepositoryAccessForGroupData)y).Name); }
        }

        private int                 _id;
        private string              _name;
        private VaultRepositoryAccess  _rights;
        private bool                _byDefault;

        /// <summary>
        /// GroupID and RepID both return _id. Select stores group IDs there, while SelectForGroup
        /// stores repository IDs, so callers must read the property that matches the Select used.
        /// </summary>
        public int                  GroupID { get { return _id; } }
        public int                  RepID { get { return _id; } }
        public string               Name { get { return _name; } }
        /// <summary>
        /// Only SelectForGroup can set _byDefault, so the suffix never appears on rows from Select.
        /// </summary>
        public string               Rights { get { return (_byDefault) ? (Helpers.ToString(_rights) + " (Repository Default)") : (Helpers.ToString(_rights)); } }

        private                     RepositoryAccessForGroupData(int id, string name, VaultRepositoryAccess rights, bool byDefault) { _id = id; _name = name; _rights = rights; _byDefault = byDefault; }
    
        public static object        Select() {
            try {
                ArrayList list = new ArrayList();
                VaultGroupSummary[] groups;
                int e = VaultAdminServiceAPI.GetGroupsWithAssignmentsForRep(Helpers.RequestedRepID(), out groups);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred getting Groups for Repository: " + Helpers.ErrorMessage(e));
                // The group whose ID is 1 is left out. The remaining groups are listed with
                // _byDefault false.
                foreach (VaultGroupSummary group in groups) { if ((int)group.GroupID == 1) continue; list.Add(new RepositoryAccessForGroupData((int)group.GroupID, group.FullName, group.AccessInfo.AccessLevel, false)); }
                list.Sort(new Comparer());
                return list;
            }
            catch (Exception e) { VaultLogManager.Instance.LogException(e); return new ArrayList(); }
        }

        public static void          Delete(int GroupID) {
            try { int e = VaultAdminServiceAPI.RemoveRepositoryAccess(Helpers.RequestedRepID(), GroupID, true); if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred removing Repository Access: " + Helpers.ErrorMessage(e));
            } catch (Exception e) { VaultLogManager.Instance.LogException(e); }
        }

        /// <summary>
        /// The rights text maps "Full Admin" to FullAdmin and "Access" to Access. Any other text,
        /// null included, becomes NoAccess. The change is sent through AddRepositoryAccess, and
        /// true is returned only when the service reports NONE.
        /// </summary>
        public static bool          Update(string rights, int GroupID) {
            try {
                VaultRepositoryAccess a;
                switch (rights) { case "Full Admin": a = VaultRepositoryAccess.FullAdmin; break; case "Access": a = VaultRepositoryAccess.Access; break; default: a = VaultRepositoryAccess.NoAccess; break; }
                int e = VaultAdminServiceAPI.AddRepositoryAccess(Helpers.RequestedRepID(), GroupID, true, a);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred adding repository access: " + Helpers.ErrorMessage(e));
                return true;
            }
            catch (Exception e) { VaultLogManager.Instance.LogException(e); return false; }
        }

        /// <summary>
        /// Unlike Update, this takes the access level directly and does not report success to the
        /// caller.
        /// </summary>
        public static void Insert(int gid, VaultLib.VaultRepositoryAccess access)
        {
            try { int e = VaultAdminServiceAPI.AddRepositoryAccess(Helpers.RequestedRepID(), gid, true, access); if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred adding Repository Access: " + Helpers.ErrorMessage(e));
            } catch (Exception e) { VaultLogManager.Instance.LogException(e); }
        }


        public static object SelectForGroup()
        {
            try
            {
                ArrayList list = new ArrayList();
                ArrayList foo;
                int e = VaultAdminServiceAPI.ListRepAccessByGroup(Helpers.RequestedGID(), out foo);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred getting repository access by group: " + Helpers.ErrorMessage(e));
                // Each element of the untyped ArrayList is cast to VaultAccessInfo by the foreach.
                // The row name is looked up with Helpers.RepName from the repository ID. The row
                // is marked as a repository default when the access type is ByDefault.
                foreach (VaultAccessInfo ai in foo) { list.Add(new RepositoryAccessForGroupData(ai.ID, Helpers.RepName(ai.ID), ai.AccessLevel, ai.AccessType == VaultAccessType.ByDefault)); }
                list.Sort(new Comparer());
                return list;
            }
            catch (Exception e) { VaultLogManager.Instance.LogException(e); return new ArrayList(); }
        }
    }

    public class          RepositoryAccessForUserData {

        /// <summary>
        /// For "Rights", a tie is 0. Otherwise the result is -1 when a is "No Access" or b is "Full
        /// Admin", and 1 in every other case. For example, a = "Access" and b = "Full Admin" gives
        /// -1, so "Access" sorts before "Full Admin". An unknown field gives 0 and falls to the
        /// name order below.
        /// </summary>
        private class Comparer : FieldComparer {
            public Comparer(string field) : base(field) { }
            protected override int _Compare(object x, object y) {
                RepositoryAccessForUserData a = (RepositoryAccessForUserData)x; RepositoryAccessForUserData b = (RepositoryAccessForUserData)y; int r;
                switch (Field) {
                    // Name order ignores case and returns at once, with no tie-break.
                    case "Name": return String.Compare(a.Name, b.Name, true) * Ascending;
                    case "Rights": if (a.Rights == b.Rights) r = 0; else if (a.Rights == "No Access" || b.Rights == "Full Admin") r = -1; else r = 1; break;
                    // This comparison is case-sensitive, unlike the name comparison.
                    case "InheritedFrom": r = String.Compare(a.InheritedFrom, b.InheritedFrom); break;
                    default: r = 0; break;
                }
                // Ties fall back to a case-insensitive name order; every result is scaled by
                // Ascending.
                if (r == 0) { return String.Compare(a.Name, b.Name, true) * Ascending; } else return r * Ascending;
            }
        }

        private int                 _id;
        private string              _name;
        private VaultRepositoryAccess  _rights;
        private VaultAccessType     _inheritationType;
        private string              _inheritationGroup;

        /// <summary>
        /// UserID and RepID both return _id. Select stores user IDs there, while SelectForUser
        /// stores repository IDs.
        /// </summary>
        public int                  UserID { get { return _id; } }
        public int                  RepID { get { return _id; } }
        public string               Name { get { return _name; } }
        public string               Rights { get { return Helpers.ToString(_rights); } }
        /// <summary>
        /// Every access type not listed falls to the group text. SelectForUser rows are all
        /// GlobalAdmin, so their null group name never reaches this branch.
        /// </summary>
        public string               InheritedFrom { get { switch (_inheritationType) { case VaultAccessType.GlobalAdmin: return "Global admin"; case VaultAccessType.ByDefault: return "Repository default"; case VaultAccessType.ByUser:return "Directly assigned"; default: return _inheritationGroup + " group"; } } }
        /// <summary>
        /// Rows built by SelectForUser are all GlobalAdmin, so they are neither editable nor
        /// deletable. Rows are deletable only when access was assigned directly to the user.
        /// </summary>
        public bool                 IsEditable { get { return (_inheritationType != VaultAccessType.GlobalAdmin); } }
        public bool                 IsDeletable { get { return (_inheritationType == VaultAccessType.ByUser); } }

        private                     RepositoryAccessForUserData(int id, string name, VaultRepositoryAccess rights, VaultAccessType inheritationType, string inheritationGroup) { _id = id; _name = name; _rights = rights; _inheritationType = inheritationType; _inheritationGroup = inheritationGroup; }
    
        public static object        Select(bool hideInactive, string sortExpression) {
            try {
                ArrayList list = new ArrayList();
                VaultUserColl userList;
                int e = VaultAdminServiceAPI.GetRepositoryUsers(Helpers.RequestedRepID(), hideInactive, false, out userList);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred getting Repository Users: " + Helpers.ErrorMessage(e));

                VaultGroupSummary[] groups = Helpers.GroupSummaries();
                foreach (VaultUser user in userList)
                {
                    // The label starts as the user's access group name. It is replaced by the full
                    // name of the first group summary with the same group ID, found by a linear
                    // scan for each user.
                    string fullName = user.AccessInfo.GroupName;
                    foreach (VaultGroupSummary groupSummary in groups) { if (groupSummary.GroupID == user.AccessInfo.GroupID) { fullName = groupSummary.FullName; break; } }
                    // Global admins are shown as FullAdmin whatever access level is stored for
                    // them.
                    list.Add(new RepositoryAccessForUserData(user.UserID, user.Login, (user.AccessInfo.AccessType == VaultAccessType.GlobalAdmin) ? VaultRepositoryAccess.FullAdmin : user.AccessInfo.AccessLevel, user.AccessInfo.AccessType, fullName));
                }
                // Sorted by the requested field through the Comparer above, with ties in name
                // order.
                list.Sort(new Comparer(sortExpression));
                return list;
            }
            catch (Exception e) { VaultLogManager.Instance.LogException(e); return new ArrayList(); }
        }

        public static void          Delete(int UserID) {
            try { int e = VaultAdminServiceAPI.RemoveRepositoryAccess(Helpers.RequestedRepID(), UserID, false); if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred removing repository access: " + Helpers.ErrorMessage(e));
            } catch (Exception e) { VaultLogManager.Instance.LogException(e); }
        }

        public static bool          Update(string rights, int UserID) {
            try {
                VaultRepositoryAccess a;
                switch (rights) { case "Full Admin": a = VaultRepositoryAccess.FullAdmin; break; case "Access": a = VaultRepositoryAccess.Access; break; default: a = VaultRepositoryAccess.NoAccess; break; }
                int e = VaultAdminServiceAPI.AddRepositoryAccess(Helpers.RequestedRepID(), UserID, false, a);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred adding repository access: " + Helpers.ErrorMessage(e));
                return true;
            }
            catch (Exception e) { VaultLogManager.Instance.LogException(e); return false; }
        }

        public static object       SelectForUser(string sortExpression)
        {
            try
            {
                ArrayList list = new ArrayList();
                VaultRepositoryInfoColl repositoryList;
                // Every repository is listed, in ID order, before the final re-sort by
                // sortExpression.
                int e = VaultAdminServiceAPI.GetRepositories(VaultLib.VaultRepositoryInfoSortOrder.ID, out repositoryList);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred getting repositories: " + Helpers.ErrorMessage(e));

                VaultRepositoryInfoColl userRepositories;
                e = VaultAdminServiceAPI.GetUserRepositories(Helpers.RequestedUID(System.Web.HttpContext.Current.Request), out userRepositories);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred getting user repositories: " + Helpers.ErrorMessage(e));

                VaultRepositoryInfoColl adminRepositories;
                // The repositories returned by this call are the ones that get Full Admin below.
                e = VaultAdminServiceAPI.GetUserRepositories(Helpers.RequestedUID(System.Web.HttpContext.Current.Request), true, out adminRepositories);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred getting user admin repositories: " + Helpers.ErrorMessage(e));

                foreach (VaultRepositoryInfo repInfo in repositoryList)
                {
                    VaultRepositoryAccess access = VaultRepositoryAccess.NoAccess;
                    // A match in the admin list takes precedence. If a repository appears in both
                    // lists, it gets FullAdmin. If it appears only in the user list, it gets
                    // Access, and otherwise NoAccess.
                    foreach (VaultRepositoryInfo adminInfo in adminRepositories) { if (adminInfo.RepID == repInfo.RepID) { access = VaultRepositoryAccess.FullAdmin; break; } }
                    if (access != VaultRepositoryAccess.FullAdmin) { foreach (VaultRepositoryInfo userInfo in userRepositories) { if (userInfo.RepID == repInfo.RepID) { access = VaultRepositoryAccess.Access; break; } } }
                    // Every row is built with GlobalAdmin and a null group, so InheritedFrom reads
                    // "Global admin" on all of them.
                    list.Add(new RepositoryAccessForUserData(repInfo.RepID, repInfo.RepName, access, VaultAccessType.GlobalAdmin, null ));
                }
                list.Sort(new Comparer(sortExpression)); return list;
            }
            catch (Exception e) { VaultLogManager.Instance.LogException(e); return new ArrayList(); }
        }
    }

}
