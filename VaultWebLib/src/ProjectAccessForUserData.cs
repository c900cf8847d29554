/*
 * Builds project permission rows for a data-bound grid and applies its edits for the project named
 * in the request. Select lists one row per project user, with the group's full name and how the
 * rights were gained, and SelectForUser lists one row per project with the requested user's
 * effective permission. Update sets rights by display text, and Delete removes a user's assigned
 * access. Both list methods sort through the nested Comparer, and every method catches its own
 * exceptions and logs them instead of throwing.
 */
using System;
using VaultServiceAPILib;
using VaultServiceBase;
using VaultLib;
using System.Collections;

namespace VaultWebLib {

    public class          ProjectAccessForUserData {

        private class Comparer : FieldComparer {
            /// <summary>
            /// Field and Ascending come from the FieldComparer base, built from the sort expression
            /// passed to the list methods.
            /// </summary>
            public Comparer(string field) : base(field) { }
            protected override int _Compare(object x, object y) {
                ProjectAccessForUserData a = (ProjectAccessForUserData)x; ProjectAccessForUserData b = (ProjectAccessForUserData)y; int r;
                switch (Field) {
                    case "Name": return String.Compare(a.Name, b.Name, true) * Ascending;
                    // Ranks rights text with No Access lowest and Full Admin highest, and Read
                    // Only below Modify; e.g. a = "Modify", b = "Read Only" matches no test and
                    // gives 1. It depends on Rights returning exactly these strings.
                    case "Rights": if (a.Rights == b.Rights) r = 0; else if (a.Rights == "No Access" || b.Rights == "Full Admin" || (a.Rights == "Read Only" && b.Rights == "Modify")) r = -1; else r = 1; break;
                    // Culture-aware and case-sensitive, unlike the name comparisons.
                    case "InheritedFrom": r = String.Compare(a.InheritedFrom, b.InheritedFrom); break;
                    // An unknown sort field leaves r at 0, so rows end up in name order only.
                    default: r = 0; break;
                }
                // Ties fall back to a case-insensitive name order; every result is scaled by Ascending.
                if (r == 0) { return String.Compare(a.Name, b.Name, true) * Ascending; } else return r * Ascending;
            }
        }
        
        /// <summary>
        /// Holds a user id for rows from Select and a project id for rows from SelectForUser;
        /// UserID and ProjID both return it.
        /// </summary>
        private int                         _id;
        private string                      _name;
        private MantisLib.PermissionVal     _rights;
        private MantisLib.PermissionType    _inheritationType;
        private string                      _inheritationGroup;

        public int                          UserID { get { return _id; } }
        public int                          ProjID { get { return _id; } }
        public string                       Name { get { return _name; } }
        public string                       Rights { get { return Helpers.ToString(_rights); } }
        /// <summary>
        /// Any permission type other than the three named is treated as group inherited, using the
        /// stored group name.
        /// </summary>
        public string                       InheritedFrom { get { switch (_inheritationType) { case MantisLib.PermissionType.GLOBAL: return "Global admin"; case MantisLib.PermissionType.DEFAULT: return "Project default"; case MantisLib.PermissionType.USER: return "Directly assigned"; default: return _inheritationGroup + " group"; } } }
        /// <summary>
        /// GLOBAL rows can't be edited and only USER rows can be deleted, so every SelectForUser
        /// row is both read-only and non-deletable.
        /// </summary>
        public bool                         IsEditable { get { return (_inheritationType != MantisLib.PermissionType.GLOBAL); } }
        public bool                         IsDeletable { get { return (_inheritationType == MantisLib.PermissionType.USER); } }

        /// <summary>
        /// Private, so rows come only from the static list methods.
        /// </summary>
        private                     ProjectAccessForUserData(int id, string name, MantisLib.PermissionVal rights, MantisLib.PermissionType inheritationType, string inheritationGroup) { _id = id; _name = name; _rights = rights; _inheritationType = inheritationType; _inheritationGroup = inheritationGroup; }
    
        public static object        Select(bool hideInactive, string sortExpression) {
            try {
                ArrayList list = new ArrayList();
                VaultUserColl userList;
                int e = VaultAdminServiceAPI.GetProjectUsers(Helpers.RequestedPID(), hideInactive, false, out userList);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred getting Project Users: " + Helpers.ErrorMessage(e));

                // Group summaries are fetched once, before the loop, and shared by every user.
                VaultGroupSummary[] groups = Helpers.GroupSummaries();
                foreach (VaultUser user in userList)
                {
                    string fullName = user.AccessInfo.GroupName;
                    // Keeps the access info's group name when no summary has a matching id.
                    foreach (VaultGroupSummary groupSummary in groups) { if (groupSummary.GroupID == user.AccessInfo.GroupID) { fullName = groupSummary.FullName; break; } }
                    // The work item project access level and type are cast straight to the
                    // permission enums, so their numeric values must match.
                    list.Add(new ProjectAccessForUserData(user.UserID, user.Login, (MantisLib.PermissionVal)user.AccessInfo.WorkItemProjectAccessLevel, (MantisLib.PermissionType)user.AccessInfo.WorkItemProjectAccessType, fullName));
                }
                list.Sort(new Comparer(sortExpression));
                return list;
            }
            catch (Exception e) { VaultLogManager.Instance.LogException(e); return new ArrayList(); }
        }

        public static void          Delete(int UserID) {
            // Failures are only logged, so the caller can't tell whether the access was removed.
            try { int e = VaultAdminServiceAPI.RemoveProjectAccess(Helpers.RequestedPID(), UserID, false); if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred removing project access: " + Helpers.ErrorMessage(e));
            } catch (Exception e) { VaultLogManager.Instance.LogException(e); }
        }

        public static bool          Update(string rights, int UserID) {
            try {
                MantisLib.PermissionVal a;
                // Unknown text, including null, maps to no access.
                switch (rights) { case "Full Admin": a = MantisLib.PermissionVal.FULLACCESS; break; case "Read Only": a = MantisLib.PermissionVal.READONLY; break; case "Modify": a = MantisLib.PermissionVal.MODIFY; break; default: a = MantisLib.PermissionVal.NOACCESS; break; }
                // Update goes through the add call, so a user's assigned rights are set by adding
                // access at the chosen level.
                int e = VaultAdminServiceAPI.AddProjectAccess(Helpers.RequestedPID(), UserID, false, a);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred adding repository access: " + Helpers.ErrorMessage(e));
                return true;
            }
            catch (Exception e) { VaultLogManager.Instance.LogException(e); return false; }
        }

        /// <summary>
        /// Projects are sorted by the same comparer, with the project name in Name and the
        /// effective permission in Rights.
        /// </summary>
        public static object       SelectForUser(string sortExpression)
        {
            try
            {
                ArrayList list = new ArrayList();
                // The new collection is replaced by the out argument of the next call.
                MantisLib.MantisProjectColl projectList = new MantisLib.MantisProjectColl();
                // Projects are listed for user 1 rather than the requested user; the requested
                // user's rights come from the permission lookup below.
                int e = VaultAdminServiceAPI.GetUserProjects(1, false, out projectList);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred getting repositories: " + Helpers.ErrorMessage(e));

                // Reads the user id from HttpContext.Current, so this needs a live request;
                // without one the exception ends in an empty list.
                MantisLib.UserPermissions userPermissions = new MantisLib.UserPermissions(Helpers.RequestedUID(System.Web.HttpContext.Current.Request));
                e = VaultAdminServiceAPI.ListUserPermissions(Helpers.RequestedUID(System.Web.HttpContext.Current.Request), userPermissions);
                if (e != (int)VaultLib.Errors.NONE) throw new Exception("An error occurred getting user repositories: " + Helpers.ErrorMessage(e));

                foreach (MantisLib.MantisProject proj in projectList)
                {
                    // Assumes every listed project has an entry in ProjectPermissions; a missing
                    // id gives null and the cast member access throws, so the whole list comes
                    // back empty.
                    list.Add(new ProjectAccessForUserData(proj.ID, proj.Name, ((MantisLib.UserProjectPermissions)userPermissions.ProjectPermissions[proj.ID]).EffectivePermission, MantisLib.PermissionType.GLOBAL, null));
                }
                list.Sort(new Comparer(sortExpression));
                return list;
            }
            catch (Exception e) { VaultLogManager.Instance.LogException(e); return new ArrayList(); }
        }
    }

}
