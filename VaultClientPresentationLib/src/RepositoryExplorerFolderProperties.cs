/*
 * Turns a VaultClientFolder, plus optional client state, into eleven display strings for a
 * property grid. SetProperties gathers the values into a dictionary keyed by the private index
 * constants, and AssignClassMembers then writes every property from that dictionary. A key that
 * was never added becomes an empty string, so each call resets all eleven properties, not just the
 * ones found. A ghost folder gets only its name and a status line, while any other folder gets
 * path, flags, version, date and child counts but no status.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using VaultClientNetLib;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
    /// <summary> public class RepositoryExplorerFolderProperties </summary>
    public class RepositoryExplorerFolderProperties
    {
        #region public properties

        /// <summary>
        /// As in the other properties classes, each field starts empty and each setter turns null
        /// into empty, so the getters never return null.
        /// </summary>
        private string _strName = string.Empty;
        private string _strFullPath = string.Empty;
        private string _strPinStatus = string.Empty;
        private string _strShareStatus = string.Empty;
        private string _strIsCloaked = string.Empty;
        private string _strStatus = string.Empty;
        private string _strObjVerID = string.Empty;
        private string _strFolderVersion = string.Empty;
        private string _strLastModified = string.Empty;
        private string _strSubFileCount = string.Empty;
        private string _strSubFolderCount = string.Empty;

        [DisplayName("Name"),
        Browsable(true),
        Category("Folder Properties"),
        Description("The folder's name."),
        ReadOnly(true)]
        public string Name
        {
            get
            {
                return _strName;
            }
            set
            {
                _strName = value == null ? string.Empty : value;
            }
        }

        [DisplayName("Full Path"),
        Browsable(true),
        Category("Folder Properties"),
        Description("The folder's full repository path."),
        ReadOnly(true)]
        public string FullPath
        {
            get
            {
                return _strFullPath;
            }
            set
            {
                _strFullPath = value == null ? string.Empty : value;
            }
        }

        [DisplayName("Pinned"),
        Browsable(true),
        Category("Folder Properties"),
        Description("The folder's pinned status within the repository."),
        ReadOnly(true)]
        public string PinStatus
        {
            get
            {
                return _strPinStatus;
            }
            set
            {
                _strPinStatus = value == null ? string.Empty : value;
            }
        }

        [DisplayName("Shared"),
        Browsable(true),
        Category("Folder Properties"),
        Description("The folder's shared status within the repository."),
        ReadOnly(true)]
        public string ShareStatus
        {
            get
            {
                return _strShareStatus;
            }
            set
            {
                _strShareStatus = value == null ? string.Empty : value;
            }
        }

        [DisplayName("Cloaked"),
        Browsable(true),
        Category("Folder Properties"),
        Description("The folder's cloaked status within the local cache."),
        ReadOnly(true)]
        public string IsCloaked
        {
            get
            {
                return _strIsCloaked;
            }
            set
            {
                _strIsCloaked = value == null ? string.Empty : value;
            }
        }

        [DisplayName("Status"),
        Browsable(true),
        Category("Folder Properties"),
        Description("The folder's status within the working folder."),
        ReadOnly(true)]
        public string Status
        {
            get
            {
                return _strStatus;
            }
            set
            {
                _strStatus = value == null ? string.Empty : value;
            }
        }

        [DisplayName("Ver. ID (Internal)"),
        Browsable(true),
        Category("Folder Properties"),
        Description("The folder's internal object version id within the repository."),
        ReadOnly(true)]
        public string ObjVerID
        {
            get
            {
                return _strObjVerID;
            }
            set
            {
                _strObjVerID = value == null ? string.Empty : value;
            }
        }

        [DisplayName("Version"),
        Browsable(true),
        Category("Folder Properties"),
        Description("The folder's version within the local cache."),
        ReadOnly(true)]
        public string FolderVersion
        {
            get
            {
                return _strFolderVersion;
            }
            set
            {
                _strFolderVersion = value == null ? string.Empty : value;
            }
        }

        /// <summary>
        /// LastModified holds whatever text SetProperties produced from the folder's TxDate, not a
        /// parsed date.
        /// </summary>
        [DisplayName("Last Modified"),
        Browsable(true),
        Category("Folder Properties"),
        Description("The last time the folder, a child file or child folder was modified in the repository."),
        ReadOnly(true)]
        public string LastModified
        {
            get
            {
                return _strLastModified;
            }
            set
            {
                _strLastModified = value == null ? string.Empty : value;
            }
        }

        [DisplayName("Count Files"),
        Browsable(true),
        Category("Folder Properties"),
        Description("The number of files in this folder."),
        ReadOnly(true)]
        public string SubFileCount
        {
            get
            {
                return _strSubFileCount;
            }
            set
            {
                _strSubFileCount = value == null ? string.Empty : value;
            }
        }

        [DisplayName("Count Sub Folders"),
        Browsable(true),
        Category("Folder Properties"),
        Description("The number of sub folders in this folder (non-recursive)."),
        ReadOnly(true)]
        public string SubFolderCount
        {
            get
            {
                return _strSubFolderCount;
            }
            set
            {
                _strSubFolderCount = value == null ? string.Empty : value;
            }
        }

        #endregion public properties

        #region private members

        /// <summary>
        /// These constants are only dictionary keys shared by SetProperties and AssignClassMembers,
        /// so each must stay unique, and a new property needs a new constant in both methods.
        /// </summary>
        private const int NAME = 0;
        private const int FULL_PATH = 1;
        private const int PINNED = 2;
        private const int SHARED = 3;
        private const int CLOAKED = 4;
        private const int OBJVERID = 5;
        private const int STATUS = 6;
        private const int FOLDER_VERSION = 7;
        private const int LAST_MODIFIED = 8;
        private const int SUBFILES_COUNT = 9;
        private const int SUBFOLDERS_COUNT = 10;

        /// <summary>
        /// Copies each keyed value into its property; when TryGetValue misses it writes null to the
        /// out variable, and the setter stores that as an empty string, clearing any value left
        /// from an earlier call.
        /// </summary>
        private void AssignClassMembers(Dictionary<int, string> hashAssignedProps)
        {
            string strSafePropValue = null;

            // NAME
            hashAssignedProps.TryGetValue(NAME, out strSafePropValue);
            // Resetting to null after each assignment keeps one step's value from being mistaken
            // for the next one's.
            Name = strSafePropValue; strSafePropValue = null;

            // FULL_PATH
            hashAssignedProps.TryGetValue(FULL_PATH, out strSafePropValue);
            FullPath = strSafePropValue; strSafePropValue = null;

            // PINNED
            hashAssignedProps.TryGetValue(PINNED, out strSafePropValue);
            PinStatus = strSafePropValue; strSafePropValue = null;

            // SHARED
            hashAssignedProps.TryGetValue(SHARED, out strSafePropValue);
            ShareStatus = strSafePropValue; strSafePropValue = null;

            // CLOAKED
            hashAssignedProps.TryGetValue(CLOAKED, out strSafePropValue);
            IsCloaked = strSafePropValue; strSafePropValue = null;

            // OBJVERID
            hashAssignedProps.TryGetValue(OBJVERID, out strSafePropValue);
            ObjVerID = strSafePropValue; strSafePropValue = null;

            // STATUS
            hashAssignedProps.TryGetValue(STATUS, out strSafePropValue);
            Status = strSafePropValue; strSafePropValue = null;

            // FOLDER_VERSION
            hashAssignedProps.TryGetValue(FOLDER_VERSION, out strSafePropValue);
            FolderVersion = strSafePropValue; strSafePropValue = null;

            // LAST_MODIFIED
            hashAssignedProps.TryGetValue(LAST_MODIFIED, out strSafePropValue);
            LastModified = strSafePropValue; strSafePropValue = null;

            // SUBFILES_COUNT
            hashAssignedProps.TryGetValue(SUBFILES_COUNT, out strSafePropValue);
            SubFileCount = strSafePropValue; strSafePropValue = null;

            // SUBFOLDERS_COUNT
            hashAssignedProps.TryGetValue(SUBFOLDERS_COUNT, out strSafePropValue);
            // The last lookup needs no reset because the variable is not read again.
            SubFolderCount = strSafePropValue;
        }

        #endregion private members

        #region public methods

        /// <summary>
        /// Fills all display properties from folder f, reading shared and cloaked state from ci's
        /// TreeCache when ci is given. With f null the dictionary stays empty and every property
        /// ends up blank.
        /// </summary>
        public void SetProperties(ClientInstance ci, VaultClientFolder f)
        {
            // A new dictionary on each call means only values found in this call appear;
            // AssignClassMembers blanks the rest.
            Dictionary<int, string> hashAssignedProps = new Dictionary<int, string>();

            // sanity
            if (f != null)
            {
                string strSafeFolderName = null;

                // name
                hashAssignedProps[NAME] = f.Name;

                // Only non-ghost folders get path, flags, version, date and counts; for a ghost
                // folder those rows stay empty.
                if (!f.IsGhost)
                {
                    // full path
                    hashAssignedProps[FULL_PATH] = strSafeFolderName = f.FullPath;

                    // pinned
                    if (f.IsPinned)
                    {
                        // Only a positive value is stored, so a folder that is not pinned shows an
                        // empty cell rather than "No".
                        hashAssignedProps[PINNED] = "Yes";
                    }

                    // objverid
                    hashAssignedProps[OBJVERID] = string.Format("{0}:{1}", f.ID, f.ObjVerID);

                    // folder version
                    hashAssignedProps[FOLDER_VERSION] = f.Version.ToString();

                    // last modified
                    hashAssignedProps[LAST_MODIFIED] = f.TxDate.ToString();

                    // Without a client instance there is no TreeCache to ask, so the Shared and
                    // Cloaked rows stay empty.
                    if (ci != null)
                    {
                        TreeCache TC = ci.TreeCache;

                        // share status
                        if (TC != null)
                        {
                            // shared
                            if (TC.IsShared(f.ID))
                            {
                                hashAssignedProps[SHARED] = "Yes";
                            }
                        }

                        // cloaked
                        if (TC != null)
                        {
                            // The cloak lookup takes both the path captured above and the folder
                            // id.
                            if (TC.IsFolderCloaked(strSafeFolderName, f.ID))
                            {
                                hashAssignedProps[CLOAKED] = "Yes";
                            }
                        }
                    }

                    // files
                    if (f.Files != null)
                    {
                        hashAssignedProps[SUBFILES_COUNT] = f.Files.Count.ToString();
                    }

                    // folders
                    if (f.Folders != null)
                    {
                        hashAssignedProps[SUBFOLDERS_COUNT] = f.Folders.Count.ToString();
                    }
                }
                else if (ci != null && ci.GetWorkingFolder(f) != null)
                {
                    hashAssignedProps[STATUS] = RepositoryExplorer.GetWorkingFolderFileStatusAsString(WorkingFolderFileStatus.Missing);
                }
                else
                {
                    // A ghost folder with no client instance, or no working folder, gets this
                    // fixed label instead.
                    hashAssignedProps[STATUS] = "(Unmanaged) File folder";
                }
            }

            // assign
            AssignClassMembers(hashAssignedProps);
        }

        #endregion public methods
    }
}
