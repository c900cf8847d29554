/*
 * Lists groups for the admin pages as GroupData rows, choosing the source from the requested
 * repository and project IDs and marking which rows may be deleted. Select calls GetGroupsForRep
 * or GetGroupsForProj, maps each summary, sorts the rows with the nested Comparer on the given
 * sort expression and returns an ArrayList. A non-zero status or any exception is logged and gives
 * an empty list.
 */
using System;
using System.Collections;

using VaultLib;
using VaultServiceBase;
using VaultServiceAPILib;

namespace VaultWebLib
{
	/// <summary>
	/// Holds data about a group in the database.
	/// </summary>
    public class GroupData
    {
        #region local data

        private int _gid;
        private string _name;
        private string _owner;
        private string _description;
        /// <summary>
        /// Worked out in Select from the scope the list was loaded for, not read from the service.
        /// </summary>
        private bool _isDeletable;

        #endregion
        #region public accessors

        /// <summary>
        /// Group's Group ID.
        /// </summary>
        public int GID { get { return _gid; } }
        /// <summary>
        /// Group's name.
        /// </summary>
        public string Name { get { return _name; } }
        /// <summary>
        /// Group's owner name.
        /// </summary>
        public string Owner { get { return _owner; } }
        /// <summary>
        /// Group's description.
        /// </summary>
        public string Description { get { return _description; } }
        /// <summary>
        /// True if the group can be deleted.
        /// </summary>
        public bool IsDeletable { get { return _isDeletable; } }

        #endregion
        #region construction

        private GroupData(int gid, string name, string owner, string description, bool isDeletable)
        {
            _gid = gid;
            _name = name;
            _owner = owner;
            _description = description;
            _isDeletable = isDeletable;
        }

        #endregion
        #region public static methods
        #region Select

        /// <summary>
        /// Selects a list of Groups and returns it as a list of GroupData objects.
        /// </summary>
        public static object Select(string sortExpression)
        {
            try
            {
                ArrayList retval = new ArrayList();
                int currentRepID = Helpers.RequestedRepID();
                int currentPID = Helpers.RequestedPID();
                // Neither a repository nor a project is requested, so all groups are loaded
                // through GetGroupsForRep(0), and every group except ID 1 is deletable.
                if (currentRepID == -1 && currentPID == -1)
                {
                    VaultGroupSummary[] data;
                    int status = VaultAdminServiceAPI.GetGroupsForRep(0, out data);
                    // The thrown message is logged by the catch below, and the caller receives an
                    // empty list.
                    if (status != 0) throw new Exception("An error occurred loading group list: " + Helpers.ErrorMessage(status));
                    foreach (VaultGroupSummary item in data)
                    {
                        retval.Add(new GroupData(
                            item.GroupID,
                            item.Name,
                            item.OwnerName,
                            item.Description,
                            item.GroupID != 1
                            ));
                    }
                }
                else if (currentRepID != -1)
                {
                    // Reached when a repository ID is requested; this takes precedence over any
                    // requested project ID.
                    VaultGroupSummary[] data;
                    int status = VaultAdminServiceAPI.GetGroupsForRep(currentRepID, out data);
                    if (status != 0) throw new Exception("An error occurred loading group list: " + Helpers.ErrorMessage(status));
                    foreach (VaultGroupSummary item in data)
                    {
                        // Deletable only when the group is owned by this repository (owner type
                        // "R" and a matching owner ID); a group owned by another repository or by
                        // a project is listed but cannot be deleted.
                        bool isDeletable = item.OwnerType == "R" && item.OwnerID == currentRepID;
                        retval.Add(new GroupData(
                            item.GroupID,
                            item.Name,
                            item.OwnerName,
                            item.Description,
                            isDeletable
                            ));
                    }
                }
                else
                {
                    // Reached only when the repository ID is -1 and a project ID is set.
                    VaultGroupSummary[] data;
                    int status = VaultAdminServiceAPI.GetGroupsForProj(currentPID, out data);
                    if (status != 0) throw new Exception("An error occurred loading group list: " + Helpers.ErrorMessage(status));
                    foreach (VaultGroupSummary item in data)
                    {
                        // The same ownership rule as for repositories, with owner type "P" and the
                        // current project ID.
                        bool isDeletable = item.OwnerType == "P" && item.OwnerID == currentPID;
                        retval.Add(new GroupData(
                            item.GroupID,
                            item.Name,
                            item.OwnerName,
                            item.Description,
                            isDeletable
                            ));
                    }
                }
                // The sort field and direction come from sortExpression through the FieldComparer
                // base.
                retval.Sort(new Comparer(sortExpression));
                return retval;
            }
            catch (Exception ex)
            {
                VaultLogManager.Instance.LogException(ex);
                return new ArrayList();
            }
        }

        #endregion
        #endregion

        private class Comparer : FieldComparer
        {
            public Comparer(string field)
                : base(field)
            { }

            protected override int _Compare(object x, object y)
            {
                GroupData itemX = (GroupData)x;
                GroupData itemY = (GroupData)y;

                int retval;
                switch (Field)
                {
                    case "Name":
                        // Returns directly, so the Name sort is always case-insensitive, in the
                        // direction given by Ascending.
                        return String.Compare(itemX.Name, itemY.Name, true) * Ascending;
                    case "Owner": retval = String.Compare(itemX.Owner, itemY.Owner, true);
                        // Flipping the sign when either value is blank moves blank Owner values to
                        // the top in ascending order. Name then breaks ties, with Ascending applied
                        // to the whole result.
                        if (blank(itemX.Owner) || blank(itemY.Owner)) // multiply by -1 to put blanks first
                            retval *= -1;
                        break;
                    // Description sorts like Owner, with the same sign flip when either value is
                    // blank, before the Ascending factor is applied.
                    case "Description": retval = String.Compare(itemX.Description, itemY.Description, true);
                        if (blank(itemX.Description) || blank(itemY.Description)) // multiply by -1 to put blanks first
                            retval *= -1;
                        break;
                    default: retval = 0;
                        break;
                }
                // Ties and unknown field names fall back to a case-insensitive name comparison, in
                // the direction given by Ascending.
                if (retval == 0) return String.Compare(itemX.Name, itemY.Name, true) * Ascending;
                return retval * Ascending;
            }

            /// <summary>
            /// Null and the empty string both count as blank.
            /// </summary>
            private bool blank(string s)
            {
                return (s == null || s == "");
            }
        }
    }
}
