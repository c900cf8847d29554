using System;
using System.Collections;

using VaultLib;
using VaultServiceBase;
using VaultServiceAPILib;

namespace VaultWebLib
{
	/// <summary>
	/// Holds data about an individual group share in the database.
	/// </summary>
    public class GroupShareData
    {
        #region local data

        private string _name;
        private int _id;
        private VaultGroupSharePermission _accesslevel;

        #endregion
        #region public accessors

        /// <summary>
        /// Share's name.
        /// </summary>
        public string Name { get { return _name; } }
        /// <summary>
        /// Share's ID.
        /// </summary>
        public int ID { get { return _id; } }
        /// <summary>
        /// Numeric access level (rights) for this share.
        /// </summary>
        public int AccessLevel { get { return (int)_accesslevel; } }

        #endregion
        #region construction

        private GroupShareData(string name, int id, VaultGroupSharePermission accesslevel)
        {
            _name = name;
            _id = id;
            _accesslevel = accesslevel;
        }

        #endregion
        #region public static methods
        #region Select

        /// <summary>
        /// Selects a list of repositories with their access level for the requested group.
        /// If the Group ID is -2 (current user) and the Repository and Project IDs are -1, all of the
        /// user's repositories are listed with Select access.
        /// If the Group ID is -2 otherwise, the current repository gets SelectAndFilterButton access
        /// and all the rest get None access.
        /// Otherwise the group's repository shares are listed.
        /// </summary>
        public static object Select_Repositories()
        {
            try
            {
                ArrayList retval = new ArrayList();
                // A group ID of -2 means the request concerns the current user rather than a
                // stored group. Access levels are then synthesised from the requested repository
                // or project instead of being read from shares.
                if (Helpers.RequestedGID() == -2)    // special case: request from Current User
                {
                    VaultRepositoryInfoColl userRepositories;
                    int status = VaultAdminServiceAPI.GetUserRepositories(Helpers.LoggedInUserID(), out userRepositories);
                    if (status != 0) throw new Exception("Error occurred getting User Repositories: " + Helpers.ErrorMessage(status));
                    // With no repository or project selected, every repository of the user is
                    // shown with Select access.
                    if (Helpers.RequestedRepID() == -1 && Helpers.RequestedPID() == -1)
                    {
                        foreach (VaultRepositoryInfo repository in userRepositories)
                        {
                            retval.Add(new GroupShareData(repository.RepName, repository.RepID, VaultGroupSharePermission.Select));
                        }
                    }
                    else
                    {
                        foreach (VaultRepositoryInfo repository in userRepositories)
                        {
                            if (repository.RepID == Helpers.RequestedRepID())
                                retval.Add(new GroupShareData(repository.RepName, repository.RepID, VaultGroupSharePermission.SelectAndFilterButton));
                            else
                                retval.Add(new GroupShareData(repository.RepName, repository.RepID, VaultGroupSharePermission.None));
                        }
                    }
                }
                else
                {
                    // get details about the group we're editing
                    VaultGroupDetails groupDetails;
                    int status = VaultAdminServiceAPI.GetGroupDetails(Helpers.RequestedGID(), out groupDetails);
                    if (status != 0) throw new Exception("Error occurred getting Group Details: " + Helpers.ErrorMessage(status));

                    // extract all repository shares from the list
                    foreach (VaultGroupShare share in groupDetails.Shares)
                    {
                        // these are repository shares, not project shares
                        if (share.ShareID != 0 && share.Display && share.ShareType == 'R')
                        {
                            retval.Add(new GroupShareData(share.ShareName, share.ShareID, share.SharePermission));
                        }
                    }
                }
                retval.Sort(new Comparer());
                return retval;
            }
            catch (Exception ex)
            {
                VaultLogManager.Instance.LogException(ex);
                return new ArrayList();
            }
        }

        /// <summary>
        /// Selects a list of projects with their access level for the requested group.
        /// If the Group ID is -2 (current user) and the Project ID is -1, all of the
        /// user's projects are listed with None access.
        /// If the Group ID is -2 otherwise, the current project gets SelectAndFilterButton access
        /// and all the rest get None access.
        /// Otherwise the group's project shares are listed.
        /// </summary>
        public static object Select_Projects()
        {
            try
            {
                ArrayList retval = new ArrayList();
                if (Helpers.RequestedGID() == -2)    // special case: request from Current User
                {
                    MantisLib.MantisProjectColl userProjects;
                    int status = VaultAdminServiceAPI.GetUserProjects(Helpers.LoggedInUserID(), false, out userProjects);
                    if (status != 0) throw new Exception("Error occurred getting User Projects: " + Helpers.ErrorMessage(status));
                    // Both operands test RequestedPID, so this branch depends only on the project
                    // ID and ignores the repository ID.
                    if (Helpers.RequestedPID() == -1 && Helpers.RequestedPID() == -1)
                    {
                        foreach (MantisLib.MantisProject project in userProjects)
                        {
                            retval.Add(new GroupShareData(project.Name, project.ID, VaultGroupSharePermission.None));
                        }
                    }
                    else
                    {
                        foreach (MantisLib.MantisProject project in userProjects)
                        {
                            if (project.ID == Helpers.RequestedPID())
                                retval.Add(new GroupShareData(project.Name, project.ID, VaultGroupSharePermission.SelectAndFilterButton));
                            else
                                retval.Add(new GroupShareData(project.Name, project.ID, VaultGroupSharePermission.None));
                        }
                    }
                }
                else
                {
                    // get details about the group we're editing
                    VaultGroupDetails groupDetails;
                    int status = VaultAdminServiceAPI.GetGroupDetails(Helpers.RequestedGID(), out groupDetails);
                    if (status != 0) throw new Exception("Error occurred getting Group Details: " + Helpers.ErrorMessage(status));

                    // extract all project shares from the list
                    foreach (VaultGroupShare share in groupDetails.Shares)
                    {
                        // these are project shares, not repository shares
                        if (share.ShareID != 0 && share.Display && share.ShareType == 'P')
                        {
                            retval.Add(new GroupShareData(share.ShareName, share.ShareID, share.SharePermission));
                        }
                    }
                }
                retval.Sort(new Comparer());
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
        #region Comparer

        private class Comparer : IComparer
        {
            #region IComparer Members

            /// <summary>
            /// Orders by name with a culture-sensitive, case-sensitive comparison; equal names keep
            /// no guaranteed order, since ArrayList.Sort is not stable.
            /// </summary>
            int IComparer.Compare(object x, object y)
            {
                return String.Compare(((GroupShareData)x).Name, ((GroupShareData)y).Name);
            }

            #endregion
        }

        #endregion
    }
}
