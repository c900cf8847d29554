using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

using VaultLib;
using VaultServiceBase;
using VaultServiceAPILib;

using Debug = System.Diagnostics.Debug;

namespace VaultWebLib
{
	/// <summary>
	/// Holds data about a checked-out file in the repository.
	/// </summary>
    public class CheckedOutFileData
    {
        #region Static

        /// <summary>
        /// Constant for use with the FolderPath sort/compare field.
        /// </summary>
        public const string FOLDERPATH_FIELDNAME = "FolderPath";
        /// <summary>
        /// Constant for use with the FileName sort/compare field.
        /// </summary>
        public const string FILENAME_FIELDNAME = "FileName";
        /// <summary>
        /// Constant for use with the User sort/compare field.
        /// </summary>
        public const string USER_FIELDNAME = "User";
        /// <summary>
        /// Constant for use with the When sort/compare field.
        /// </summary>
        public const string WHEN_FIELDNAME = "When";

        #endregion
        #region local data

        private long _fileID;
        private string _folderpath;
        private string _filename;
        private string _user;
        private VaultDateTime _when;
        private bool _multipleCheckouts;

        #endregion
        #region public accessors

        /// <summary>
        /// Checked-out file's FileID.
        /// </summary>
        public long FileID { get { return _fileID; } }
        /// <summary>
        /// Checked-out file's folder path as stored in the database.
        /// </summary>
        public string FolderPath { get { return _folderpath; } }
        /// <summary>
        /// Checked-out file's name as stored in the database.
        /// </summary>
        public string FileName { get { return _filename; } }
        /// <summary>
        /// Username of the user who checked out the file.
        /// </summary>
        public string User { get { return _user; } }
        /// <summary>
        /// The date on which the file was checked out.
        /// </summary>
        public string When { get { return _when.ToString(); } }
        /// <summary>
        /// True if the file is checked out by more than one user.
        /// </summary>
        public bool MultipleCheckouts { get { return _multipleCheckouts; } }

        #endregion
        #region construction

        /// <summary>
        /// Splits the full repository path into folder and file name here so both can be sorted on
        /// separately. A null or empty path leaves FolderPath and FileName null, which
        /// String.Compare orders before any other string.
        /// </summary>
        private CheckedOutFileData(long fileID, string fullpath, string user, VaultDateTime when, bool multipleCheckouts)
        {
            _fileID = fileID;
            if (!string.IsNullOrEmpty(fullpath))
            {
                _folderpath = RepositoryPath.GetFolder(fullpath);
                _filename = RepositoryPath.GetFile(fullpath);
            }
            _user = user;
            _when = when;
            _multipleCheckouts = multipleCheckouts;
        }

        #endregion
        #region public static methods
        #region Select

        /// <summary>
        /// Selects info about checked-out files in the current repository.
        /// Returns a collection of CheckedOutFileData objects, or an empty collection
        /// if none are checked out or in case of error.
        /// </summary>
        public static ICollection<CheckedOutFileData> Select(string sortExpression)
        {
            // The list is created before the try so that a failure part-way through returns
            // whatever was built up to that point, not null.
            List<CheckedOutFileData> retval = new List<CheckedOutFileData>();
            long changeId;
            VaultDateTime changeDate;
            bool doRefresh;
            VaultCheckOutItemColl vaultCheckedOutList;
            VaultCheckOutReleaseColl vaultReleasedList;

            try
            {
                // Starting from change id 0 and the minimum date asks for the whole checkout list
                // rather than only what changed since an earlier call.
                changeId = 0;
                changeDate = VaultDateTime.MinValue;
                // A nonzero status is not thrown or logged; it leaves the returned list empty.
                if (VaultServiceAPI.GetCheckoutListChanges(Helpers.LoggedInUserID(), true, false, Helpers.RequestedRepID(), ref changeId, ref changeDate, out doRefresh, out vaultCheckedOutList, out vaultReleasedList) == 0)
                {
                    // turn each vaultCheckedOutItem into a CheckedOutFileData
                    foreach (VaultCheckOutItem item in vaultCheckedOutList)
                    {
                        // concatenate the list of checkout users for this file
                        StringBuilder checkoutBy = new StringBuilder();
                        // Builds one display string of every user holding the file, e.g. users
                        // "ann" and "bob" give "ann, bob".
                        foreach (VaultCheckOutUser user in item.CheckOutUsers)
                        {
                            checkoutBy.AppendFormat("{0}, ", user.Name);
                        }
                        // Trims the trailing ", " left by the loop, so "ann, bob, " becomes "ann,
                        // bob". The length check keeps a file with no users from going to a
                        // negative length.
                        if (checkoutBy.Length > 0) checkoutBy.Length -= ", ".Length;

                        // add it to the list to be returned
                        retval.Add(new CheckedOutFileData(
                            item.FileID,
                            item.CheckOutUsers[0].RepPath,  // use the RepPath given in the first CheckOutUser for this file
                            checkoutBy.ToString(),
                            item.CheckOutUsers[0].LockedWhen,    // again, use given 'checkouted on' date for the first user
                            (item.CheckOutUsers.Length > 1)
                            ));
                    }

                    // Sorting happens only when there are items, so an empty list never constructs
                    // the comparer.
                    if (retval.Count > 0) retval.Sort(new CheckedOutFileDataComparer(sortExpression));
                }
            }
            catch (Exception ex)
            {
                VaultLogManager.Instance.LogException(ex);
            }

            return retval;
        }

        #endregion
        #endregion

        #region inner class CheckedOutFileDataComparer

        // Generic Comparer class for CheckedOutFileData objects, used in List<>.Sort() method.
        private class CheckedOutFileDataComparer : IComparer<CheckedOutFileData>
        {

            #region construction

            /// <summary>
            /// The expression is either a field name or a field name followed by " DESC". For
            /// example, "User DESC" sorts on User with a multiplier of -1. A null expression throws
            /// on EndsWith; the exception is caught and logged by Select, which then returns an
            /// unsorted list.
            /// </summary>
            public CheckedOutFileDataComparer(string strCompType)
            {
                if (!strCompType.EndsWith(" DESC"))
                {
                    _strCompType = strCompType;
                    _nAscendingMultiplier = 1;
                }
                else
                {
                    _strCompType = strCompType.Substring(0, strCompType.Length - " DESC".Length);
                    _nAscendingMultiplier = -1;
                }
            }

            #endregion

            #region IComparer<CheckedOutFileData> implementation

            /// <summary>
            /// Each field compares first on its own column, then on the others in a fixed order,
            /// and FileID breaks any remaining tie, so equal rows still get a stable order. A field
            /// name that is not recognised falls through to FileID only.
            /// </summary>
            public int Compare(CheckedOutFileData x, CheckedOutFileData y)
            {
                int nRetval = 0;

                if (x != null && y != null)
                {
                    switch (_strCompType)
                    {
                        case FOLDERPATH_FIELDNAME:
                            nRetval = String.Compare(x.FolderPath, y.FolderPath, true);
                            if (nRetval == 0)
                            {
                                nRetval = String.Compare(x.FileName, y.FileName, true);
                                if (nRetval == 0)
                                {
                                    nRetval = String.Compare(x.User, y.User, true);
                                    if (nRetval == 0)
                                    {
                                        // When is compared as the formatted date string, not as a
                                        // date, so the order follows the string's characters
                                        // rather than the calendar.
                                        nRetval = x.When.CompareTo(y.When);
                                    }
                                }
                            }
                            break;
                        case FILENAME_FIELDNAME:
                            nRetval = String.Compare(x.FileName, y.FileName, true);
                            if (nRetval == 0)
                            {
                                nRetval = String.Compare(x.FolderPath, y.FolderPath, true);
                                if (nRetval == 0)
                                {
                                    nRetval = String.Compare(x.User, y.User, true);
                                    if (nRetval == 0)
                                    {
                                        nRetval = x.When.CompareTo(y.When);
                                    }
                                }
                            }
                            break;
                        case USER_FIELDNAME:
                            nRetval = String.Compare(x.User, y.User, true);
                            if (nRetval == 0)
                            {
                                nRetval = String.Compare(x.FolderPath, y.FolderPath, true);
                                if (nRetval == 0)
                                {
                                    nRetval = String.Compare(x.FileName, y.FileName, true);
                                    if (nRetval == 0)
                                    {
                                        nRetval = x.When.CompareTo(y.When);
                                    }
                                }
                            }
                            break;
                        case WHEN_FIELDNAME:
                            nRetval = VaultDateTime.Compare(x._when, y._when);
                            if (nRetval == 0)
                            {
                                nRetval = String.Compare(x.FolderPath, y.FolderPath, true);
                                if (nRetval == 0)
                                {
                                    nRetval = String.Compare(x.FileName, y.FileName, true);
                                    if (nRetval == 0)
                                    {
                                        nRetval = String.Compare(x.User, y.User, true);
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }

                    if (nRetval == 0)
                    {
                        nRetval = x.FileID.CompareTo(y.FileID);
                    }
                }
                else
                {
                    // A null sorts before a non-null here. Two nulls also give -1, and the result
                    // is still flipped by the descending multiplier.
                    if (x == null)
                        nRetval = -1;
                    else
                        nRetval = 1;
                }

                // Negating the whole result reverses every tie-breaker too, FileID included.
                return nRetval * _nAscendingMultiplier;
            }

            #endregion
            #region local data

            /// <summary>
            /// field to compare
            /// </summary>
            private string _strCompType = FOLDERPATH_FIELDNAME;

            /// <summary>
            /// integer to multiply the ascending sort's resulting -1,0,1 by in order to make it a descending sort
            /// </summary>
            private int _nAscendingMultiplier = 1;

            #endregion
        }

        #endregion
    }
}
