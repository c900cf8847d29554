using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using CALPOLESTR = Microsoft.VisualStudio.OLE.Interop.CALPOLESTR;
using CADWORD = Microsoft.VisualStudio.OLE.Interop.CADWORD;

namespace ValroNia.VaultVsipClient
{
    /// <summary>
    /// One project of the open solution, seen through its hierarchy: its file, its items (files
    /// and folders by item id), its place among the solution's hierarchies, and whether it can be
    /// put under source control. The wrapper holds no state of its own beyond the hierarchy, so
    /// a new one can be made for a hierarchy at any time.
    /// </summary>
    internal class Project : SolutionOrProject
    {
        /// <summary>
        /// How a file belongs to a project: inside the project's folder (NotLinked), added as a
        /// link to a file elsewhere (Linked), or not in the project at all (NotInProject).
        /// </summary>
        public enum LinkFileType
        {
            NotInProject,
            NotLinked,
            Linked
        }

        private readonly IVsHierarchy _hierarchy;
        private IVsHierarchy _uiThreadHierarchy;

        public Project(IVsHierarchy hierarchy)
        {
            _hierarchy = hierarchy;
        }

        /// <summary>
        /// A project for a hierarchy obtained on the UI thread, which may then be used from any
        /// thread as the project's identity (for example as a dictionary key).
        /// </summary>
        public static Project CreateWithUIThreadHierarchy(IVsHierarchy uiThreadHierarchy)
        {
            Project p = new Project(uiThreadHierarchy);
            p._uiThreadHierarchy = uiThreadHierarchy;
            return p;
        }

        /// <summary>
        /// The project whose project file (or web site folder) is diskPath among the loaded
        /// controllable projects; null when there is none.
        /// </summary>
        public static Project GetByName(string diskPath)
        {
            if (VaultLib.Misc.stringIsBlank(diskPath))
                return null;
            foreach (IVsHierarchy h in GetLoadedControllableProjectList())
            {
                Project p = new Project(h);
                if (VaultLib.FilePathUtil.AreEqual(p.FilePath, diskPath))
                    return p;
            }
            return null;
        }

        /// <summary>
        /// Unloads and loads again the project whose file is diskPath, so that the shell reads the
        /// file as it now is on disk. Does nothing when no loaded project has that file.
        /// </summary>
        public static void ReOpen(string diskPath)
        {
            Project p = GetByName(diskPath);
            IVsSolution4 solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution4;
            if (p == null || solution == null)
                return;

            Guid projectGuid = p.GetIDGuid();
            Logger.Log.WriteLine("VSIP IDE", "Reloading project: {0}", diskPath);
            if (!VsipUtility.LogErrorIfFailed(solution.UnloadProject(ref projectGuid, (uint)_VSProjectUnloadStatus.UNLOADSTATUS_UnloadedByUser), "Unloading project {0}", diskPath))
                VsipUtility.LogErrorIfFailed(solution.ReloadProject(ref projectGuid), "Reloading project {0}", diskPath);
        }

        #region SolutionOrProject

        public override IVsHierarchy Hierarchy
        {
            get { return _hierarchy; }
        }

        /// <summary>
        /// The project file (for a web site project, its folder); null when the project gives
        /// none. The value is kept until InvalidateFilePath.
        /// </summary>
        public override string FilePath
        {
            get
            {
                if (_filePath == null && _hierarchy != null)
                {
                    string path = null;
                    IVsProject vsProject = _hierarchy as IVsProject;
                    if (vsProject == null || ErrorHandler.Failed(vsProject.GetMkDocument(VSConstants.VSITEMID_ROOT, out path)))
                    {
                        if (ErrorHandler.Failed(_hierarchy.GetCanonicalName(VSConstants.VSITEMID_ROOT, out path)))
                            path = null;
                    }
                    _filePath = VaultLib.Misc.stringIsBlank(path) ? null : path;
                }
                return _filePath;
            }
        }

        public override bool IsControlled
        {
            get { return ControlledProject.Manager.IsControlled(_hierarchy); }
        }

        /// <summary>
        /// The project's source control state, or null when it is not controlled.
        /// </summary>
        public override ControlledSolutionOrProject Controlled
        {
            get { return ControlledProject.Manager.Get(_hierarchy); }
        }

        /// <summary>
        /// Writes the project file, whose binding information has changed, checking it out first
        /// when the repository requires it; a failed check-out still lets the file be written.
        /// </summary>
        public override void SaveBindingInfo()
        {
            string path = this.FilePath;
            if (this.HasProjectFile)
            {
                try
                {
                    if (Vault.Instance.CI.UserOptions.GetBool("RequireCheckOut"))
                        VsipUtility.CheckoutFile(path, "Changed binding information.");
                }
                catch (Exception) { }

                VsipUtility.MakeFileWritable(path);
            }
            IVsSolution solution = (IVsSolution)Package.GetGlobalService(typeof(SVsSolution));
            ErrorHandler.ThrowOnFailure(solution.SaveSolutionElement((uint)(__VSSLNSAVEOPTIONS.SLNSAVEOPT_ForceSave | __VSSLNSAVEOPTIONS.SLNSAVEOPT_SkipDocs), _hierarchy, 0));
        }

        public override string ToString()
        {
            return string.Format("Project {0}", Name);
        }

        /// <summary>
        /// Forgets what the wrapper has read of the project (its file path) and has the project
        /// redraw its source control glyphs, after its files changed on disk.
        /// </summary>
        public void Refresh()
        {
            InvalidateFilePath();
            IVsSccProject2 sccProject = _hierarchy as IVsSccProject2;
            if (sccProject != null)
                VsipUtility.LogErrorIfFailed(sccProject.SccGlyphChanged(0, null, null, null));
        }

        #endregion

        #region Kind of project

        /// <summary>
        /// The hierarchy to use as the project's identity: the one it was created with by
        /// CreateWithUIThreadHierarchy, or on the UI thread the project's own hierarchy; null
        /// on another thread when the project was not created for the UI thread.
        /// </summary>
        public IVsHierarchy UIThreadHierarchy
        {
            get
            {
                if (_uiThreadHierarchy == null && VsipUtility.IsUIThread())
                    _uiThreadHierarchy = _hierarchy;
                return _uiThreadHierarchy;
            }
        }

        /// <summary>
        /// The project's type guid (for example the web site or solution folder guid).
        /// </summary>
        public Guid TypeGuid
        {
            get
            {
                Guid g;
                _property.GetProjectGuid(VSConstants.VSITEMID_ROOT, __VSHPROPID.VSHPROPID_TypeGuid, out g);
                return g;
            }
        }

        public bool IsWebSiteProject
        {
            get { return TypeGuid == WEBSITE_PROJECTGUID; }
        }

        public bool IsSolutionFolderProject
        {
            get { return TypeGuid == SOLUTIONFOLDER_PROJECTGUID; }
        }

        /// <summary>
        /// True when the project is kept in a project file on disk (a web site project is a
        /// folder instead).
        /// </summary>
        public bool HasProjectFile
        {
            get
            {
                string path = this.FilePath;
                return !VaultLib.Misc.stringIsBlank(path) && File.Exists(path);
            }
        }

        /// <summary>
        /// The project's id in the solution (VSHPROPID_ProjectIDGuid).
        /// </summary>
        public Guid GetIDGuid()
        {
            Guid g;
            VsipUtility.LogErrorIfFailed(_property.GetProjectGuid(VSConstants.VSITEMID_ROOT, __VSHPROPID.VSHPROPID_ProjectIDGuid, out g));
            return g;
        }

        /// <summary>
        /// Whether the project can be put under source control: it has a project file or is a
        /// web site, takes part in source control (IVsSccProject2), and is neither a solution
        /// folder nor the shell's shared MSBuild files project.
        /// </summary>
        public bool IsControllable()
        {
            if (_hierarchy == null || VaultLib.Misc.stringIsBlank(this.FilePath))
                return false;
            if (IsSolutionFolderProject || TypeGuid == SHAREDMSBUILDFILES_PROJECTGUID
                || string.Equals(Name, SHAREDMSBUILDFILES_PROJECTNAME, StringComparison.OrdinalIgnoreCase))
                return false;
            return IsWebSiteProject || _hierarchy is IVsSccProject2;
        }

        #endregion

        #region Place among the solution's hierarchies

        /// <summary>
        /// The hierarchy holding this project: the solution, or a solution folder.
        /// </summary>
        public IVsHierarchy ParentHierarchy
        {
            get
            {
                IVsHierarchy parent;
                _property.Get(VSConstants.VSITEMID_ROOT, __VSHPROPID.VSHPROPID_ParentHierarchy, out parent);
                return parent;
            }
        }

        /// <summary>
        /// The item id that stands for this project inside its parent hierarchy (the project's
        /// node there); itemid is the project's own item asked about, normally its root.
        /// </summary>
        public uint GetParentHierarchyItemId(uint itemid)
        {
            uint parentItemId;
            if (ErrorHandler.Failed(_property.Get(itemid, __VSHPROPID.VSHPROPID_ParentHierarchyItemid, out parentItemId)))
                return VSConstants.VSITEMID_NIL;
            return parentItemId;
        }

        /// <summary>
        /// The parent item of itemid in this hierarchy; VSITEMID_NIL for the root or when the
        /// project does not tell.
        /// </summary>
        public uint GetParentItemID(uint itemid)
        {
            uint parent;
            if (ErrorHandler.Failed(_property.Get(itemid, __VSHPROPID.VSHPROPID_Parent, out parent)))
                return VSConstants.VSITEMID_NIL;
            return parent;
        }

        #endregion

        #region Items

        /// <summary>
        /// Every item below the root, depth first (the root itself is not included).
        /// </summary>
        public IList<uint> GetHierarchyItems()
        {
            List<uint> items = new List<uint>();
            AddChildItems(VSConstants.VSITEMID_ROOT, items);
            return items;
        }

        private void AddChildItems(uint itemid, List<uint> items)
        {
            for (uint child = GetFirstChild(itemid); child != VSConstants.VSITEMID_NIL; child = GetNextSibling(child))
            {
                items.Add(child);
                AddChildItems(child, items);
            }
        }

        private uint GetFirstChild(uint itemid)
        {
            uint child;
            if (ErrorHandler.Failed(_property.Get(itemid, __VSHPROPID.VSHPROPID_FirstChild, out child)))
                return VSConstants.VSITEMID_NIL;
            return child;
        }

        private uint GetNextSibling(uint itemid)
        {
            uint sibling;
            if (ErrorHandler.Failed(_property.Get(itemid, __VSHPROPID.VSHPROPID_NextSibling, out sibling)))
                return VSConstants.VSITEMID_NIL;
            return sibling;
        }

        /// <summary>
        /// True when the item is a folder of the project (physical or virtual).
        /// </summary>
        private bool IsFolderItem(uint itemid, string mkDocument)
        {
            Guid itemType;
            if (ErrorHandler.Succeeded(_property.GetProjectGuid(itemid, __VSHPROPID.VSHPROPID_TypeGuid, out itemType)) && itemType != Guid.Empty)
                return itemType == VSConstants.GUID_ItemType_PhysicalFolder || itemType == VSConstants.GUID_ItemType_VirtualFolder;
            // Project types that give no item type name their folders with a trailing separator.
            return mkDocument != null && (mkDocument.EndsWith("\\") || mkDocument.EndsWith("/"));
        }

        private string GetMkDocument(uint itemid)
        {
            string path = null;
            IVsProject vsProject = _hierarchy as IVsProject;
            if (vsProject == null || ErrorHandler.Failed(vsProject.GetMkDocument(itemid, out path)))
                return null;
            return VaultLib.Misc.stringIsBlank(path) ? null : path;
        }

        /// <summary>
        /// The disk file of a file item; null for folders and for items that are not files.
        /// </summary>
        public string GetNodeFile(uint itemid)
        {
            if (itemid == VSConstants.VSITEMID_ROOT)
                return this.HasProjectFile ? this.FilePath : null;
            string path = GetMkDocument(itemid);
            if (path == null || IsFolderItem(itemid, path) || !Path.IsPathRooted(path))
                return null;
            return path;
        }

        /// <summary>
        /// The disk folder of a folder item (the project's folder for the root); null for
        /// files.
        /// </summary>
        public string GetNodeFolder(uint itemid)
        {
            if (itemid == VSConstants.VSITEMID_ROOT)
                return this.DiskFolderPath;
            string path = GetMkDocument(itemid);
            if (path == null || !IsFolderItem(itemid, path) || !Path.IsPathRooted(path))
                return null;
            return VaultLib.FilePathUtil.NormalizeFolderLeaveCase(path);
        }

        /// <summary>
        /// The item of this project for the disk file diskPath; item id 0 when the project does
        /// not hold the file.
        /// </summary>
        public new VSITEMSELECTION GetFileNode(string diskPath)
        {
            VSITEMSELECTION node = new VSITEMSELECTION();
            node.pHier = null;
            node.itemid = 0u;

            IVsProject vsProject = _hierarchy as IVsProject;
            if (vsProject == null || VaultLib.Misc.stringIsBlank(diskPath))
                return node;

            int found;
            uint itemid;
            VSDOCUMENTPRIORITY[] priority = new VSDOCUMENTPRIORITY[1];
            if (ErrorHandler.Succeeded(vsProject.IsDocumentInProject(diskPath, out found, priority, out itemid))
                && found != 0 && itemid != VSConstants.VSITEMID_NIL)
            {
                node.pHier = _hierarchy;
                node.itemid = itemid;
            }
            return node;
        }

        /// <summary>
        /// As GetFileNode, and every file and folder of the project met on the way is added to
        /// index, so that later look-ups are answered from the index.
        /// </summary>
        public VSITEMSELECTION GetFileNode(string diskPath, SolutionIndex index)
        {
            return FindInItems(diskPath, false, index);
        }

        /// <summary>
        /// The folder item of this project for the disk folder diskPath; item id 0 when the
        /// project has no such folder.
        /// </summary>
        public new VSITEMSELECTION GetFolderNode(string diskPath)
        {
            return FindInItems(diskPath, true, null);
        }

        /// <summary>
        /// As GetFolderNode, filling index on the way (see GetFileNode).
        /// </summary>
        public VSITEMSELECTION GetFolderNode(string diskPath, SolutionIndex index)
        {
            return FindInItems(diskPath, true, index);
        }

        private VSITEMSELECTION FindInItems(string diskPath, bool folder, SolutionIndex index)
        {
            VSITEMSELECTION node = new VSITEMSELECTION();
            node.pHier = null;
            node.itemid = 0u;

            foreach (uint itemid in GetHierarchyItems())
            {
                string file = GetNodeFile(itemid);
                string path = file != null ? file : GetNodeFolder(itemid);
                if (path == null)
                    continue;
                if (index != null)
                    index.AddWithoutDuplicating(path, _hierarchy, itemid);
                if (node.itemid == 0u && (file == null) == folder && VaultLib.FilePathUtil.AreEqual(path, diskPath))
                {
                    node.pHier = _hierarchy;
                    node.itemid = itemid;
                    // Without an index to fill there is no need to walk on.
                    if (index == null)
                        break;
                }
            }
            return node;
        }

        /// <summary>
        /// True when the item has items below it (for example a form with its designer file);
        /// childNodes are those items, depth first.
        /// </summary>
        public bool NodeIsParent(uint itemid, out List<uint> childNodes)
        {
            childNodes = new List<uint>();
            AddChildItems(itemid, childNodes);
            return childNodes.Count > 0;
        }

        /// <summary>
        /// True when the item hangs below another file rather than a folder or the project
        /// (a dependent file such as Form1.Designer.cs); parentItemId is the item above it in
        /// any case.
        /// </summary>
        public bool FileNodeIsChild(uint itemid, out uint parentItemId)
        {
            parentItemId = GetParentItemID(itemid);
            if (parentItemId == VSConstants.VSITEMID_NIL || parentItemId == VSConstants.VSITEMID_ROOT)
                return false;
            return GetNodeFile(parentItemId) != null;
        }

        /// <summary>
        /// The disk files of the whole project: the project file and the files of every item.
        /// With includeSpecialFiles the files the project keeps beside an item (for example a
        /// form's resources) are included too.
        /// </summary>
        public IList<string> GetFiles(bool includeSpecialFiles)
        {
            List<string> files = new List<string>();
            files.AddRange(GetFiles(VSConstants.VSITEMID_ROOT, includeSpecialFiles));
            foreach (uint itemid in GetHierarchyItems())
            {
                foreach (string file in GetFiles(itemid, includeSpecialFiles))
                {
                    if (!files.Contains(file))
                        files.Add(file);
                }
            }
            return files;
        }

        /// <summary>
        /// The disk files of one item, as the project gives them to source control
        /// (IVsSccProject2.GetSccFiles), or the item's own file when the project does not take
        /// part in source control.
        /// </summary>
        public IList<string> GetFiles(uint itemid, bool includeSpecialFiles)
        {
            List<string> files = new List<string>();
            IVsSccProject2 sccProject = _hierarchy as IVsSccProject2;
            if (sccProject != null)
            {
                CALPOLESTR[] pathStrings = new CALPOLESTR[1];
                CADWORD[] flags = new CADWORD[1];
                if (ErrorHandler.Succeeded(sccProject.GetSccFiles(itemid, pathStrings, flags)))
                {
                    string[] paths = GetStrings(pathStrings[0]);
                    int[] flagValues = GetInts(flags[0]);
                    for (int i = 0; i < paths.Length; i++)
                    {
                        AddRootedFile(files, paths[i]);
                        if (includeSpecialFiles && i < flagValues.Length && (flagValues[i] & (int)tagVsSccFilesFlags.SFF_HasSpecialFiles) != 0)
                        {
                            CALPOLESTR[] specialStrings = new CALPOLESTR[1];
                            CADWORD[] specialFlags = new CADWORD[1];
                            if (ErrorHandler.Succeeded(sccProject.GetSccSpecialFiles(itemid, paths[i], specialStrings, specialFlags)))
                            {
                                foreach (string special in GetStrings(specialStrings[0]))
                                    AddRootedFile(files, special);
                                GetInts(specialFlags[0]);
                            }
                        }
                    }
                    return files;
                }
            }

            string file = GetNodeFile(itemid);
            if (file != null)
                files.Add(file);
            return files;
        }

        private static void AddRootedFile(List<string> files, string path)
        {
            if (!VaultLib.Misc.stringIsBlank(path) && Path.IsPathRooted(path) && !files.Contains(path))
                files.Add(path);
        }

        /// <summary>
        /// The strings of a counted array the project allocated, freeing its memory.
        /// </summary>
        private static string[] GetStrings(CALPOLESTR array)
        {
            string[] strings = new string[array.cElems];
            for (int i = 0; i < array.cElems; i++)
            {
                IntPtr p = Marshal.ReadIntPtr(array.pElems, i * IntPtr.Size);
                strings[i] = Marshal.PtrToStringUni(p);
                Marshal.FreeCoTaskMem(p);
            }
            if (array.pElems != IntPtr.Zero)
                Marshal.FreeCoTaskMem(array.pElems);
            return strings;
        }

        private static int[] GetInts(CADWORD array)
        {
            int[] values = new int[array.cElems];
            if (array.cElems > 0)
                Marshal.Copy(array.pElems, values, 0, (int)array.cElems);
            if (array.pElems != IntPtr.Zero)
                Marshal.FreeCoTaskMem(array.pElems);
            return values;
        }

        /// <summary>
        /// How fileName belongs to the project. A file inside the project's folder is NotLinked
        /// without asking the project; otherwise the project is asked whether it holds the file,
        /// and a file it holds from elsewhere is Linked.
        /// </summary>
        public LinkFileType GetLinkFileType(string fileName)
        {
            string folder = this.DiskFolderPath;
            if (folder != null && VaultLib.FilePathUtil.IsAncestorOf(folder, fileName))
                return LinkFileType.NotLinked;
            return GetFileNode(fileName).itemid != 0u ? LinkFileType.Linked : LinkFileType.NotInProject;
        }

        /// <summary>
        /// Moves a file item back under another item of the project (the folder it came from),
        /// as undoing a move does: the item is removed from the project and the file at
        /// oldSourcePath is added under newParentItemId.
        /// </summary>
        public void MoveFileNode(uint itemid, uint newParentItemId, string oldSourcePath)
        {
            IVsProject2 vsProject2 = _hierarchy as IVsProject2;
            IVsProject vsProject = _hierarchy as IVsProject;
            if (vsProject2 == null || vsProject == null)
                throw new InvalidOperationException(string.Format("{0} cannot move its items.", this));

            int removed;
            ErrorHandler.ThrowOnFailure(vsProject2.RemoveItem(0, itemid, out removed));

            VSADDRESULT[] result = new VSADDRESULT[1];
            ErrorHandler.ThrowOnFailure(vsProject.AddItem(newParentItemId, VSADDITEMOPERATION.VSADDITEMOP_OPENFILE,
                Path.GetFileName(oldSourcePath), 1, new string[] { oldSourcePath }, IntPtr.Zero, result));
        }

        /// <summary>
        /// Moves a folder item back to where it came from, as undoing a folder move does: the
        /// folder item at oldDestPath leaves the project (its files stay on disk) and the folder
        /// at oldSourcePath, with what it holds, comes in under the item of its parent folder (the
        /// project root when that folder has no item).
        /// </summary>
        public void MoveFolderNode(uint itemid, string oldDestPath, string oldSourcePath)
        {
            EnvDTE.ProjectItem folderItem = GetExtObject(itemid) as EnvDTE.ProjectItem;
            if (folderItem == null)
                throw new InvalidOperationException(string.Format("{0} cannot move its folder {1}.", this, oldDestPath));

            EnvDTE.ProjectItems parentItems = null;
            VSITEMSELECTION parent = GetFolderNode(Path.GetDirectoryName(oldSourcePath.TrimEnd('\\', '/')));
            if (parent.itemid != 0u && parent.itemid != VSConstants.VSITEMID_ROOT)
            {
                EnvDTE.ProjectItem parentItem = GetExtObject(parent.itemid) as EnvDTE.ProjectItem;
                if (parentItem != null)
                    parentItems = parentItem.ProjectItems;
            }
            if (parentItems == null)
            {
                EnvDTE.Project dteProject = GetExtObject(VSConstants.VSITEMID_ROOT) as EnvDTE.Project;
                if (dteProject == null)
                    throw new InvalidOperationException(string.Format("{0} cannot move its folder {1}.", this, oldDestPath));
                parentItems = dteProject.ProjectItems;
            }

            Logger.Log.WriteLine("VSIP IDE", "Moving folder node {0} back to {1}", oldDestPath, oldSourcePath);
            folderItem.Remove();
            parentItems.AddFromDirectory(oldSourcePath);
        }

        /// <summary>
        /// The automation object of an item of the project (the project itself for the root).
        /// </summary>
        private object GetExtObject(uint itemid)
        {
            object extObject;
            if (ErrorHandler.Failed(_hierarchy.GetProperty(itemid, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject)))
                return null;
            return extObject;
        }

        #endregion
    }
}
