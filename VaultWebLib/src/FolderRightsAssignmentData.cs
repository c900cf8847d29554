/*
 * Turns folder rights assignments from the admin service into row objects for web pages, and sends
 * rights changes back. The Select methods call ListRightsByFolder, ListRightsByUser or
 * ListRightsByGroup, map each returned item into an instance and return an ArrayList; any
 * exception is logged and gives an empty list. The Insert, Update and Delete methods build one
 * VaultFolderRightsItem, look up the folder ID from the path in the current repository tree, and
 * pass it in a one-element array to AddRights or RemoveRights. Rights move between the numeric
 * mask and the strings "R", "RC" and "RCA" through RightsUint and the Rights property.
 */
using System;
using System.Collections;

using VaultLib;
using VaultServiceBase;
using VaultServiceAPILib;

namespace VaultWebLib
{
	/// <summary>
	/// Holds data about an individual Rights Item from the database.
	/// </summary>
    public class FolderRightsAssignmentData
    {
        #region local data

        /// <summary>
        /// Stored as the inherited-from path for a user's default rights, which are the items with
        /// FolderID 0 in Select_Users. InheritedFrom recognises it, and because the path is not
        /// null, IsDeletable is false for such rows.
        /// </summary>
        private const string DefaultRightsPseudoPath = "(Default Rights)";

        /// <summary>
        /// Holds a user or group ID in folder listings. In rows from SelectForUser and
        /// SelectForGroup it holds the repository ID instead, and _name holds the repository name.
        /// </summary>
        private int _id;
        private string _name;
        /// <summary>
        /// Rights bit mask: RightsUint produces 0, 1, 3 or 7, and the Rights property reads it back
        /// as a string.
        /// </summary>
        private uint _rights;
        /// <summary>
        /// Null means the assignment is at the listed folder itself; otherwise it is the path of
        /// the folder the assignment comes from, or DefaultRightsPseudoPath.
        /// </summary>
        private string _inheritedFromPath;
        private string _inheritedFromGroup;

        #endregion
        #region Properties

        /// <summary>
        /// User ID or Group ID.
        /// </summary>
        public int ID { get { return _id; } }

        /// <summary>
        /// Name of the UserName or GroupName.
        /// </summary>
        public string Name { get { return _name; } }

        /// <summary>
        /// String version of the assigned rights (none, R, RC, or RCA).
        /// </summary>
        public string Rights
        {
            get
            {
                // The highest set bit wins: 7 (from "RCA") has bit 4 set and returns "RCA", 3
                // returns "RC", 1 returns "R" and 0 returns "(none)"; a mask such as 5 also reads
                // as "RCA".
                if ((_rights & 4u) > 0) return "RCA";
                if ((_rights & 2u) > 0) return "RC";
                if ((_rights & 1u) > 0) return "R";
                return "(none)";
            }
        }

        /// <summary>
        /// The path and/or group from which this rights item is inherited.
        /// </summary>
        public string InheritedFrom
        {
            get
            {
                // Checked before the null test, because the pseudo-path is non-null and would
                // otherwise be shown as if it were a real folder path.
                if (_inheritedFromPath == DefaultRightsPseudoPath)
                    return "User's default rights";

                // A null path with a group set means the user gets the right through that group's
                // assignment at this folder.
                if (_inheritedFromPath == null)
                {
                    // if it ISN'T inherited from a group and ISN'T inherited from a path,
                    // this must be a directly-assigned right.
                    if (IsBlank(_inheritedFromGroup))
                        return "Directly assigned";
                    else
                        return _inheritedFromGroup + " group";
                }
                else
                {
                    // Assigned at another folder: the path alone when no group is involved,
                    // otherwise both, e.g. group "Dev" at "$/src" reads "Dev group, at $/src".
                    if (IsBlank(_inheritedFromGroup))
                        return _inheritedFromPath;
                    else
                        return _inheritedFromGroup + " group, at " + _inheritedFromPath;
                }
            }
        }

        /// <summary>
        /// True if this Rights Item is deletable for the given folder.
        /// </summary>
        public bool IsDeletable { get { return (_inheritedFromPath == null && IsBlank(_inheritedFromGroup)); } }

        /// <summary>
        /// The RepPath of the folder this rights assignment pertains to.
        /// </summary>
        public string Path { get { return _inheritedFromPath != null ? _inheritedFromPath : ""; } }

        /// <summary>
        /// The RepPath of the folder this rights assignment pertains to, URL-encoded.
        /// </summary>
        public string Path_URLEncoded { get { return System.Web.HttpUtility.UrlEncode(Path); } }

        #endregion
        #region ctor

        /// <summary>
        /// Private, so instances come only from the static Select methods, which decide what goes
        /// into the path and group fields.
        /// </summary>
        private FolderRightsAssignmentData(int id, string name, uint rights, string inheritedFromPath, string inheritedFromGroup)
        {
            _id = id;
            _name = name;
            _rights = rights;
            _inheritedFromPath = inheritedFromPath;
            _inheritedFromGroup = inheritedFromGroup;
        }

        #endregion
        #region Public Static Methods - Groups

        /// <summary>
        /// Lists folder rights assignments for Groups for the folder at given repository path.
        /// </summary>
        public static object Select_Groups(string path)
        {
            try
            {
                ArrayList retval = new ArrayList();
                // A null path gives an empty list without calling the service.
                if (path != null)
                {
                    VaultFolderRightsItemColl directRights = new VaultFolderRightsItemColl();
                    VaultFolderRightsItemColl inheritedRights = new VaultFolderRightsItemColl();

                    // The first collection holds the group assignments at this folder and at the
                    // folders above it (the second, the users' effective rights); the rows assigned
                    // at this folder are told apart by their path.
                    int status = VaultAdminServiceAPI.ListRightsByFolder(Helpers.RequestedRepID(), path, ref directRights, ref inheritedRights);
                    // A non-zero status is turned into an exception so it reaches the catch below,
                    // which logs it and returns an empty list.
                    if (status != 0) throw new Exception("An error occurred getting rights by folder: " + Helpers.ErrorMessage(status));

                    // Fetched once so that each item's group ID can be matched to a
                    // fully-qualified name; if no summary matches, the name carried by the item is
                    // kept.
                    VaultGroupSummary[] groupSummaries = Helpers.GroupSummaries();

                    // Group rows come from the first collection only, and this list is returned in
                    // service order, without sorting.
                    foreach (VaultFolderRightsItem item in directRights)
                    {
                        string groupName = item.GroupName;
                        foreach (VaultGroupSummary summary in groupSummaries)
                        {
                            // make sure we use a fully-qualified group name
                            if (summary.GroupID == item.GroupID)
                            {
                                groupName = summary.FullName;
                                break;
                            }
                        }

                        // The Javascript code in RightsAssignment.aspx expects null
                        // instead of item.Path for items assigned at this folder.
                        if (PathsAreEqual(path, item.Path))
                        {
                            // With both path and group null, the row shows as "Directly assigned"
                            // and IsDeletable is true.
                            retval.Add(new FolderRightsAssignmentData(item.GroupID, groupName, item.FolderRights, null, null));
                        }
                        else
                        {
                            // Rows from another folder keep their path, so InheritedFrom shows
                            // that path and IsDeletable is false.
                            retval.Add(new FolderRightsAssignmentData(item.GroupID, groupName, item.FolderRights, item.Path, null));
                        }
                    }
                }
                return retval;
            }
            catch (Exception ex)
            {
                VaultLogManager.Instance.LogException(ex);
                return new ArrayList();
            }
        }

        /// <summary>
        /// Inserts a new Group folder rights assignment for the given group at the given repository path.
        /// </summary>
        public static void Insert_Groups(string path, string Rights, int ID)
        {
            try
            {
                // User ID 0 with the group ID set makes the item target the group. FolderID throws
                // if the path does not resolve, and that exception is logged here just like a
                // service error.
                VaultFolderRightsItem item = new VaultFolderRightsItem(
                    FolderID(path),
                    0,  // userID (null)
                    ID,
                    RightsUint(Rights),
                    path    // full path of folder
                    );
                VaultFolderRightsItem[] itemArray = new VaultFolderRightsItem[1];
                itemArray[0] = item;
                int status = VaultAdminServiceAPI.AddRights(itemArray);
                if (status != 0) throw new Exception("An error occurred adding Folder Rights Item: " + Helpers.ErrorMessage(status));
            }
            catch (Exception ex)
            {
                VaultLogManager.Instance.LogException(ex);
            }
        }

        /// <summary>
        /// Deletes a Group folder rights assignment for the given group from the given repository path.
        /// </summary>
        public static void Delete_Groups(string path, int ID)
        {
            try
            {
                // Rights are 0 here; folder, user 0 and the group ID identify the assignment to
                // remove.
                VaultFolderRightsItem item = new VaultFolderRightsItem(
                    FolderID(path),
                    0,  // userID (null)
                    ID,
                    0,  // rights (null)
                    path    // full path of folder
                    );
                VaultFolderRightsItem[] itemArray = new VaultFolderRightsItem[1];
                itemArray[0] = item;
                int status = VaultAdminServiceAPI.RemoveRights(itemArray);
                if (status != 0) throw new Exception("An error occurred removing Folder Rights Item: " + Helpers.ErrorMessage(status));
            }
            catch (Exception ex)
            {
                VaultLogManager.Instance.LogException(ex);
            }
        }

        #endregion
        #region Public Static Methods - Users

        /// <summary>
        /// Lists folder rights assignments for Users at a given repository path.
        /// </summary>
        public static object Select_Users(string path, bool hideInactive, bool hideOutsiders)
        {
            // A fixed sort field, so user rows come back ordered by name regardless of the caller.
            string sortExpression = "Name";

            try
            {
                ArrayList retval = new ArrayList();

                if (path != null)
                {
                    VaultFolderRightsItemColl directRights = new VaultFolderRightsItemColl();
                    VaultFolderRightsItemColl inheritedRights = new VaultFolderRightsItemColl();
                    // Unlike Select_Groups, the rows below are read from the second collection,
                    // the users' effective rights.
                    int status = VaultAdminServiceAPI.ListRightsByFolder(Helpers.RequestedRepID(), path, ref directRights, ref inheritedRights);
                    if (status != 0) throw new Exception("An error occured getting rights by folder: " + Helpers.ErrorMessage(status));

                    VaultUserColl users;
                    // The user list is used only by the inactive and outsider filters.
                    status = VaultAdminServiceAPI.GetRepositoryUsers(Helpers.RequestedRepID(), false, false, out users);
                    if (status != 0) throw new Exception("An error occured getting Repository Users: " + Helpers.ErrorMessage(status));

                    VaultGroupSummary[] groupSummaries = Helpers.GroupSummaries();

                    foreach (VaultFolderRightsItem item in inheritedRights)
                    {
                        bool skip = false;
                        // The user list is scanned only when a filter is on; an item whose user ID
                        // is not found in the list is kept.
                        if (hideInactive || hideOutsiders)
                        {
                            foreach (VaultUser user in users)
                            {
                                if (user.UserID == item.UserID)
                                {
                                    // Either test can mark the item, so with both flags set, a
                                    // user who is inactive or an outsider is dropped.
                                    skip |= (hideInactive && !user.isActive);
                                    skip |= (hideOutsiders && user.AccessInfo.AccessLevel == VaultRepositoryAccess.Outsider);
                                    break;
                                }
                            }
                        }
                        if (!skip)
                        {
                            // Folder ID 0 marks the user's default rights rather than an
                            // assignment on a folder, and no group name is carried for it.
                            if (item.FolderID == 0)
                            {
                                retval.Add(new FolderRightsAssignmentData(item.UserID, item.UserName, item.FolderRights, DefaultRightsPseudoPath, null));
                            }
                            else
                            {
                                string groupName = item.GroupName;
                                foreach (VaultGroupSummary summary in groupSummaries)
                                {
                                    // make sure we use a fully-qualified group name
                                    if (summary.GroupID == item.GroupID)
                                    {
                                        groupName = summary.FullName;
                                        break;
                                    }
                                }

                                // The Javascript code in RightsAssignment.aspx expects null
                                // instead of item.Path for items assigned at this folder.
                                if (PathsAreEqual(path, item.Path))
                                {
                                    // The group name is kept with a null path, so InheritedFrom
                                    // shows "<group> group", or "Directly assigned" when the group
                                    // is blank; only the latter row is deletable.
                                    retval.Add(new FolderRightsAssignmentData(item.UserID, item.UserName, item.FolderRights, null, groupName));
                                }
                                else
                                {
                                    retval.Add(new FolderRightsAssignmentData(item.UserID, item.UserName, item.FolderRights, item.Path, groupName));
                                }
                            }
                        }
                    }
                    // Sorting happens only when a path was given; otherwise the list is empty.
                    retval.Sort(new Comparer(sortExpression));
                }
                return retval;
            }
            catch (Exception ex)
            {
                VaultLogManager.Instance.LogException(ex);
                return new ArrayList();
            }
        }

        /// <summary>
        /// Updates the folder rights assignment for the given user at the given repository path.
        /// </summary>
        public static bool Update_Users(string path, string Rights, int ID)
        {
            try
            {
                // An update is an AddRights call with the user ID set and group 0, the same call
                // Insert_Groups makes for groups.
                VaultFolderRightsItem item = new VaultFolderRightsItem(
                    FolderID(path),
                    ID,
                    0,  // groupID (null)
                    RightsUint(Rights),
                    path    // full path of folder
                    );
                VaultFolderRightsItem[] itemArray = new VaultFolderRightsItem[1];
                itemArray[0] = item;
                int status = VaultAdminServiceAPI.AddRights(itemArray);
                if (status != 0) throw new Exception("An error occurred adding Folder Rights Item: " + Helpers.ErrorMessage(status));
                // Unlike the other change methods, this one reports the outcome: true after a zero
                // status, false after any exception, including a failed folder lookup.
                return true;
            }
            catch (Exception ex)
            {
                VaultLogManager.Instance.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Deletes a Users folder rights assignment for the given user from the given repository path.
        /// </summary>
        public static void Delete_Users(string path, int ID)
        {
            try
            {
                // Rights 0 and group 0; the folder ID and user ID identify the assignment to
                // remove.
                VaultFolderRightsItem item = new VaultFolderRightsItem(
                    FolderID(path),
                    ID,
                    0,  // groupID (null)
                    0,  // rights (null)
                    path    // folder's full path
                    );
                VaultFolderRightsItem[] itemArray = new VaultFolderRightsItem[1];
                itemArray[0] = item;
                int status = VaultAdminServiceAPI.RemoveRights(itemArray);
                if (status != 0) throw new Exception("An error occurred removing Folder Rights Item: " + Helpers.ErrorMessage(status));
            }
            catch (Exception ex)
            {
                VaultLogManager.Instance.LogException(ex);
            }
        }

        #endregion
        #region Public Static Methods - RightsAssignments.aspx
        /// <summary>
        /// Lists folder rights assignments for current user.
        /// </summary>
        public static object SelectForUser()
        {
            try
            {
                ArrayList retval = new ArrayList();

                VaultFolderRightsItemColl rights = new VaultFolderRightsItemColl();
                // The user ID is read from the current HTTP request.
                VaultAdminServiceAPI.ListRightsByUser(Helpers.RequestedUID(System.Web.HttpContext.Current.Request), ref rights);
                foreach (VaultFolderRightsItem item in rights)
                {
                    // Here ID and Name hold the repository ID and repository name, while the path
                    // and group describe the assignment.
                    retval.Add(new FolderRightsAssignmentData(
                        item.RepID,
                        Helpers.RepName(item.RepID),
                        item.FolderRights,
                        item.Path,
                        item.GroupName
                        ));
                }
                // Orders rows by repository name, then by path within each repository.
                retval.Sort(new RepositoryAndPathComparer());
                return retval;
            }
            catch (Exception ex)
            {
                VaultLogManager.Instance.LogException(ex);
                return new ArrayList();
            }
        }

        /// <summary>
        /// Lists folder rights assignments for current group.
        /// </summary>
        public static object SelectForGroup()
        {
            try
            {
                ArrayList retval = new ArrayList();

                VaultFolderRightsItemColl rights = new VaultFolderRightsItemColl();
                VaultAdminServiceAPI.ListRightsByGroup(Helpers.RequestedGID(), ref rights);
                foreach (VaultFolderRightsItem item in rights)
                {
                    // The group is null because every row belongs to the requested group, so
                    // InheritedFrom shows the path alone.
                    retval.Add(new FolderRightsAssignmentData(
                        item.RepID,
                        Helpers.RepName(item.RepID),
                        item.FolderRights,
                        item.Path,
                        null
                        ));
                }
                retval.Sort(new RepositoryAndPathComparer());
                return retval;
            }
            catch (Exception ex)
            {
                VaultLogManager.Instance.LogException(ex);
                return new ArrayList();
            }
        }

        #endregion
        #region private static methods

        /// <summary>
        /// Sort comparer for Select_Users rows; Field and Ascending are inherited from
        /// FieldComparer.
        /// </summary>
        private class Comparer : FieldComparer
        {
            public Comparer(string field)
                : base(field)
            { }

            protected override int _Compare(object x, object y)
            {
                FolderRightsAssignmentData itemX = (FolderRightsAssignmentData)x;
                FolderRightsAssignmentData itemY = (FolderRightsAssignmentData)y;

                int retval;
                switch (Field)
                {
                    // Returns at once with a case-insensitive name comparison.
                    case "Name": return String.Compare(itemX.Name, itemY.Name, true);
                    // Negated so that higher rights come first: "R" is a prefix of "RC", which is
                    // a prefix of "RCA", so the plain comparison ranks them R, RC, RCA, and the
                    // sign flip reverses that order.
                    case "Rights": retval = -String.Compare(itemX.Rights, itemY.Rights);
                        break;
                    case "InheritedFrom": retval = String.Compare(itemX.InheritedFrom, itemY.InheritedFrom);
                        break;
                    default: retval = 0;
                        break;
                }
                // Ties on the chosen field, and unknown field names, fall back to the name;
                // Ascending is applied only on this tie-break path.
                if (retval == 0) return String.Compare(itemX.Name, itemY.Name, true) * Ascending;
                return retval;
            }
        }

        private class RepositoryAndPathComparer : IComparer
        {
            int IComparer.Compare(object x, object y)
            {
                FolderRightsAssignmentData itemX = (FolderRightsAssignmentData)x;
                FolderRightsAssignmentData itemY = (FolderRightsAssignmentData)y;

                // Name holds the repository name in the rows from SelectForUser and SelectForGroup
                // that this comparer sorts.
                int repComparison = String.Compare(itemX.Name, itemY.Name);
                if (repComparison != 0) return repComparison;
                return String.Compare(itemX.Path, itemY.Path);
            }
        }

        /// <summary>
        /// Convenience UInt version of string version of folder rights.
        /// </summary>
        private static uint RightsUint(string rights)
        {
            // Maps display strings back to masks, each level including the lower bits, so "RCA"
            // gives 7 = 4 + 2 + 1. Any other string, including null, gives 0.
            switch (rights)
            {
                case "RCA": return 7u;
                case "RC": return 3u;
                case "R": return 1u;
                default: return 0;
            }
        }
        /// <summary>
        /// Convenience FolderID finder.
        /// </summary>
        private static long FolderID(string path)
        {
            VaultFSObjects list;
            int status;
            // The status out value is not read; success is judged only by whether the returned
            // list has entries.
            CurrentRepository.GetObjectsByPath(path, out list, out status);
            if (list == null || list.Count <= 0) throw new Exception("Folder not found: " + path);
            // The last object in the returned list is taken as the folder named by the path.
            return ((list[list.Count - 1] as VaultFolder)).ID;
        }

        private static VaultRepository CurrentRepository
        {
            get
            {
                // The tree manager is read from application-wide state under the key
                // "TreeManager", and the tree is picked by the requested repository ID.
                VaultTreeManager treeMan = (VaultTreeManager)ApplicationState.Instance["TreeManager"];
                VaultRepository retval;
                treeMan.GetCurrentTree(Helpers.RequestedRepID(), out retval);
                return retval;
            }
        }

        private static bool IsBlank(string s)
        {
            // Null and the empty string both count as blank.
            return s == null || s == string.Empty;
        }

        private static bool PathsAreEqual(string path1, string path2)
        {
            // Case-insensitive, so "$/Src" and "$/src" count as the same folder; two null paths
            // also compare equal.
            return (string.Compare(path1, path2, true) == 0);
        }

        #endregion
    }
}
