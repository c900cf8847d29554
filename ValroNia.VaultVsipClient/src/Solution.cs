/*
 * Keeps a per-solution singleton that records which files are linked into projects, keeps a list
 * of excluded files, and wraps the IVsSolution service for the solution path, saving, reloading
 * and source-control status. The linked-file map goes from a file path, compared
 * case-insensitively, to the set of project GUIDs that link that file. CheckForLinkedFileAndAdd
 * fills it, and the removal methods drop a path once its last project is gone. Every map change
 * locks the dictionary itself, so SetLockLinkedFileProjects can hold that same reentrant Monitor
 * across several calls. Source-control questions are passed on to ControlledSolution and
 * ControlledProject.Manager.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.OLE.Interop;
using IVsHierarchy = Microsoft.VisualStudio.Shell.Interop.IVsHierarchy;
using VSDTEProject = EnvDTE.Project;

namespace ValroNia.VaultVsipClient
{
    internal class Solution : SolutionOrProject
    {
        // Using a singleton, even though it is a little incongrous with more
        // normal C++ style idioms
        private static Solution _staticInstance;

        /// <summary>
        /// Maps a linked file path to the projects that link it. It also serves as the lock object
        /// for all access to the map.
        /// </summary>
        private Dictionary<string, LinkedFileProjects> _hashLinkedFiles;

        public static Solution Instance
        {
            get
            {
                // Created lazily on first access. After Destroy the next access builds a new
                // instance with empty linked and excluded file lists.
                if (_staticInstance == null)
                {
                    _staticInstance = new Solution();
                }

                return _staticInstance;
            }
        }

        public static void Destroy()
        {
            _staticInstance = null;
        }

        private Solution()
        {
            // Paths are compared with the current culture and case ignored, so "C:\A.cs" and
            // "c:\a.cs" share one entry.
            _hashLinkedFiles = new Dictionary<string, LinkedFileProjects>(StringComparer.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Whether or not to remove all of the vault bindings when the
        /// solution is opened.
        /// </summary>
        public bool RemoveBindingsOnLoad;


        //--------------------------------------//
        // Excluded file handling

        private IList<string> _excludedFiles;

        /// <summary>
        /// Reports 0 until the first AddExcludedFile call creates the list.
        /// </summary>
        public int NumExcludedFiles
        {
            get
            {
                if (_excludedFiles == null)
                    return 0;
                return _excludedFiles.Count;
            }
        }

        /// <summary>
        /// Returns null until a file has been excluded, so callers must check for null.
        /// </summary>
        public IList<string> ExcludedFiles
        {
            get
            {
                return _excludedFiles;
            }
        }

        public void ClearAllLinkedFiles()
        {
            // Each inner project set is cleared before the outer map is emptied.
            lock (_hashLinkedFiles)
            {
                if (_hashLinkedFiles.Count > 0)
                {
                    foreach (KeyValuePair<string, LinkedFileProjects> pair in _hashLinkedFiles)
                    {
                        pair.Value.Clear();
                    }
                    _hashLinkedFiles.Clear();
                }
            }
        }

        /// <summary>
        ///    lock/unlock the linked file project list only if the caller
        ///    will be iterating through and making multiple changes to
        ///    the list.
        /// </summary>
        public void SetLockLinkedFileProjects(bool bSet)
        {
            // Each call with true must be matched by a call with false on the same thread.
            // Monitor.Exit throws if the thread does not hold the lock.
            if (bSet)
                Monitor.Enter(_hashLinkedFiles);
            else
                Monitor.Exit(_hashLinkedFiles);
        }

        public bool IsFileNameLinkedFileInAnyProject(string strFilename, bool bUseLocking)
        {
            bool isLF = false;
            if (!string.IsNullOrEmpty(strFilename))
            {
                // The unlocked path is for callers that already hold the lock through
                // SetLockLinkedFileProjects.
                if (!bUseLocking)
                    isLF = _hashLinkedFiles.ContainsKey(strFilename);
                else
                {
                    lock (_hashLinkedFiles)
                    {
                        isLF = _hashLinkedFiles.ContainsKey(strFilename);
                    }
                }
            }
            return isLF;
        }

        public void CheckForLinkedFileAndAdd(Project p, string strUCProjectRootDirPathSepTerm,  // uc for ucase - only used for lookup speed purposes but can be empty or null
                                      string strFileName, object ctx)
        {
            if (string.IsNullOrEmpty(strFileName) || p == null)
                return;

            // Only a result of 1 adds an entry. The -1 state lets the cheap prefix test skip the
            // slower GetLinkFileType call.
            int bIsLinkedFile = -1;     // -1 unknown
                                        // 0 false
                                        // 1 true

            // the projectrootdir needs to be ascii ucase with path separator terminated
            // to properly do the "starts with" test.
            if (!string.IsNullOrEmpty(strUCProjectRootDirPathSepTerm))
                if (strFileName.ToUpper().StartsWith(strUCProjectRootDirPathSepTerm))
                    bIsLinkedFile = 0;

            // Example: with root "C:\WORK\APP\", "c:\work\app\src\a.cs" upper-cases to a match and
            // is set to 0 without asking the project. "C:\Shared\b.cs" stays -1 and falls through
            // to GetLinkFileType.
            if (bIsLinkedFile == -1)
                bIsLinkedFile = (p.GetLinkFileType(strFileName) == Project.LinkFileType.Linked) ? 1 : 0;

            if (bIsLinkedFile == 1)
            {
                lock (_hashLinkedFiles)
                {
                    LinkedFileProjects lfp = null;
                    // The first project to link a file creates its entry. Later projects are added
                    // to that same entry.
                    if (!_hashLinkedFiles.TryGetValue(strFileName, out lfp))
                        _hashLinkedFiles.Add(strFileName, lfp = new LinkedFileProjects());

                    // AddProject ignores a GUID it already holds, so repeated enumeration of the
                    // same project does no harm.
                    lfp.AddProject(p);
                }
            }
        }

        /// <summary>
        /// Builds the upper-cased, separator-terminated project directory that the prefix test
        /// above needs. When the project has no file path it passes null, so every file is checked
        /// through GetLinkFileType.
        /// </summary>
        public void CheckForLinkedFileAndAdd(Project p, string strFileName)
        {
            if (p != null)
            {
                string strProjectFilePath = p.FilePath;
                string strPRootDirUcasePST = null;
                if (!string.IsNullOrEmpty(strProjectFilePath))
                {
                    string strPRootDirUcase = Path.GetDirectoryName(strProjectFilePath).ToUpper();
                    // Appends a separator only when it is missing. For a project at
                    // "C:\App.csproj" the directory is "C:\", which already ends with one.
                    if (strPRootDirUcase[strPRootDirUcase.Length - 1] != Path.DirectorySeparatorChar)
                        strPRootDirUcasePST = string.Format("{0}{1}", strPRootDirUcase, Path.DirectorySeparatorChar);
                    else
                        strPRootDirUcasePST = strPRootDirUcase;
                }

                CheckForLinkedFileAndAdd(p, strPRootDirUcasePST, strFileName, null);
            }
        }

        public void CheckForLinkedFileAndRemove(Project p, string strFileName)
        {
            if (p != null && !string.IsNullOrEmpty(strFileName))
            {
                lock (_hashLinkedFiles)
                {
                    LinkedFileProjects lfp = null;
                    if (_hashLinkedFiles.TryGetValue(strFileName, out lfp))
                    {
                        // RemoveProject returns -1 when this project was not listed for the file.
                        // Only a result of exactly 0 means no project links the file any more.
                        int num = lfp.RemoveProject(p);
                        if (num == 0)
                            _hashLinkedFiles.Remove(strFileName);
                    }
                }
            }
        }

        public void RemoveProjectLinkedFiles(Project p)
        {
            lock (_hashLinkedFiles)
            {
                // Keys are gathered first and removed after the loop, because removing from a
                // Dictionary while enumerating it throws.
                List<string> listRemove = new List<string>();
                foreach (KeyValuePair<string, LinkedFileProjects> pair in _hashLinkedFiles)
                {
                    // The project is removed from every file's set. Files that end up with no
                    // projects are dropped, and files where the project was absent return -1 and
                    // are kept.
                    int num = pair.Value.RemoveProject(p);
                    if (num == 0)
                        listRemove.Add(pair.Key);
                }
                if (listRemove.Count > 0)
                    foreach (string strFile in listRemove)
                        _hashLinkedFiles.Remove(strFile);
            }
        }

        /// <summary>
        /// Has the same signature as the four-argument overload, so it can be passed as a per-file
        /// callback during project file enumeration.
        /// </summary>
        public void EnumProjectFilesCallbackForLinkedFiles(Project p, string strUCProjectRootDirPathSepTerm,
                                                           string strFileName, object ctx)
        {
            CheckForLinkedFileAndAdd(p, strUCProjectRootDirPathSepTerm, strFileName, ctx);
        }



        /// <summary>
        /// Holds the set of projects, by GUID, that link one file. Only the keys are used; every
        /// stored value is true.
        /// </summary>
        private class LinkedFileProjects
        {
            public readonly Dictionary<Guid, bool> LinkedFileProjectFiles = new Dictionary<Guid, bool>();

            public void AddProject(Project p)
            {
                if (p != null)
                {
                    lock (LinkedFileProjectFiles)
                    {
                        bool b;
                        // Projects are identified by GUID, not by object, so a different Project
                        // wrapper for the same project matches the same key.
                        Guid g = p.GetIDGuid();
                        if (!LinkedFileProjectFiles.TryGetValue(g, out b))
                            LinkedFileProjectFiles.Add(g, true);
                    }
                }
            }
            public int RemoveProject(Guid g)
            {
                int num = -1;
                lock (LinkedFileProjectFiles)
                {
                    if (LinkedFileProjectFiles.ContainsKey(g))
                    {
                        LinkedFileProjectFiles.Remove(g);
                        // Returns the number of projects left after removal, which the callers
                        // test for 0.
                        num = LinkedFileProjectFiles.Count;
                    }
                }
                return num;
            }
            public int RemoveProject(Project p)
            {
                int num = -1;
                if (p != null)
                    num = RemoveProject(p.GetIDGuid());
                return num;
            }
            public void Clear()
            {
                lock (LinkedFileProjectFiles)
                {
                    if (LinkedFileProjectFiles.Count > 0)
                        LinkedFileProjectFiles.Clear();
                }
            }
        }

        /// <summary>
        /// Returns the IVsSolution2 for the active solution
        /// </summary>
        public IVsSolution2 Service
        {
            get
            {
                return (IVsSolution2)Package.GetGlobalService(typeof(SVsSolution));
            }
        }

        /// <summary>
        /// The solution service object is cast to IVsHierarchy and used as the solution's root
        /// node.
        /// </summary>
        public override IVsHierarchy Hierarchy
        {
            get
            {
                return (IVsHierarchy)Package.GetGlobalService(typeof(SVsSolution));
            }
        }

        public override string FilePath
        {
            get
            {
                // The path is cached in _filePath after the first successful query and not
                // refreshed while it is non-empty. GetSolutionInfo returns the solution directory,
                // the solution file and the user options file, and only the second is kept.
                if (String.IsNullOrEmpty(_filePath))
                {
                    string temp1, temp2;
                    ErrorHandler.ThrowOnFailure(this.Service.GetSolutionInfo(
                        out temp1, out _filePath, out temp2));
                }
                return _filePath;
            }
        }

        public bool IsHidden
        {
            get
            {
                bool ret;
                // The out value is returned as given, whether or not the property lookup succeeds.
                _property.Get(__VSPROPID2.VSPROPID_IsSolutionNodeHidden, out ret);
                return ret;
            }
        }

        public bool Exists
        {
            get
            {
                // FilePath throws when GetSolutionInfo fails. The catch turns that into false, the
                // same result as a blank path.
                try
                {
                    if (VaultLib.Misc.stringIsBlank(this.FilePath))
                        return false;
                }
                catch { return false; }
                return true;
            }
        }

        // Don't use Controlled Solutions directly if you don't have to,
        // use these methods (Solution.IsControlled, Solution.Controlled)
        // so that we can have a coherent idea of control when dealing with
        // solutions that only contain (controlled) web projects.
        /// <summary>
        /// Whether or not the solution is under source control
        /// </summary>
        public override bool IsControlled
        {
            get
            {
                // Answered by ControlledSolution and not by this object, so every check for
                // control goes through one place.
                return ControlledSolution.Exists;
            }
        }

        /// <summary>
        /// Returns the ControlledSolution instance for this solution, or
        /// null if there is none.
        /// </summary>
        public override ControlledSolutionOrProject Controlled
        {
            get
            {
                return ControlledSolution.Instance;
            }
        }

        public override string ToString()
        {
            return string.Format("Solution {0}", Name);
        }

        public override void SaveBindingInfo()
        {
            // The dirty flag is set before saving, so it is set even if the steps below fail.
            VaultVsipClient.Instance.SolutionSccDirty = true;

            try
            {
                // Check-out is optional and runs only when the user option asks for it. Any
                // failure, including a failed option lookup, is ignored and the save still goes
                // ahead.
                if (Vault.Instance.CI.UserOptions.GetBool("RequireCheckOut"))
                    VsipUtility.CheckoutFile(this.FilePath, "Removed binding information.");
            }
            catch (Exception) { }   // just in case.

            VsipUtility.MakeFileWritable(this.FilePath);
            // ForceSave writes the solution file even if Visual Studio does not think it is dirty.
            // SkipDocs leaves open documents unsaved.
            ErrorHandler.ThrowOnFailure(this.Service.SaveSolutionElement((uint)(__VSSLNSAVEOPTIONS.SLNSAVEOPT_ForceSave | __VSSLNSAVEOPTIONS.SLNSAVEOPT_SkipDocs), null, 0));
        }

        /// <summary>
        /// Reopens the solution, ignoring any unsaved changes.
        /// </summary>
        public void Reload()
        {
            Logger.Log.WriteLine("VSIP IDE", "Reloading solution: {0}", FilePath);
            // The flag is set before the open call so that handlers that run while the solution
            // reopens can tell this is a reload.
            VaultVsipClient.Instance.ReloadingSolution = true;
            // A failed reopen is logged rather than thrown.
            VsipUtility.LogErrorIfFailed(this.Service.OpenSolutionFile(
                (uint)__VSSLNOPENOPTIONS.SLNOPENOPT_Silent, FilePath));
        }

        /// <summary>
        /// Used by shell proj's IsProjectShell to check that the provided
        /// hierarchy is a top-level vault solution.
        /// </summary>
        public static bool IsSolutionHierarchy(IVsHierarchy hierarchy)
        {
            // A null hierarchy counts as the solution and returns true.
            if (hierarchy == null)
                return true;
            IVsSolution trySolution = hierarchy as IVsSolution;
            return (trySolution != null);
        }
        public Repository Repository
        {
            get
            {
                // The solution's own binding comes first. Otherwise the first controlled project's
                // repository is used, and null is returned when nothing is controlled.
                if (IsControlled)
                    return Controlled.Repository;
                else if (ControlledProject.Manager.ControlledProjects.Count > 0)
                    return ControlledProject.Manager.ControlledProjects[0].Repository;
                return null;
            }
        }
        public bool IsLive
        {
            get
            {
                Repository repos = Repository;
                // Live only when there is a repository and the client is logged into that
                // repository's GUID.
                return ((repos != null) && Vault.Instance.IsLoggedInto(repos.Guid));
            }
        }
        public static bool SilentSaveChanges()
        {
            IVsSolution solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
            if (solution == null)
            {
                Logger.Log.WriteLine_Urgent("Null Solution Service when trying to save changes.\n" +
                                            "{0}", new System.Diagnostics.StackTrace().ToString());
                VsShellUtilities.ShowMessageBox(VaultVsipClient.Instance,
                                                "Couldn't obtain solution service.",
                                                "Unable to Save Changes",
                                                OLEMSGICON.OLEMSGICON_WARNING,
                                                OLEMSGBUTTON.OLEMSGBUTTON_OK,
                                                OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
                return false;
            }

            // SaveIfDirty writes only elements that have unsaved changes, so calling this with
            // nothing to save still returns true.
            int hr = solution.SaveSolutionElement((uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_SaveIfDirty, null, 0);
            if (ErrorHandler.Failed(hr))
            {
                // The HRESULT is turned into an exception only to get a readable message for the
                // log and the warning box.
                Exception ex = Marshal.GetExceptionForHR(hr);
                Logger.Log.WriteLine_Urgent(ex);
                VsShellUtilities.ShowMessageBox(VaultVsipClient.Instance,
                                                ex.Message,
                                                "Unable to Save Changes",
                                                OLEMSGICON.OLEMSGICON_WARNING,
                                                OLEMSGBUTTON.OLEMSGBUTTON_OK,
                                                OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
                return false;
            }
            return true;
        }
        public static bool IsSolutionFile(string path)
        {
            // Checking Exists first keeps the FilePath lookup from throwing when no solution is
            // open. The comparison is done by VaultLib.FilePathUtil.AreEqual.
            return (Instance.Exists && VaultLib.FilePathUtil.AreEqual(path, Instance.FilePath));
        }
        /// <summary>
        /// Duplicates are kept and the method always returns true. A file added twice stays
        /// excluded until it has been removed twice.
        /// </summary>
        public bool AddExcludedFile(string excludedFile)
        {
            if (_excludedFiles == null)
                _excludedFiles = new List<string>();
            _excludedFiles.Add(excludedFile);
            return true;
        }
        /// <returns>true if the file is removed, false, otherwise</returns>
        public bool RemoveExcludedFile(string excludedFile)
        {
            if (_excludedFiles == null)
                return false;

            int count = _excludedFiles.Count;
            if (count < 1)
                return false;

            for (int i = 0; i < count; ++i)
            {
                // The match ignores case. Only the first match is removed, and the method returns
                // right away so the loop never runs over the shortened list.
                if (String.Compare(excludedFile, _excludedFiles[i], true) == 0)
                {
                    _excludedFiles.Remove(_excludedFiles[i]);
                    return true;
                }
            }
            return false;
        }
        public bool IsFileExcluded(string file)
        {
            if (_excludedFiles == null)
                return false;

            int count = _excludedFiles.Count;
            if (count < 1)
                return false;

            for (int i = 0; i < count; ++i)
            {
                // Uses the same case-insensitive comparison as RemoveExcludedFile, so a file
                // excluded as "A.cs" also matches "a.cs".
                if (String.Compare(file, _excludedFiles[i], true) == 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
