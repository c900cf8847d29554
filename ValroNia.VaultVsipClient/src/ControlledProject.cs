using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using VaultLib;
using VaultClientOperationsLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// A project's binding to a repository. The bindings of the open solution's projects are
	/// kept by Manager, one per project hierarchy; the binding itself is written into the
	/// project file through the project's source control location (IVsSccProject2).
	/// </summary>
	internal class ControlledProject : ControlledSolutionOrProject
	{
		#region Binding strings

		/// <summary>
		/// Written as the project's source control provider, so the shell knows the project is
		/// bound to this client.
		/// </summary>
		public static string SccProviderName
		{
			get { return Brander.CompanyWithProductName; }
		}

		/// <summary>
		/// The auxiliary path written into the project file: the repository's server and its
		/// guid and id, so the project can be bound again when the solution is opened
		/// ("server|guid|id").
		/// </summary>
		public static string FormatSccAuxPath(Repository repository)
		{
			return string.Format("{0}|{1}|{2}", repository.Server, repository.Guid.ToString("D"), repository.Id);
		}

		/// <summary>
		/// The repository of an auxiliary path written by FormatSccAuxPath; null when the path
		/// is not one of ours.
		/// </summary>
		public static Repository ParseSccAuxPath(string sccAuxPath)
		{
			if (Misc.stringIsBlank(sccAuxPath))
				return null;
			string[] parts = sccAuxPath.Split('|');
			Guid guid;
			int id;
			if (parts.Length != 3 || Misc.stringIsBlank(parts[0]) || !TryParseGuid(parts[1], out guid) || !Int32.TryParse(parts[2], out id))
				return null;
			return new Repository(guid, parts[0], id);
		}

		private static bool TryParseGuid(string s, out Guid guid)
		{
			try
			{
				guid = new Guid(s);
				return guid != Guid.Empty;
			}
			catch (FormatException)
			{
				guid = Guid.Empty;
				return false;
			}
		}

		#endregion

		#region Manager

		/// <summary>
		/// The bindings of the open solution's projects.
		/// </summary>
		public static readonly ControlledProjectManager Manager = new ControlledProjectManager();

		/// <summary>
		/// Keeps one ControlledProject per project hierarchy (the hierarchy from the UI thread).
		/// </summary>
		internal class ControlledProjectManager
		{
			private readonly Dictionary<IVsHierarchy, ControlledProject> _projects = new Dictionary<IVsHierarchy, ControlledProject>();
			private readonly object _lock = new object();

			/// <summary>
			/// Binds project to repository; a binding the project already has is replaced.
			/// </summary>
			public ControlledProject Create(Project project, WorkingFolderTree workingFolderTree, Repository repository)
			{
				ControlledProject cp = new ControlledProject(project, workingFolderTree, repository);
				lock (_lock)
				{
					_projects[cp.Hierarchy] = cp;
				}
				return cp;
			}

			/// <summary>
			/// Drops the binding cp and sets cp to null; returns the project, which is no longer
			/// controlled (its file still holds the binding until it is saved again).
			/// </summary>
			public Project Destroy(ref ControlledProject cp)
			{
				Project project = cp.Project;
				lock (_lock)
				{
					_projects.Remove(cp.Hierarchy);
				}
				cp.DeControl();
				cp = null;
				return project;
			}

			/// <summary>
			/// Drops every binding (the solution was closed or its binding failed).
			/// </summary>
			public void Clear()
			{
				lock (_lock)
				{
					_projects.Clear();
				}
			}

			public bool IsControlled(IVsHierarchy hierarchy)
			{
				return Get(hierarchy) != null;
			}

			public ControlledProject Get(IVsHierarchy hierarchy)
			{
				if (hierarchy == null)
					return null;
				lock (_lock)
				{
					ControlledProject cp;
					return _projects.TryGetValue(hierarchy, out cp) ? cp : null;
				}
			}

			/// <summary>
			/// The controlled project whose project file (or web site folder) is diskFilePath;
			/// null when there is none.
			/// </summary>
			public ControlledProject Get(string diskFilePath)
			{
				foreach (ControlledProject cp in ControlledProjects)
				{
					if (FilePathUtil.AreEqual(cp.FilePath, diskFilePath))
						return cp;
				}
				return null;
			}

			/// <summary>
			/// A copy of the list of controlled projects, safe to change while walking it.
			/// </summary>
			public List<ControlledProject> ControlledProjects
			{
				get
				{
					lock (_lock)
					{
						return new List<ControlledProject>(_projects.Values);
					}
				}
			}

			public List<IVsHierarchy> ControlledHierarchies
			{
				get
				{
					lock (_lock)
					{
						return new List<IVsHierarchy>(_projects.Keys);
					}
				}
			}

			/// <summary>
			/// The controlled projects (and the controlled solution) whose folder holds the disk
			/// file: the solution first, then the projects; linked files count for the projects
			/// that hold them.
			/// </summary>
			public List<ControlledSolutionOrProject> GetControlledProjectsContainingFile(string diskFilePath)
			{
				List<ControlledSolutionOrProject> list = new List<ControlledSolutionOrProject>();
				if (Misc.stringIsBlank(diskFilePath))
					return list;
				if (ControlledSolution.Exists && Contains(ControlledSolution.Instance.DiskFolderPath, diskFilePath))
					list.Add(ControlledSolution.Instance);
				foreach (ControlledProject cp in ControlledProjects)
				{
					if (Contains(cp.DiskFolderPath, diskFilePath)
						|| (Solution.Instance.IsFileNameLinkedFileInAnyProject(diskFilePath, true) && cp.Project.GetLinkFileType(diskFilePath) == Project.LinkFileType.Linked))
					{
						list.Add(cp);
					}
				}
				return list;
			}

			private static bool Contains(string diskFolderPath, string diskFilePath)
			{
				return diskFolderPath != null && FilePathUtil.IsAncestorOf(diskFolderPath, diskFilePath);
			}

			public bool IsFileInControlledProject(string diskFilePath)
			{
				foreach (ControlledSolutionOrProject csop in GetControlledProjectsContainingFile(diskFilePath))
				{
					if (csop is ControlledProject)
						return true;
				}
				return false;
			}

			/// <summary>
			/// True when no controlled project is connected to its repository (all are offline);
			/// also true when there is no controlled project.
			/// </summary>
			public bool AllProjectsOffline()
			{
				foreach (ControlledProject cp in ControlledProjects)
				{
					if (Vault.Instance.IsLoggedInto(cp.Repository.Guid) && !RepositorySettings.IsOffline(cp.Repository.Guid))
						return false;
				}
				return true;
			}

			/// <summary>
			/// Opens the working file of a pending change in the editor of the project that holds
			/// it; false when the file is gone or no controlled project holds it.
			/// </summary>
			public bool OpenFileInEditor(ChangeSetItem item)
			{
				string diskFile = Vault.GetFileName(item);
				if (Misc.stringIsBlank(diskFile) || !File.Exists(diskFile))
					return false;
				foreach (ControlledSolutionOrProject csop in GetControlledProjectsContainingFile(diskFile))
				{
					ControlledProject cp = csop as ControlledProject;
					if (cp == null || cp.Project.GetFileNode(diskFile).itemid == 0u)
						continue;
					IVsUIHierarchy hier;
					uint itemid;
					IVsWindowFrame frame;
					VsShellUtilities.OpenDocument(VaultVsipClient.Instance, diskFile, Guid.Empty, out hier, out itemid, out frame);
					if (frame != null)
					{
						ErrorHandler.ThrowOnFailure(frame.Show());
						return true;
					}
				}
				return false;
			}
		}

		#endregion

		private readonly Project _project;

		private ControlledProject(Project project, WorkingFolderTree workingFolderTree, Repository repository)
			: base(workingFolderTree, repository)
		{
			_project = Project.CreateWithUIThreadHierarchy(project.UIThreadHierarchy != null ? project.UIThreadHierarchy : project.Hierarchy);
		}

		/// <summary>
		/// The project this binding is for.
		/// </summary>
		public Project Project
		{
			get { return _project; }
		}

		#region ControlledSolutionOrProject

		public override string Name
		{
			get { return _project.Name; }
		}

		public override IVsHierarchy Hierarchy
		{
			get { return _project.Hierarchy; }
		}

		public override string FilePath
		{
			get { return _project.FilePath; }
		}

		/// <summary>
		/// True while the project file (for a web site, its folder) is only pending its add to
		/// the repository.
		/// </summary>
		public override bool IsPendingAdd
		{
			get { return IsFilePendingAdd(this.FilePath); }
		}

		protected override WorkingFolderTreeNode WorkingFolderTreeNode
		{
			get { return _workingFolderTree.GetProjectFolderNode(_project.UIThreadHierarchy); }
		}

		public override SolutionOrProject SolutionOrProject
		{
			get { return _project; }
		}

		/// <summary>
		/// Writes the binding into the project (repository folder as project name, repository
		/// as auxiliary path, the project's folder as local path) and saves the project file.
		/// </summary>
		public override void SaveBindingInfo()
		{
			IVsSccProject2 sccProject = _project.Hierarchy as IVsSccProject2;
			if (sccProject != null)
			{
				ErrorHandler.ThrowOnFailure(sccProject.SetSccLocation(
					this.RepositoryFolderPath == null ? string.Empty : this.RepositoryFolderPath,
					FormatSccAuxPath(_repository),
					".",
					SccProviderName));
			}
			_project.SaveBindingInfo();
		}

		/// <summary>
		/// Tells the client what the project's files look like on disk now, so changed files show
		/// among the pending changes.
		/// </summary>
		public override void UpdateKnownChanges(bool notifyChangeSetItemsChanged)
		{
			UpdateKnownChangesForFiles(_project.GetFiles(false), notifyChangeSetItemsChanged);
		}

		#endregion

		/// <summary>
		/// Clears the binding written into the project; the project file must then be saved
		/// (Project.SaveBindingInfo).
		/// </summary>
		public void DeControl()
		{
			IVsSccProject2 sccProject = _project.Hierarchy as IVsSccProject2;
			if (sccProject != null)
			{
				VsipUtility.LogErrorIfFailed(sccProject.SetSccLocation(string.Empty, string.Empty, string.Empty, string.Empty), "Removing the binding of {0}", this.FilePath);
			}
		}

		/// <summary>
		/// The project's source control side, through which glyph changes are reported; null when
		/// the project does not take part in source control.
		/// </summary>
		public IVsSccProject2 SccProject2
		{
			get { return _project.Hierarchy as IVsSccProject2; }
		}

		/// <summary>
		/// Refreshes the glyphs of every item of the project in Solution Explorer.
		/// </summary>
		public void RefreshAllGlypsh()
		{
			IVsSccProject2 sccProject = this.SccProject2;
			if (sccProject != null)
				VsipUtility.LogErrorIfFailed(sccProject.SccGlyphChanged(0, null, null, null));
		}

		public override string ToString()
		{
			return string.Format("Controlled project {0}", this.FilePath);
		}

		#region Helpers shared with the solution's binding

		/// <summary>
		/// True when the pending change set adds the file at diskPath.
		/// </summary>
		internal static bool IsFilePendingAdd(string diskPath)
		{
			if (Misc.stringIsBlank(diskPath) || !Vault.Instance.IsLoggedIntoRepository)
				return false;
			foreach (ChangeSetItem item in Vault.Instance.CI.InternalChangeSet_GetItems(false))
			{
				ChangeSetItem_AddFile add = item as ChangeSetItem_AddFile;
				if (add != null && FilePathUtil.AreEqual(add.DiskFile, diskPath))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Tells the client the current state of each disk file that is in the repository.
		/// </summary>
		internal static void UpdateKnownChangesForFiles(IList<string> diskFiles, bool notifyChangeSetItemsChanged)
		{
			if (!Vault.Instance.IsLoggedIntoRepository)
				return;
			ClientInstance ci = Vault.Instance.CI;
			foreach (string diskFile in diskFiles)
			{
				if (Misc.stringIsBlank(diskFile) || !File.Exists(diskFile))
					continue;
				string repositoryFilePath = ci.TreeCache.GetCorrespondingRepositoryPath(diskFile);
				if (Misc.stringIsBlank(repositoryFilePath))
					continue;
				VaultClientFile clientFile = ci.Repository.Root.FindFileRecursive(repositoryFilePath);
				if (clientFile != null)
					ci.UpdateKnownChanges_File(clientFile.Parent, clientFile.FullPath, false);
			}
			if (notifyChangeSetItemsChanged)
				ci.NotifyChangeSetItemsChanged();
		}

		#endregion
	}
}
