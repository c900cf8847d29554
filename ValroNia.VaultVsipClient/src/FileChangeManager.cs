using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// The files the client is about to change on disk itself (getting, checking in, adding),
	/// for which the shell must not report outside changes or offer to reload. Add tells the
	/// shell to ignore a file; Remove and Clear let it watch the file again, first telling it
	/// the file's new state so that open documents are reloaded quietly.
	/// </summary>
	internal sealed class FileChangeManager
	{
		private static readonly FileChangeManager _instance = new FileChangeManager();

		/// <summary>
		/// Ignored files by path (without case), each with the number of times it was added.
		/// </summary>
		private readonly Dictionary<string, int> _files = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		private readonly object _lock = new object();

		public static FileChangeManager Instance
		{
			get { return _instance; }
		}

		private FileChangeManager()
		{
		}

		/// <summary>
		/// Ignores changes to the file at diskPath until it is removed again.
		/// </summary>
		public void Add(string diskPath)
		{
			if (VaultLib.Misc.stringIsBlank(diskPath))
				return;
			lock (_lock)
			{
				int count;
				_files.TryGetValue(diskPath, out count);
				_files[diskPath] = count + 1;
				if (count == 0)
					Ignore(diskPath, true);
			}
		}

		/// <summary>
		/// Ignores changes to the solution or project file.
		/// </summary>
		public void Add(SolutionOrProject sop)
		{
			if (sop != null)
				Add(sop.FilePath);
		}

		/// <summary>
		/// Ignores changes to every document open in the shell.
		/// </summary>
		public void AddAllRunningDocuments()
		{
			AddAllRunningDocuments(false);
		}

		/// <summary>
		/// Ignores changes to every document open in the shell and, with
		/// includeSolutionAndProjects, to the solution file and every loaded project's file too,
		/// open or not.
		/// </summary>
		public void AddAllRunningDocuments(bool includeSolutionAndProjects)
		{
			foreach (string moniker in GetRunningDocuments())
			{
				if (System.IO.Path.IsPathRooted(moniker))
					Add(moniker);
			}
			if (includeSolutionAndProjects && Solution.Instance.Exists)
			{
				Add(Solution.Instance);
				foreach (IVsHierarchy hierarchy in SolutionOrProject.GetLoadedControllableProjectList())
					Add(new Project(hierarchy));
			}
		}

		/// <summary>
		/// Watches the solution or project file again (once for each Add).
		/// </summary>
		public void Remove(SolutionOrProject sop)
		{
			if (sop != null)
				Remove(sop.FilePath);
		}

		public void Remove(string diskPath)
		{
			if (VaultLib.Misc.stringIsBlank(diskPath))
				return;
			lock (_lock)
			{
				int count;
				if (!_files.TryGetValue(diskPath, out count))
					return;
				if (count > 1)
				{
					_files[diskPath] = count - 1;
					return;
				}
				_files.Remove(diskPath);
				Ignore(diskPath, false);
			}
		}

		/// <summary>
		/// Loads again the solution and every loaded project whose file is among diskPaths: the
		/// client has rewritten those files on disk while changes to them were ignored, so the
		/// shell still holds their old content.
		/// </summary>
		public static void ReloadProjects(IList<string> diskPaths)
		{
			bool bReloadSolution = false;
			foreach (string diskPath in diskPaths)
			{
				if (VaultLib.Misc.stringIsBlank(diskPath))
					continue;
				if (Solution.IsSolutionFile(diskPath))
					bReloadSolution = true;
				else if (Project.GetByName(diskPath) != null)
					Project.ReOpen(diskPath);
			}
			// Reopening the solution loads every project again, so it comes last.
			if (bReloadSolution)
				Solution.Instance.Reload();
		}

		/// <summary>
		/// Watches every ignored file again.
		/// </summary>
		public void Clear()
		{
			lock (_lock)
			{
				foreach (string diskPath in _files.Keys)
					Ignore(diskPath, false);
				_files.Clear();
			}
		}

		/// <summary>
		/// Tells the shell to ignore (or watch again) the file and its open document. When
		/// watching again, the shell is first told of the file's current state, so the change
		/// made meanwhile is taken without a prompt.
		/// </summary>
		private static void Ignore(string diskPath, bool ignore)
		{
			try
			{
				IVsFileChangeEx fileChange = Package.GetGlobalService(typeof(SVsFileChangeEx)) as IVsFileChangeEx;
				if (fileChange != null)
				{
					if (!ignore)
						VsipUtility.LogErrorIfFailed(fileChange.SyncFile(diskPath), "Syncing {0}", diskPath);
					VsipUtility.LogErrorIfFailed(fileChange.IgnoreFile(0, diskPath, ignore ? 1 : 0), "Ignoring changes to {0}", diskPath);
				}

				IVsDocDataFileChangeControl docControl = GetDocDataFileChangeControl(diskPath);
				if (docControl != null)
					VsipUtility.LogErrorIfFailed(docControl.IgnoreFileChanges(ignore ? 1 : 0), "Ignoring document changes to {0}", diskPath);
			}
			catch (Exception e)
			{
				Logger.Log.WriteLine_Urgent(e, "Unable to change the watch on {0}", diskPath);
			}
		}

		private static IVsDocDataFileChangeControl GetDocDataFileChangeControl(string diskPath)
		{
			IVsRunningDocumentTable rdt = Package.GetGlobalService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
			if (rdt == null)
				return null;

			IVsHierarchy hier;
			uint itemid;
			IntPtr docData = IntPtr.Zero;
			uint cookie;
			try
			{
				if (ErrorHandler.Failed(rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, diskPath, out hier, out itemid, out docData, out cookie))
					|| docData == IntPtr.Zero)
					return null;
				return Marshal.GetObjectForIUnknown(docData) as IVsDocDataFileChangeControl;
			}
			finally
			{
				if (docData != IntPtr.Zero)
					Marshal.Release(docData);
			}
		}

		/// <summary>
		/// The monikers of the documents open in the shell.
		/// </summary>
		private static List<string> GetRunningDocuments()
		{
			List<string> monikers = new List<string>();
			IVsRunningDocumentTable rdt = Package.GetGlobalService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
			IEnumRunningDocuments docs;
			if (rdt == null || ErrorHandler.Failed(rdt.GetRunningDocumentsEnum(out docs)) || docs == null)
				return monikers;

			uint[] cookie = new uint[1];
			uint fetched;
			while (docs.Next(1, cookie, out fetched) == VSConstants.S_OK && fetched == 1)
			{
				uint flags, readLocks, editLocks, itemid;
				string moniker;
				IVsHierarchy hier;
				IntPtr docData;
				if (ErrorHandler.Succeeded(rdt.GetDocumentInfo(cookie[0], out flags, out readLocks, out editLocks, out moniker, out hier, out itemid, out docData)))
				{
					if (docData != IntPtr.Zero)
						Marshal.Release(docData);
					if (!VaultLib.Misc.stringIsBlank(moniker))
						monikers.Add(moniker);
				}
			}
			return monikers;
		}
	}
}
