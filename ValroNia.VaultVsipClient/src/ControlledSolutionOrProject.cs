/*
 * Maps a solution or project between its folder on disk and its folder in a Vault repository, and
 * plans repository folder creation for files being added. SetRepositoryPaths, usually reached
 * through GoLive, fills the shared _repositoryFolderPath and _repositoryFilePath fields from the
 * working folder tree. Until that happens while logged into the matching repository, IsLive is
 * false and the path-mapping methods assert. Files and folders under the project folder are mapped
 * by swapping the disk prefix for the repository folder. Paths outside it are first added to the
 * working folder tree and then looked up there.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using VaultLib;
using VaultClientOperationsLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Derived types supply the file path, IDE hierarchy, working folder tree node and binding
	/// storage, while this base turns them into repository paths.
	/// </summary>
	internal abstract class
        ControlledSolutionOrProject
	{
		#region Properties

		//////////////////////////////////////////////////////////////////////////////
		public abstract string
			Name
		{
			get;
		}

		//////////////////////////////////////////////////////////////////////////////
		public abstract IVsHierarchy
			Hierarchy
		{
			get;
		}

		//////////////////////////////////////////////////////////////////////////////
		public string
			DiskFolderPath
		{
			get
			{
				// Derived from the abstract FilePath, so every disk-relative calculation below is
				// measured from the folder that holds the solution or project file.
				return ( Path.GetDirectoryName( this.FilePath ) );
			}
		}

		//////////////////////////////////////////////////////////////////////////////
		public string
			RepositoryFolderPath
		{
			get
			{
				return ( _repositoryFolderPath );
			}
		}

		//////////////////////////////////////////////////////////////////////////////
		public string RepositoryFilePath 
		{
			get
			{
				return _repositoryFilePath;
			}
		}

		//////////////////////////////////////////////////////////////////////////////
		public VaultClientFolder
			RepositoryFolder
		{
			get
			{
				// Without a live connection there is no tree to search, so callers must handle a
				// null folder.
				if ( this.IsLive )
				{
					VaultClientFolder rootFolder = Vault.Instance.CI.Repository.Root;
					return rootFolder.FindFolderRecursive( _repositoryFolderPath );
				}

				return null;
			}
		}

		//////////////////////////////////////////////////////////////////////////////
		public abstract string
			FilePath
		{
			// Besides DiskFolderPath, SetRepositoryPaths uses this path's file name as the default
			// repository file name.
			get;
		}

		//////////////////////////////////////////////////////////////////////////////
		public bool
			IsLive
		{
			get
			{
				// Both parts are needed: logging in alone is not enough until SetRepositoryPaths
				// has filled the repository folder path.
				return 
				(
					Vault.Instance.IsLoggedInto( _repository.Guid )
					&&
					( null != _repositoryFolderPath )
				);
			}
		}

		//////////////////////////////////////////////////////////////////////////////
		public VSITEMSELECTION
			Node
		{
			get
			{
				VSITEMSELECTION node;
				node.pHier = this.Hierarchy;
				// Refers to the hierarchy's root item, meaning the solution or project node itself
				// rather than any child item.
				node.itemid = VSConstants.VSITEMID_ROOT;
				return ( node );
			}
		}

		//////////////////////////////////////////////////////////////////////////////
		public abstract bool
			IsPendingAdd
		{
			get;
		}

		//////////////////////////////////////////////////////////////////////////////
		protected abstract WorkingFolderTreeNode
			WorkingFolderTreeNode
		{
			get;
		}

		//////////////////////////////////////////////////////////////////////////////
		public Repository 
			Repository
		{
			get
			{
				return _repository;
			}
			set
			{
				_repository = value;
			}
		}

		//////////////////////////////////////////////////////////////////////////////
		public abstract SolutionOrProject
			SolutionOrProject
		{
			get;
		}

		#endregion

		#region Construction

		//////////////////////////////////////////////////////////////////////////////
		protected 
            ControlledSolutionOrProject( WorkingFolderTree workingFolderTree, Repository repository )
		{
            // The repository must be fully identified because IsLive and every mapping method look
            // up the login by its Guid.
            VsipUtility.Assert(null != workingFolderTree);
            VsipUtility.Assert(false == VaultLib.Misc.stringIsBlank(repository.Server));
            VsipUtility.Assert(0 != repository.Id);
            VsipUtility.Assert(repository.Guid != Guid.Empty);
			_repository = repository;
			_workingFolderTree = workingFolderTree;
		}

		#endregion

        #region Pseudo mutators

        //////////////////////////////////////////////////////////////////////////////
        // If newFileName is Non-null, be sure to add it to the WorkingFolderTree FIRST.
        public void
            SetRepositoryPaths(string newFileName)
        {
            // When not logged into this repository both path fields keep their previous values,
            // which may still be null.
            if (Vault.Instance.IsLoggedInto(_repository.Guid))
            {
                _repositoryFolderPath = _workingFolderTree.GetRepositoryPath(this.WorkingFolderTreeNode);
                if (Misc.stringIsBlank(_repositoryFolderPath))
                {
                    // Rejecting a blank path here keeps IsLive from reporting true with an
                    // unusable path.
                    throw (new ProjectWorkingFolderException("Unable to determine repository path."));
                }
                if (String.IsNullOrEmpty(newFileName))
                {
                    // With no new name, the project file keeps its disk name, e.g. folder "$/Proj"
                    // and file "App.csproj" give the repository file path for "App.csproj" inside
                    // "$/Proj".
                    _repositoryFilePath = RepositoryPath.Combine(_repositoryFolderPath, Path.GetFileName(this.FilePath));
                }
                else
                {
                    _repositoryFilePath = RepositoryPath.Combine(_repositoryFolderPath, newFileName);
                }
            }
        }

		//////////////////////////////////////////////////////////////////////////////
		public virtual void
			GoLive( bool verifyRepositoryPath )
		{
            if (Vault.Instance.IsLoggedInto(_repository.Guid))
            {
                // Passing null keeps the project file's current name for _repositoryFilePath.
                this.SetRepositoryPaths(null);

                // Verify that disk path matches repository path...
                {
                    // The working folder assigned to the repository folder must be the folder that
                    // holds the project file, or later disk-to-repository mappings would point at
                    // the wrong place.
                    string diskPath = Vault.Instance.CI.TreeCache.GetBestWorkingFolder(_repositoryFolderPath);
                    if (!FilePathUtil.AreEqual(diskPath, this.DiskFolderPath))
                    {
                        throw (new ProjectWorkingFolderException(String.Format("Vault working folder ({0}) doesn't match project file's folder ({1}).", diskPath, this.DiskFolderPath)));
                    }
                }
            }
            else
            {
                // Distinguishes being logged into some other repository from having no connection
                // at all, so callers can report the two cases differently.
                if (Vault.Instance.IsLoggedIntoRepository)
                {
                    throw (new ConnectedToTheWrongRepositoryException("Not connected to the right repository to go Live for project " + FilePath));
                }
                throw (new NotConnectedToARepositoryException("Not connected to the repository."));
            }
		}

		//////////////////////////////////////////////////////////////////////////////
		public void
			GoLive()
		{
			// A pending add passes false so the overload knows the project has no repository
			// counterpart yet.
			bool verifyRepositoryPath = !this.IsPendingAdd;
			this.GoLive( verifyRepositoryPath );
		}

		#endregion

		#region Utility

		//////////////////////////////////////////////////////////////////////////////
		public string
			GetRepositoryFilePath
				(
					string diskPathToFile
				)
		{
			VsipUtility.Assert(Vault.Instance.IsLoggedInto(_repository.Guid), "Can't call this when not connected to the repository.");
            VsipUtility.Assert(this.IsLive, "Project has not been properly connected to the repository.");

			string diskPath = Path.GetDirectoryName( diskPathToFile );
			string repositoryPath;

			// Only the file's containing folder is compared, so a file directly in the project
			// folder takes the else branch with just its file name.
			if ( !FilePathUtil.AreEqual( this.DiskFolderPath, diskPath ) && !FilePathUtil.IsAncestorOf( this.DiskFolderPath, diskPath ) )
			{
				// It's not folder-descendant... update the tree cache with the file.
                repositoryPath = null;
                Logger.Log.WriteLine("VSIP IDE", "The file's path ({0}) is not a descendant of the project's ({1})", diskPathToFile, this.DiskFolderPath);
                // The file is added to the working folder tree so the tree can resolve its
                // containing folder. The result is used as the repository path of that folder.
                WorkingFolderTreeNode newNode = _workingFolderTree.AddFile(diskPathToFile);
				string repositoryPathOfNewFilesParent = _workingFolderTree.GetRepositoryPath( newNode );
                if (null == repositoryPathOfNewFilesParent)
                {
                    // Workaround: it might be at the project folder.
                    repositoryPathOfNewFilesParent = Vault.Instance.CI.TreeCache.GetCorrespondingRepositoryPath(this.DiskFolderPath);
                }
				if ( null != repositoryPathOfNewFilesParent )
				{
					repositoryPath = RepositoryPath.Combine( repositoryPathOfNewFilesParent, Path.GetFileName( diskPathToFile ) );
                    Logger.Log.WriteLine("VSIP IDE", "File {0} for {1} repository path: {2}", diskPathToFile, this, repositoryPath);
				}
			}
			else
			{
                string relativeDiskPath;

				if ( FilePathUtil.AreEqual( this.DiskFolderPath, diskPath ) )
				{
					relativeDiskPath = Path.GetFileName( diskPathToFile );
				}
                else if ((this.DiskFolderPath.Length == 3) && this.DiskFolderPath.EndsWith(":\\"))
				{
					relativeDiskPath = diskPathToFile.Substring( this.DiskFolderPath.Length );
				}
				else
				{
					// The extra character removes the separator after the project folder: with
					// "C:\Proj", "C:\Proj\Sub\a.cs" becomes "Sub\a.cs". That becomes "Sub/a.cs"
					// under _repositoryFolderPath.
					relativeDiskPath = diskPathToFile.Substring( this.DiskFolderPath.Length + 1 );
				}

                repositoryPath = RepositoryPath.Combine( _repositoryFolderPath, relativeDiskPath.Replace( '\\', '/' ) );
                Logger.Log.WriteLine("VSIP IDE", "File {0} for {1} repository path: {2}", relativeDiskPath, this, repositoryPath);
			}

			return ( repositoryPath );
		}

		//////////////////////////////////////////////////////////////////////////////
		public string
			GetRepositoryFolderPath
				(
					string diskPathToFolder
				)
		{
			VsipUtility.Assert(Vault.Instance.IsLoggedInto(_repository.Guid), "Can't call this when not connected to the repository.");
            VsipUtility.Assert(IsLive, "Project has not been properly connected to the repository.");

			string repositoryPath;

			// This uses the same descendant test as GetRepositoryFilePath, but applies it to the
			// folder itself rather than to a file's parent.
			if ( !FilePathUtil.AreEqual( this.DiskFolderPath, diskPathToFolder ) && !FilePathUtil.IsAncestorOf( this.DiskFolderPath, diskPathToFolder ) )
			{
                // Add it as if it's a file...
                Logger.Log.WriteLine("VSIP IDE", "The folder's path ({0}) is not a descendant of the project's ({1})", diskPathToFolder, this.DiskFolderPath);
                // Adding a placeholder file inside the folder lets the file-based tree resolve the
                // folder as that file's parent.
                WorkingFolderTreeNode newNode = _workingFolderTree.AddFile(System.IO.Path.Combine(diskPathToFolder, "DUMMY-FILE"));
                repositoryPath = _workingFolderTree.GetRepositoryPath(newNode);
                Logger.Log.WriteLine("VSIP IDE", "Folder {0} for {1} repository path: {2}", diskPathToFolder, this, repositoryPath);
			}
			else
			{
                string relativeDiskPathToFolder;

				if ( FilePathUtil.AreEqual( this.DiskFolderPath, diskPathToFolder ) )
				{
                    // The project folder itself maps to _repositoryFolderPath with nothing
                    // appended.
                    relativeDiskPathToFolder = "";
				}
                else if ((this.DiskFolderPath.Length == 3) && this.DiskFolderPath.EndsWith(":\\"))
				{
                    relativeDiskPathToFolder = diskPathToFolder.Substring(this.DiskFolderPath.Length);
				}
				else
				{
                    relativeDiskPathToFolder = diskPathToFolder.Substring( this.DiskFolderPath.Length + 1 );
				}

				// Backslashes become repository separators before combining, and the result is
				// normalized as a folder path.
				repositoryPath = RepositoryPath.NormalizeFolder( RepositoryPath.Combine( _repositoryFolderPath, relativeDiskPathToFolder.Replace( '\\', '/' ) ) );
                Logger.Log.WriteLine("VSIP IDE", "File {0} for {1} repository path: {2}", relativeDiskPathToFolder, this, repositoryPath);
			}

			return ( repositoryPath );
		}

		//////////////////////////////////////////////////////////////////////////////
		public string
			DoFolderCreatesForNewFile
				(
                    WorkingFolderTree workingFolderTree, 
					string diskPathToFile,
					ChangeSetItemColl changeSet,
					VaultDateTime changeSetTime,
					ref FilePathColl handledDiskPaths
				)
		{
			VsipUtility.Assert(Vault.Instance.IsLoggedInto(_repository.Guid), "Can't call this when not connected to the repository.");
            VsipUtility.Assert(IsLive, "Project has not been properly connected to the repository.");
			VsipUtility.Assert(File.Exists(diskPathToFile), "File " + diskPathToFile + " does not exist.");

			string repositoryPath;
			string repositoryFolderPath;

			// The target folder is found first, so the loop below can walk from the repository
			// root down to it.
			repositoryPath = this.GetRepositoryFilePath( diskPathToFile );
			repositoryFolderPath = RepositoryPath.GetFolder( repositoryPath );

			// A file at the repository root needs no folders created.
			if ( "$" == repositoryFolderPath || "$/" == repositoryFolderPath )
			{
				return ( repositoryPath );
			}

            string diskFolderPath;

            if (null != handledDiskPaths)
            {
                diskFolderPath = Path.GetDirectoryName(diskPathToFile);
                // This shortcut applies when an earlier call already recorded the file's disk
                // folder as handled, so the tree cache lookups are skipped.
                if (handledDiskPaths.Contains(diskFolderPath))
                {
                    repositoryPath = RepositoryPath.Combine(repositoryFolderPath, Path.GetFileName(diskPathToFile));
                    return (repositoryPath);
                }
            }

			if ( "$" != repositoryFolderPath && "$/" != repositoryFolderPath )
			{
				// The search starts at index 2 to skip the separator right after "$". For
				// "$/A/B/C" the loop visits "$/A" and then "$/A/B", and the final check below
				// handles "$/A/B/C".
				int nextSeparatorPos = repositoryFolderPath.IndexOf( '/', 2 );
				while ( 0 < nextSeparatorPos )
				{
					string subPath = repositoryFolderPath.Substring( 0, nextSeparatorPos );

					VaultClientFolder subFolder = Vault.Instance.CI.TreeCache.Repository.Root.FindFolderRecursive( subPath );
					if ( null == subFolder )
					{
					    // Parents are checked from the top down, so each create-folder item enters
					    // the change set before any item for its subfolders.
					    ChangeSetItem_CreateFolder newFolder = new ChangeSetItem_CreateFolder(changeSetTime, null, null, subPath);
                        // A folder already queued by an earlier file counts as a duplicate here
                        // and is not added twice.
                        if( !changeSet.Contains( newFolder ) )
                        {
                            Logger.Log.WriteLine("VSIP IDE", "Create repository folder: {0}", subPath);
						    changeSet.Add( newFolder );
                            if (null != handledDiskPaths)
                            {
                                // The working folder of each queued folder is recorded, so later
                                // files in that disk folder take the shortcut above.
                                handledDiskPaths.Add(Vault.Instance.CI.TreeCache.GetBestWorkingFolder(subPath));
                            }
                        }
					}

					nextSeparatorPos = repositoryFolderPath.IndexOf( '/', nextSeparatorPos + 1 );
				}

				// This handles the file's own folder, which the loop never reaches because no
				// separator follows the last segment.
				VaultClientFolder folder = Vault.Instance.CI.TreeCache.Repository.Root.FindFolderRecursive( repositoryFolderPath );
				if ( null == folder )
				{
				    ChangeSetItem_CreateFolder newFolder = new ChangeSetItem_CreateFolder(changeSetTime, null, null, repositoryFolderPath);
                    if ( !changeSet.Contains( newFolder ) )
                    {
                        Logger.Log.WriteLine("VSIP IDE", "Create repository folder: {0}", repositoryFolderPath);
					    changeSet.Add( newFolder );
                        if (null != handledDiskPaths)
                        {
                            handledDiskPaths.Add(Vault.Instance.CI.TreeCache.GetBestWorkingFolder(repositoryFolderPath));
                        }
                    }
				}
			}

			return ( repositoryPath );
		}

		//////////////////////////////////////////////////////////////////////////////
		public string
			GetRelativeDiskPath
					( 
						string fileFullDiskPath
					)
		{
			// The final argument is passed as true here and also in GetRelativeRepositoryPath, so
			// both relative paths are computed the same way.
			return ( FilePathUtil.GetRelativeDiskPath( this.DiskFolderPath, fileFullDiskPath, true ) );
		}

		//////////////////////////////////////////////////////////////////////////////
		public string
			GetRelativeRepositoryPath
				(
					string fileFullRepositoryPath
				)
		{
			VsipUtility.Assert(Vault.Instance.IsLoggedInto( _repository.Guid ), "Can't call this when not connected to the repository.");
            VsipUtility.Assert(IsLive, "Project has not been properly connected to the repository.");

			// The result is relative to the project's repository folder and can be compared with
			// GetRelativeDiskPath through RelativeReposAndDiskPathsAreEquivalent.
			return ( RepositoryPath.GetRelativePath( _repositoryFolderPath, fileFullRepositoryPath, true ) );
		}

		//////////////////////////////////////////////////////////////////////////////
		public static bool
			RelativeReposAndDiskPathsAreEquivalent
				(
					string relativeReposPath,
					string relativeDiskPath
				)
		{
			// The disk path is normalized as a folder and its backslashes become forward slashes
			// before comparing, so "Sub\Dir" can match "Sub/Dir".
			string normalizedRelativeDiskPath = FilePathUtil.NormalizeFolder( relativeDiskPath );
			normalizedRelativeDiskPath = normalizedRelativeDiskPath.Replace( '\\', '/' );
			return ( RepositoryPath.AreEqual( normalizedRelativeDiskPath, relativeReposPath ) );
		}

		//////////////////////////////////////////////////////////////////////////////
		public static string
			GetRepositoryPath
					( 
						string diskPath
					)
		{
			// Unlike the instance methods, this does not assert. It needs only a login to some
			// repository and returns null when there is none.
			if ( !Vault.Instance.IsLoggedIntoRepository )
			{
				return ( null );
			}
			return Vault.Instance.CI.TreeCache.GetCorrespondingRepositoryPath( diskPath );
		}

		#endregion

        #region Member Data

        /// <summary>
        /// Shared with the derived types, which supply the node that SetRepositoryPaths resolves.
        /// The tree also receives paths outside the project folder so they can be resolved.
        /// </summary>
        protected WorkingFolderTree _workingFolderTree;

        //> Repository folder that corresponds to this project.  Could be null
        protected string _repositoryFolderPath;
        //> Repository file full path that corresponds to the project file.  Could be null
        protected string _repositoryFilePath;

        // The repository referred to in the workingFolderTree parameter to the constructor
		protected Repository _repository;

        #endregion

		#region Abstracts

        /// <summary>
        /// Declared for derived types to store how the solution or project is bound to its
        /// repository.
        /// </summary>
        public abstract void
			SaveBindingInfo();

        //////////////////////////////////////////////////////////////////////////////
        public abstract void 
            UpdateKnownChanges(bool notifyChangeSetItemsChanged);

        #endregion
	}
}
