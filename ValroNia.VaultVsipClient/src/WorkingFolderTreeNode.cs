using System;
using System.Text;
using VaultClientOperationsLib;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using System.IO;
using VaultLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// A basic tree node for recording information about a working folder.
	/// </summary>
	class WorkingFolderTreeNode : BasicTree.TreeNode
	{
		/// <summary>
		/// Do boring initialization.
		/// </summary>
		/// <param name="diskPathPart">The portion of this file system entity's
		/// path that this node represents.</param>
		public WorkingFolderTreeNode(string diskPathPart)
		{
			_diskPathPart = diskPathPart;
		}

		#region Properties

		/// <summary>
		/// I am the default working folder directory name that pertains to this node.
		/// </summary>
		public string DiskPathPart
		{
			get
			{
				return _diskPathPart;
			}
			set
			{
				_diskPathPart = value;
			}
		}

		/// <summary>
		/// I am a cleaned-up version of this node's disk path that can be used in a repository path.
		/// </summary>
		public string ReposPathPart
		{
			get
			{
				// Characters not allowed in repository names are dropped rather than replaced, so
				// two different disk names can give the same repository name.
				StringBuilder reposPath = new StringBuilder(_diskPathPart.Length);

				foreach (char c in _diskPathPart)
				{
					if (AllowedCharacters.IsAllowedFileOrFolderChar(c))
						reposPath.Append(c);
				}

				return reposPath.ToString();
			}
		}


		/// <summary>
		/// I am the working folder to which this node's source disk path is associated.
		/// If no mapping exists, this is null.
		/// </summary>
		public string WorkingFolder
		{
			get
			{
				// Reloads from the tree cache on every read; when logged out the cached fields are
				// returned unchanged.
				GetExistingWorkingFolderAssignment();
				return _workingFolderDiskPath;
			}
		}

		public string WorkingFolderReposPath
		{
			get
			{
				GetExistingWorkingFolderAssignment();
				return _workingFolderReposPath;
			}
			set
			{
				VsipUtility.Assert(Vault.Instance.IsLoggedIntoRepository);
				string diskFilePath = GetDiskPath();
				// A blank value only un-sets when a mapping exists; a blank value with no mapping
				// goes on into the set branch.
				if (Misc.stringIsBlank(value)
					&& !Misc.stringIsBlank(WorkingFolderReposPath))
				{
					// We are being asked to un-set this working folder.
					Logger.Log.WriteLine("VSIP IDE", "Un-setting working folder {0} : {1}", WorkingFolderReposPath, diskFilePath);
					Vault.Instance.CI.TreeCache.RemoveWorkingFolder(WorkingFolderReposPath);
					_workingFolderDiskPath = null;
					_workingFolderReposPath = null;
				}
				else
				{
					Logger.Log.WriteLine("VSIP IDE", "Setting working folder {0} : {1}", value, diskFilePath);
					Vault.Instance.CI.TreeCache.SetWorkingFolder(value, diskFilePath);
					_workingFolderDiskPath = diskFilePath;
					_workingFolderReposPath = value;
				}
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// I am the method for constructing a relative disk path from the root of the tree to this node.
		/// </summary>
		/// <returns>The relative disk path.</returns>
		public string GetDiskPath()
		{
			StringBuilder diskPath = new StringBuilder();

			if (_parent != null)
			{
				// Recursion up to the root; the cast assumes every ancestor is a
				// WorkingFolderTreeNode.
				diskPath.Append(((WorkingFolderTreeNode)_parent).GetDiskPath());

				// SOMETIMES (but not always) WE WANT TO END WITH A SEPARATOR!
				if (_parent.Parent != null)
				{
					diskPath.Append(System.IO.Path.DirectorySeparatorChar);
				}
			}

			// If we're in the root, and this is the double-slash case, we output a slash.
			// This lets the second slash convey that this is a network path rather than
			// a local file system path.
			if (_parent == null && _diskPathPart.Length > 2 && !_diskPathPart.Contains(":"))
			{
				diskPath.Append(System.IO.Path.DirectorySeparatorChar);
				diskPath.Append(System.IO.Path.DirectorySeparatorChar);
			}

			diskPath.Append(_diskPathPart);

			// SOMETIMES WE WANT TO ENDS WITH A SEPARATOR!
			if (_parent == null)
			{
				// The root always ends with a separator, so a path built from a drive root like
				// "C:" ends with one too.
				diskPath.Append(System.IO.Path.DirectorySeparatorChar);
			}

			return diskPath.ToString();
		}

		/// <summary>
		/// Performs a memberwise clone minus the immediate child or family references.
		/// </summary>
		/// <returns>A new object with copied reference properties.</returns>
		public WorkingFolderTreeNode ShallowCopy()
		{
			// Every other field, including the cached working folder strings, is shared with the
			// original.
			WorkingFolderTreeNode shallow = (WorkingFolderTreeNode)this.MemberwiseClone();
			shallow._firstChild = null;
			shallow._nextSibling = null;
			shallow._parent = null;
			return shallow;
		}
		#endregion

		#region Private Members

		private string _diskPathPart;
		private string _workingFolderDiskPath;
		private string _workingFolderReposPath;

		/// <summary>
		/// I initialize the working folder fields from the existing assignments.
		/// </summary>
		private void GetExistingWorkingFolderAssignment()
		{
			// We ignore 'set's before we login, because the working folders don't yet exist.
			if (Vault.Instance == null || !Vault.Instance.IsLoggedIntoRepository)
				return;

			string[] workingFolders = null;
			string[] localPaths = null;
			Vault.Instance.CI.TreeCache.GetWorkingFolderAssignments(ref workingFolders, ref localPaths);

			string diskPath = GetDiskPath();

			// The first local path equal to this node's disk path wins; with no match the fields
			// are cleared.
			for (int i = 0; i < localPaths.Length; i++)
			{
				if (FilePathUtil.AreEqual(diskPath, localPaths[i]))
				{
					_workingFolderReposPath = workingFolders[i];
					_workingFolderDiskPath = localPaths[i];
					return;
				}
			}
			_workingFolderReposPath = null;
			_workingFolderDiskPath = null;
		}

		#endregion
	}

	/// <summary>
	/// WorkingFolderTreeNode for a Solution or a Project
	/// </summary>
	abstract class SolutionOrProjectNode : WorkingFolderTreeNode
	{
		public SolutionOrProjectNode(string diskPathPart)
			: base(diskPathPart)
		{
		}
	}

	/// <summary>
	/// WorkingFolderTreeNode for just a Solution
	/// </summary>
	class SolutionNode : SolutionOrProjectNode, ISolutionNode
	{
		public SolutionNode(string diskPathPart)
			: base(diskPathPart)
		{
		}

		#region ISolutionNode Members

		public IVsHierarchy SolutionHierarchy
		{
			get { return Solution.Instance.Hierarchy; }
		}

		#endregion
	}

	/// <summary>
	/// WorkingFolderTreeNode for Projects
	/// </summary>
	class ProjectNode : SolutionOrProjectNode, IProjectNode
	{
		private IVsHierarchy _projectHierarchy;

		public ProjectNode(string diskPathPart, Project p)
			: base(diskPathPart)
		{
			VsipUtility.Assert(p.UIThreadHierarchy != null, "Unable to obtain UIThreadHierarchy");
			_projectHierarchy = p.UIThreadHierarchy;
		}

		#region IProjectNode Members

		public IVsHierarchy ProjectHierarchy
		{
			get
			{
				return _projectHierarchy;
			}
		}

		#endregion
	}

	/// <summary>
	/// The root node is usually a "double project"
	/// </summary>
	class SolutionAndProjectNode : SolutionOrProjectNode, ISolutionNode, IProjectNode
	{
		private IVsHierarchy _projectHierarchy;

		public SolutionAndProjectNode(string diskPathPart, Project p)
			: base(diskPathPart)
		{
			VsipUtility.Assert(p.UIThreadHierarchy != null, "Unable to obtain UIThreadHierarchy");
			_projectHierarchy = p.UIThreadHierarchy;
		}

		#region ISolutionNode Members

		public IVsHierarchy SolutionHierarchy
		{
			get { return Solution.Instance.Hierarchy; }
		}

		#endregion

		#region IProjectNode Members

		public IVsHierarchy ProjectHierarchy
		{
			get
			{
				return _projectHierarchy;
			}
		}

		#endregion
	}
}
