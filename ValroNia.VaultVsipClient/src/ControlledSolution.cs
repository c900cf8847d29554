using System;
using System.IO;

using Microsoft.VisualStudio.Shell.Interop;
using VaultLib;
using VaultClientOperationsLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// The open solution's binding to a repository, when it has one. There is at most one: Create
	/// makes it, Destroy drops it, and Instance is null while the solution is not controlled.
	/// </summary>
	internal class ControlledSolution : ControlledSolutionOrProject
	{
		#region Singleton

		private static ControlledSolution _staticInstance;

		/// <summary>
		/// The controlled solution, or null when the solution is not under source control.
		/// </summary>
		public static ControlledSolution Instance
		{
			get { return _staticInstance; }
		}

		public static bool Exists
		{
			get { return _staticInstance != null; }
		}

		/// <summary>
		/// The solution the binding is for.
		/// </summary>
		public static Solution Solution
		{
			get { return Solution.Instance; }
		}

		/// <summary>
		/// Binds the solution to repository, using the package's working folder tree of the
		/// solution; a binding already there is replaced.
		/// </summary>
		public static ControlledSolution Create(Repository repository)
		{
			_staticInstance = new ControlledSolution(VaultVsipClient.Instance.SlnWorkingFolderTree, repository);
			return _staticInstance;
		}

		/// <summary>
		/// Drops the binding; the solution file itself is not changed.
		/// </summary>
		public static void Destroy()
		{
			_staticInstance = null;
		}

		private ControlledSolution(WorkingFolderTree workingFolderTree, Repository repository)
			: base(workingFolderTree, repository)
		{
		}

		#endregion

		#region ControlledSolutionOrProject

		public override string Name
		{
			get { return Solution.Instance.Name; }
		}

		public override IVsHierarchy Hierarchy
		{
			get { return Solution.Instance.Hierarchy; }
		}

		public override string FilePath
		{
			get { return Solution.Instance.FilePath; }
		}

		/// <summary>
		/// True while the solution file is only pending its add to the repository (its add is in
		/// the pending change set).
		/// </summary>
		public override bool IsPendingAdd
		{
			get { return ControlledProject.IsFilePendingAdd(this.FilePath); }
		}

		protected override WorkingFolderTreeNode WorkingFolderTreeNode
		{
			get { return _workingFolderTree.SolutionFolderNode; }
		}

		public override SolutionOrProject SolutionOrProject
		{
			get { return Solution.Instance; }
		}

		/// <summary>
		/// The solution's binding is kept in the solution file, written by the solution.
		/// </summary>
		public override void SaveBindingInfo()
		{
			Solution.Instance.SaveBindingInfo();
		}

		/// <summary>
		/// Tells the client what the solution file looks like on disk now, so a changed solution
		/// file shows among the pending changes.
		/// </summary>
		public override void UpdateKnownChanges(bool notifyChangeSetItemsChanged)
		{
			ControlledProject.UpdateKnownChangesForFiles(new string[] { this.FilePath }, notifyChangeSetItemsChanged);
		}

		#endregion

		public override string ToString()
		{
			return string.Format("Controlled solution {0}", this.FilePath);
		}
	}
}
