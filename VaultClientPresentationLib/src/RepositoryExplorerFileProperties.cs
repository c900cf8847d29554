/*
 * Builds the read-only file details a property browser shows for one repository file, each held as
 * a display string. SetProperties reads the file object, the client's working folder and its tree
 * cache, and records each value it can find in a dictionary keyed by the integer slots below. It
 * then hands that dictionary to AssignClassMembers, which copies every slot into its property, so
 * slots left unset come out as empty strings. GetFileType asks the Windows shell for a type name
 * based on the file name alone. Apart from the private string fields behind the properties, no
 * state is kept between calls.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using VaultLib;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
    /// <summary>
	/// Gets the properties of VaultClientObjects.
	/// </summary>
    public class RepositoryExplorerFileProperties
    {
        #region Defines

        /// <summary>
        /// Integer keys linking the dictionary built in SetProperties to the property it fills in
        /// AssignClassMembers. Each property has exactly one key, and the numbers serve only as
        /// keys, so they must stay distinct.
        /// </summary>
        private const int NAME = 0;
        private const int TYPE = 1;
        private const int FULL_PATH = 2;
        private const int PINNED = 3;
        private const int SHARED = 4;
        private const int CLOAKED = 5;
        private const int OBJVERID = 6;
        private const int CHECK_OUT_USERS = 7;
        private const int CHECK_OUT_LOCATIONS = 8;
        private const int MODIFIED_DATE = 9;
        private const int LOCAL_DATE = 10;
        private const int REMOTE_DATE = 11;
        private const int LOCAL_VERSION = 12;
        private const int REMOTE_VERSION = 13;
        private const int LOCAL_SIZE = 14;
        private const int REMOTE_SIZE = 15;
        private const int STATUS = 16;

        #endregion // Defines

        #region External Methods

        /// <summary>
        /// Managed mirror of the shell's file-info structure. The sequential Unicode layout and the
        /// fixed 260 and 80 character buffers must match what SHGetFileInfoW writes, because the
        /// marshalled size of this struct is passed to it as cbSizeFileInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };

        /// <summary>
        /// Bit flags for the shell call. GetFileType combines SHGFI_TYPENAME with
        /// SHGFI_USEFILEATTRIBUTES.
        /// </summary>
        [Flags]
        private enum SHGFI_Flags : uint
        {
            SHGFI_ICON = 0x000000100,     // get icon
            SHGFI_DISPLAYNAME = 0x000000200,     // get display name
            SHGFI_TYPENAME = 0x000000400,     // get type name
            SHGFI_ATTRIBUTES = 0x000000800,     // get attributes
            SHGFI_ICONLOCATION = 0x000001000,     // get icon location
            SHGFI_EXETYPE = 0x000002000,     // return exe type
            SHGFI_SYSICONINDEX = 0x000004000,     // get system icon index
            SHGFI_LINKOVERLAY = 0x000008000,     // put a link overlay on icon
            SHGFI_SELECTED = 0x000010000,     // show icon in selected state
            SHGFI_ATTR_SPECIFIED = 0x000020000,     // get only specified attributes
            SHGFI_LARGEICON = 0x000000000,     // get large icon
            SHGFI_SMALLICON = 0x000000001,     // get small icon
            SHGFI_OPENICON = 0x000000002,     // get open icon
            SHGFI_SHELLICONSIZE = 0x000000004,     // get shell size icon
            SHGFI_PIDL = 0x000000008,     // pszPath is a pidl
            SHGFI_USEFILEATTRIBUTES = 0x000000010,     // use passed dwFileAttribute
            SHGFI_ADDOVERLAYS = 0x000000020,     // apply the appropriate overlays
            SHGFI_OVERLAYINDEX = 0x000000040,     // Get the index of the overlay
        };

        /// <summary>
        /// Binds to the wide-character entry point so file names keep their Unicode characters. The
        /// string fields come back through the ref struct.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "SHGetFileInfoW", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, SHGFI_Flags uFlags);

        /// <summary>
        /// Passed as dwFileAttributes. With SHGFI_USEFILEATTRIBUTES the shell works from the name
        /// and these attributes instead of opening the file, so the name need not exist on disk.
        /// </summary>
        private const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

        #endregion // External Methods

		#region Private Member Vars

		/// <summary>
		/// Every field starts empty and the setters never store null, so no getter returns null.
		/// </summary>
		private string _strName = String.Empty;
		private string _strType = String.Empty;
		private string _strFullPath = String.Empty;
		private string _strPinStatus = String.Empty;
		private string _strShareStatus = String.Empty;
		private string _strIsCloaked = String.Empty;
		private string _strObjVerID = String.Empty;
		private string _strCheckOutUsers = String.Empty;
		private string _strCheckoutLocations = String.Empty;
		private string _strModifiedDate = String.Empty;
		private string _strLocalDate = String.Empty;
		private string _strRemoteDate = String.Empty;
		private string _strFileLocalVersion = String.Empty;
		private string _strFileRemoteVersion = String.Empty;
		private string _strStatus = String.Empty;
		private string _strLocalSize = String.Empty;
		private string _strRemoteSize = String.Empty;
		#endregion

        #region Control Methods

        /// <summary>
        /// All properties stay empty until SetProperties is called.
        /// </summary>
        public RepositoryExplorerFileProperties()
            : base()
        {
        }

        #endregion // Control Methods

        #region Public Properties

        /// <summary>
		/// Gets or sets the name.
		/// </summary>
		[Category("File Properties")]
		[Description("The file's name.")]
		[DisplayName("Name")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string Name
		{
			get 
			{
				return _strName;
			}
			set 
			{
				// Null becomes an empty string. AssignClassMembers passes null for every key the
				// dictionary lacks, so this keeps an absent value showing as blank.
				_strName = (value != null) ? value : string.Empty;
			}
		}

		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		[Category("File Properties")]
        [Description("The file's type according to the local file system.")]
        [DisplayName("Type")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string Type
		{
			get 
			{
				return _strType;
			}
			set 
			{
				// For ghost files SetProperties prefixes the shell type name with "(Unmanaged) ".
				_strType = (value != null) ? value : string.Empty;
			}
		}

		/// <summary>
		/// Gets or sets the fullpath.
		/// </summary>
		[Category("File Properties")]
		[Description("The file's full repository path.")]
		[DisplayName("Full Path")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string FullPath
		{
			get 
			{
				return _strFullPath;
			}
			set 
			{
				_strFullPath = (value != null) ? value : string.Empty;
			}
		}

		/// <summary>
		/// Gets or sets the pinned status.
		/// </summary>
		[Category("File Properties")]
		[Description("The file's pinned status within the repository.")]
		[DisplayName("Pinned")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string PinStatus
		{
			get 
			{
				return _strPinStatus;
			}
			set 
			{
				// SetProperties writes only "Yes" here; otherwise the value stays empty.
				_strPinStatus = (value != null) ? value : string.Empty;
			}
		}

		/// <summary>
		/// Gets or sets the shared status.
		/// </summary>
		[Category("File Properties")]
		[Description("The file's shared status within the repository.")]
		[DisplayName("Shared")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string ShareStatus
		{
			get 
			{
				return _strShareStatus;
			}
			set 
			{
				// Like PinStatus, holds either "Yes" or an empty string.
				_strShareStatus = (value != null) ? value : string.Empty;
			}
		}

		/// <summary>
		/// Gets or sets the cloaked status.
		/// </summary>
		[Category("File Properties")]
		[Description("The file's cloaked status within the local cache.")]
		[DisplayName("Cloaked")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string IsCloaked
		{
			get 
			{
				return _strIsCloaked;
			}
			set 
			{
				// Set to "Yes" only when the tree cache reports the file as cloaked.
				_strIsCloaked = (value != null) ? value : string.Empty;
			}
		}

		/// <summary>
		/// Gets or sets the ObjVerID.
		/// </summary>
		[Category("File Properties")]
		[Description("The file's internal object version id within the repository.")]
		[DisplayName("Ver. ID (Internal)")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string ObjVerID
		{
			get 
			{
				return _strObjVerID;
			}
			set 
			{
				// Formatted as "ID:ObjVerID". For example, ID 42 with object version 7 gives
				// "42:7".
				_strObjVerID = (value != null) ? value : string.Empty;
			}
		}

		/// <summary>
		/// Gets or sets the check out users.
		/// </summary>
		[Category("File Properties")]
		[Description("The list of users who have Checked Out the file.")]
		[DisplayName("Check Out Users")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string CheckOutUsers
		{
			get 
			{
				return _strCheckOutUsers;
			}
			set 
			{
				// Comma-separated list, with " (Exclusive)" after users whose lock type is 2.
				_strCheckOutUsers = (value != null) ? value : string.Empty;
			}
		}

		/// <summary>
		/// Gets or sets the check out locations.
		/// </summary>
		[Category("File Properties")]
		[Description("A list of file locations indicating where the file has been Checked Out.")]
		[DisplayName("Check Out Locations")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string CheckoutLocations
		{
			get 
			{
				return _strCheckoutLocations;
			}
			set 
			{
				// Semicolon-separated list of "localpath (host)" entries, in the same order as
				// CheckOutUsers.
				_strCheckoutLocations = (value != null) ? value : string.Empty;
			}
		}

		/// <summary>
		/// Gets or sets the modified date.
		/// </summary>
		[Category("File Properties")]
		[Description("The current modified date within the repository.")]
		[DisplayName("Modified Date")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string ModifiedDate
		{
			get 
			{
				return _strModifiedDate;
			}
			set 
			{
				// For ghost files this holds the disk write time rather than a repository date.
				_strModifiedDate = (value != null) ? value : string.Empty;
			}
		}

		/// <summary>
		/// Gets or sets the local date.
		/// </summary>
		[Category("File Properties")]
		[Description("The working folder's baseline date of the file.")]
		[DisplayName("Local Date")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string LocalDate
		{
			get 
			{
				return _strLocalDate;
			}
			set 
			{
				// Filled from the local file's last write time, only when the status checks in
				// SetProperties allow reading from disk.
				_strLocalDate = (value != null) ? value : string.Empty;
			}
		}

		/// <summary>
		/// Gets or sets the Remote date.
		/// </summary>
		[Category("File Properties")]
		[Description("The date of the file within the repository.")]
		[DisplayName("Remote Date")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string RemoteDate
		{
			get 
			{
				return _strRemoteDate;
			}
			set 
			{
				_strRemoteDate = (value != null) ? value : string.Empty;
			}
		}
		/// <summary>
		/// Gets or sets the versions local.
		/// </summary>
		[Category("File Properties")]
		[Description("The files's baseline version within the working folder.")]
		[DisplayName("Local Version")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string FileLocalVersion
		{
			get 
			{
				return _strFileLocalVersion;
			}
			set 
			{
				// Taken from the working folder's display version, not from the repository object.
				_strFileLocalVersion = (value != null) ? value : string.Empty;
			}
		}

		/// <summary>
		/// Gets or sets the Remote Version.
		/// </summary>
		[Category("File Properties")]
		[Description("The file's current version within the repository.")]
		[DisplayName("Remote Version")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string FileRemoteVersion
		{
			get 
			{
				return _strFileRemoteVersion;
			}
			set 
			{
				_strFileRemoteVersion = (value != null) ? value : string.Empty;
			}
		}
		
		/// <summary>
		/// Gets or sets the vault status
		/// </summary>
		[Category("File Properties")]
		[Description("The file's status within the working folder.")]
		[DisplayName("Status")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string Status
		{
			get 
			{
				return _strStatus;
			}
			set 
			{
				// Holds the working-folder status text; left empty when there is no working
				// folder.
				_strStatus = (value != null) ? value : string.Empty;
			}
		}

		/// <summary>
		/// Gets or sets the local size.
		/// </summary>
		[Category("File Properties")]
		[Description("The local file's size within the working folder.")]
		[DisplayName("Local Size")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string LocalSize
		{
			get 
			{
				return _strLocalSize;
			}
			set 
			{
				// Local size is formatted by Misc.GetPrettyFileSize from the length on disk.
				_strLocalSize = (value != null) ? value : string.Empty;
			}
		}

		/// <summary>
		/// Gets or sets the remote size.
		/// </summary>
		[Category("File Properties")]
		[Description("The size of the file within the repository.")]
		[DisplayName("Remote Size")]
		[Browsable(true)]
		[ReadOnly(true)]
		public string RemoteSize
		{
			get 
			{
				return _strRemoteSize;
			}
			set 
			{
				_strRemoteSize = (value != null) ? value : string.Empty;
			}
		}

        #endregion // Public Properties

        #region Private Utility Methods

        /// <summary>
        /// Returns an empty string for a null or empty name. Otherwise it returns whatever type
        /// text the shell fills in.
        /// </summary>
        private string GetFileType(string strFilename)
        {
            string strType = string.Empty;

            if (!string.IsNullOrEmpty(strFilename))
            {
                // A fresh struct is used on every call, so no type name can carry over from an
                // earlier call.
                SHFILEINFO fileInfo = new SHFILEINFO();
                try
                {
                // The return value is cast to int and compared against zero. szTypeName is copied
                // only when the result passes this check.
                if (0 <= (int)SHGetFileInfo(strFilename
                    , FILE_ATTRIBUTE_NORMAL
                    , ref fileInfo
                    , (uint)System.Runtime.InteropServices.Marshal.SizeOf(fileInfo)
                    , (SHGFI_Flags.SHGFI_TYPENAME | SHGFI_Flags.SHGFI_USEFILEATTRIBUTES)))
                {
                    // The struct's default string is null. The Type setter turns a null here into
                    // an empty string.
                    strType = fileInfo.szTypeName;
                }
                }
                catch (DllNotFoundException)
                {
                    // Without the shell (Mono off Windows) the type stays empty.
                }
            }

            return strType;
        }

		/// <summary>
		/// Reads all seventeen keys in turn and assigns each one through its property setter. A
		/// missing key leaves strValue null, which the setter stores as empty. As a result, every
		/// call rewrites every property, and values from a previously shown file are always
		/// cleared.
		/// </summary>
		private void AssignClassMembers(Dictionary<int, string> hashAssignedProps)
		{
			string strValue = null;

			hashAssignedProps.TryGetValue(NAME, out strValue);
			this.Name = strValue;

			// Resets strValue before each lookup so no value can carry over from the previous key.
			strValue = null;
			hashAssignedProps.TryGetValue(TYPE, out strValue);
			this.Type = strValue;

			strValue = null;
			hashAssignedProps.TryGetValue(FULL_PATH, out strValue);
			this.FullPath = strValue;

			strValue = null;
			hashAssignedProps.TryGetValue(PINNED, out strValue);
			this.PinStatus = strValue;

			strValue = null;
			hashAssignedProps.TryGetValue(SHARED, out strValue);
			this.ShareStatus = strValue;

			strValue = null;
			hashAssignedProps.TryGetValue(CLOAKED, out strValue);
			this.IsCloaked = strValue;

			strValue = null;
			hashAssignedProps.TryGetValue(OBJVERID, out strValue);
			this.ObjVerID = strValue;

			strValue = null;
			hashAssignedProps.TryGetValue(CHECK_OUT_USERS, out strValue);
			this.CheckOutUsers = strValue;

			strValue = null;
			hashAssignedProps.TryGetValue(CHECK_OUT_LOCATIONS, out strValue);
			this.CheckoutLocations = strValue;

			strValue = null;
			hashAssignedProps.TryGetValue(MODIFIED_DATE, out strValue);
			this.ModifiedDate = strValue;

			strValue = null;
			hashAssignedProps.TryGetValue(LOCAL_DATE, out strValue);
			this.LocalDate = strValue;

			strValue = null;
			hashAssignedProps.TryGetValue(REMOTE_DATE, out strValue);
			this.RemoteDate = strValue;

			strValue = null;
			hashAssignedProps.TryGetValue(LOCAL_VERSION, out strValue);
			this.FileLocalVersion = strValue;

			strValue = null;
			hashAssignedProps.TryGetValue(REMOTE_VERSION, out strValue);
			this.FileRemoteVersion = strValue;

			strValue = null;
			hashAssignedProps.TryGetValue(LOCAL_SIZE, out strValue);
			this.LocalSize = strValue;

			strValue = null;
			hashAssignedProps.TryGetValue(REMOTE_SIZE, out strValue);
			this.RemoteSize = strValue;

			strValue = null;
			hashAssignedProps.TryGetValue(STATUS, out strValue);
			this.Status = strValue;
		}

		#endregion // Private Utility Methods

		#region Public Utility Methods

		/// <summary>
		/// Sets the file properties for the currently selected file within the RepositoryExplorer
		/// </summary>
		/// <exception>Can Error</exception>
		public void SetProperties(ClientInstance ci, VaultClientFile f)
		{
			// Holds only the values that were found. If f is null the dictionary stays empty and
			// all properties are cleared.
			Dictionary<int, string> hashAssignedProps = new Dictionary<int, string>();

			if (f != null)
			{
				WorkingFolder w = null;
				string strFullPath = null;

				// The name is recorded for both managed and ghost files.
				hashAssignedProps[NAME] = f.Name;

				// The working folder is looked up once and used by both branches below. It is null
				// whenever ci is null.
				w = (ci != null) ? ci.GetWorkingFolder(f) : null;

				// Non-ghost files take their values from the repository object. Ghost files take
				// theirs from the file on disk under GhostFileDiskPath.
				if (!f.IsGhost)
				{

					// These track whether the file is shared or pinned. They decide whether the
					// check-out lists are built further down.
					bool bShareIsDefined = false;
					bool bPinIsDefined = false;

					hashAssignedProps[TYPE] = GetFileType(f.Name);

					// Kept in a local because the cloak check below needs it as well.
					strFullPath = f.FullPath;
					hashAssignedProps[FULL_PATH] = strFullPath;

					if (f.IsPinned)
					{
						bPinIsDefined = true;
						hashAssignedProps[PINNED] = "Yes";
					}

					// Combines the object ID and the version ID into one string, as in "42:7".
					hashAssignedProps[OBJVERID] = string.Format("{0}:{1}", f.ID, f.ObjVerID);
					hashAssignedProps[MODIFIED_DATE] = f.ModifiedDate.ToString();
					hashAssignedProps[REMOTE_DATE] = f.TxDate.ToString();

					hashAssignedProps[REMOTE_VERSION] = f.Version.ToString();
					// Remote size comes from the repository's FileLength and is formatted the same
					// way as the local size.
					hashAssignedProps[REMOTE_SIZE] = Misc.GetPrettyFileSize(f.FileLength);

					if (ci != null)
					{

                        if (w != null)
                        {
                            // The status is read once and used both for the displayed text and for
                            // the disk-read guard below.
                            WorkingFolderFileStatus status = w.GetStatus(f);
                            // Find out if there is a local file
                            bool blHasLocalFile = w.HasManagedFile(f);

                            hashAssignedProps[STATUS] = RepositoryExplorer.GetWorkingFolderFileStatusAsString(status);

                            // Local date, version and size are read from disk only for a managed
                            // local file whose status is neither NEW_EXTERNAL, EXTRA nor Missing
                            // (gone from disk). Otherwise those three properties stay empty.
                            if (blHasLocalFile
                                    && (status != WorkingFolderFileStatus.NEW_EXTERNAL
                                        && status != WorkingFolderFileStatus.EXTRA
                                        && status != WorkingFolderFileStatus.Missing))
                            {
                                // Date and size are read from the working filename on disk.
                                // FileInfo.Length throws if the file is absent, which is why the
                                // guard above excludes Missing and files without a managed copy.
                                System.IO.FileInfo fileInfo = new System.IO.FileInfo(w.GetWorkingFilename(f));
                                hashAssignedProps[LOCAL_DATE] = fileInfo.LastWriteTime.ToString();
                                // The local version comes from the working folder's baseline, not
                                // from the file on disk.
                                hashAssignedProps[LOCAL_VERSION] = w.GetDisplayVersion(f).ToString();
                                hashAssignedProps[LOCAL_SIZE] = Misc.GetPrettyFileSize(fileInfo.Length);
                            }
                        }
						// Both the sharing and cloaking flags depend on the tree cache. When it is
						// null, both stay empty.
						TreeCache treeCache = ci.TreeCache;

						if (treeCache != null)
						{
							if (treeCache.IsShared(f.ID))
							{
								bShareIsDefined = true;
								hashAssignedProps[SHARED] = "Yes";
							}

							// The cloak check uses both the repository path and the file ID.
							if (treeCache.IsFileCloaked(strFullPath, f.ID))
							{
								hashAssignedProps[CLOAKED] = "Yes";
							}
						}

						// Check-out lists are built unless the file is both shared and pinned. For
						// example, a pinned but unshared file still gets its check-outs listed. A
						// file that is both shared and pinned leaves both fields empty.
						if (!bShareIsDefined || !bPinIsDefined)
						{
							StringBuilder sbUser = new StringBuilder();
							StringBuilder sbLocs = new StringBuilder();

							VaultClientCheckOutItem checkOutItem = ci.TreeCache.CheckOuts.FindByID(f.ID);

							// Check-out users are listed only when the found item's FileID matches
							// this file's ID.
							if (checkOutItem != null && f.ID == checkOutItem.FileID)
							{
								foreach (VaultClientCheckOutUser checkOutUser in checkOutItem.CheckOutUsers)
								{
									// Each user appends a trailing ", " and each location a
									// trailing "; ", so the trims below remove only the last
									// separator.
									sbUser.AppendFormat("{0}{1}, ", checkOutUser.Name, checkOutUser.LockType == 2 ? " (Exclusive)" : "");
									sbLocs.AppendFormat("{0} ({1}); ", checkOutUser.LocalPath, checkOutUser.Hostname);
								}

								// Removes the final ", ". For example, users u1 and u2 produce
								// "u1, u2, ", which becomes "u1, u2". The length check leaves an
								// empty builder untouched.
								if (sbUser.Length > 1)
									sbUser.Length -= 2;

								// Removes the final "; " from the location list the same way.
								if (sbLocs.Length > 1)
									sbLocs.Length -= 2;
							}

							// When no matching check-out item exists, both entries are written as
							// empty strings.
							hashAssignedProps[CHECK_OUT_USERS] = sbUser.ToString();
							hashAssignedProps[CHECK_OUT_LOCATIONS] = sbLocs.ToString();
						}
					}
				}
				else
				{
					// Ghost files get the shell type name with an "(Unmanaged) " prefix.
					hashAssignedProps[TYPE] = String.Format("(Unmanaged) {0}", GetFileType(f.Name));


                    if (w != null)
                    {
                        // A ghost file is reported with the NEW_EXTERNAL status text, and only
                        // when a working folder exists.
                        hashAssignedProps[STATUS] = RepositoryExplorer.GetWorkingFolderFileStatusAsString(WorkingFolderFileStatus.NEW_EXTERNAL);
                    }
					// Every remaining ghost value is read from the file on disk at
					// GhostFileDiskPath.
					System.IO.FileInfo fileInfo = new System.IO.FileInfo(f.GhostFileDiskPath);

					string strModifiedDate = fileInfo.LastWriteTime.ToString();

					// The same write time fills both ModifiedDate and LocalDate. Remote date,
					// version and size stay empty.
					hashAssignedProps[MODIFIED_DATE] = strModifiedDate;
					hashAssignedProps[LOCAL_DATE] = strModifiedDate;
					hashAssignedProps[LOCAL_SIZE] = Misc.GetPrettyFileSize(fileInfo.Length);
				}
			}

			// Always runs, even when f is null, so the properties always reflect this call alone.
			AssignClassMembers(hashAssignedProps);
		}

		#endregion
    }
}
