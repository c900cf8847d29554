using System;
using System.Collections;

using VaultLib;
using VaultServiceBase;
using VaultServiceAPILib;

namespace VaultWebLib
{
	/// <summary>
	/// Holds data about a deleted file or folder in the repository.
	/// </summary>
    public class DeletedItemData
    {
        #region local data

        private string _name;
        private string _fullPath;
        private bool _isFolder;
        private long _objID;
        private long _deletionID;
        private VaultDateTime _deletionDate;

        #endregion
        #region public accessors

        /// <summary>
        /// Deleted file or folder's name.
        /// </summary>
        public string Name { get { return _name; } }
        /// <summary>
        /// Deleted file or folder's full path in the repository.
        /// </summary>
        public string FullPath { get { return _fullPath; } }
        /// <summary>
        /// Deleted file or folder's ID.
        /// </summary>
        public long ObjID { get { return _objID; } }
        /// <summary>
        /// The 'deletion' operation's ID number, for use in the Undelete method.
        /// </summary>
        public long DeletionID { get { return _deletionID; } }
        /// <summary>
        /// A string denoting whether this is a file or folder.
        /// </summary>
        public string Type { get { return _isFolder ? "<img src=\"../Style/Images/ico_folder.gif\" alt=\"[folder]\" />" : "<img src=\"../Style/Images/ico_file.gif\" alt=\"[file]\" />"; } }
        /// <summary>
        /// The date on which the object was deleted.
        /// </summary>
        public string Date { get { return _deletionDate.ToString(); } }

        #endregion
        #region construction

        private DeletedItemData(string name, string fullPath, bool isFolder, long objID, long deletionID, VaultDateTime deletionDate)
        {
            _name = name;
            _fullPath = fullPath;
            _isFolder = isFolder;
            _objID = objID;
            _deletionID = deletionID;
            _deletionDate = deletionDate;
        }

        #endregion
        #region public static methods

        /// <summary>
        /// Selects info about deleted things at the given repository path in the current repository.
        /// Returns a collection of DeletedItemData objects, or an empty collection
        /// if none have been deleted or in case of error.
        /// </summary>
        public static object Select(string path)
        {
            try
            {
                ArrayList retval = new ArrayList();
                VaultDeletedObjectColl vaultdeletedcoll = new VaultDeletedObjectColl();
                VaultServiceAPI.ListDeletedObjects(null, null, null, Helpers.RequestedRepID(), Helpers.LoggedInUserID(), path, false, ref vaultdeletedcoll);
                if (vaultdeletedcoll != null && vaultdeletedcoll.Count > 0)
                {
                    foreach (VaultDeletedObject vaultdeleted in vaultdeletedcoll)
                    {
                        // Bit 0x1 of Properties marks the deleted object as a folder.
                        bool isFolder = ((vaultdeleted.Properties & 0x1) == 0x1);
                        retval.Add(new DeletedItemData(
                            vaultdeleted.Name,
                            vaultdeleted.FullPath,
                            isFolder,
                            vaultdeleted.ID,
                            vaultdeleted.DeletionID,
                            vaultdeleted.DeletionDate
                            ));
                    }
                    // Folders are placed before files, and each group is ordered by name using a
                    // culture-sensitive, case-sensitive comparison.
                    retval.Sort(new Comparer());
                }
                return retval;
            }
            catch (Exception ex)
            {
                VaultLogManager.Instance.LogException(ex);
                // Any failure gives the grid an empty list instead of an exception.
                return new ArrayList();
            }
        }

        #endregion

        private class Comparer : IComparer
        {
            #region IComparer Members

            int IComparer.Compare(object x, object y)
            {
                DeletedItemData itemX = (DeletedItemData)x;
                DeletedItemData itemY = (DeletedItemData)y;

                if (itemX._isFolder == itemY._isFolder)
                {
                    return String.Compare(itemX._name, itemY._name);
                }
                else
                {
                    if (itemX._isFolder) return -1;
                    return 1;
                }
            }

            #endregion
        }
    }
}
