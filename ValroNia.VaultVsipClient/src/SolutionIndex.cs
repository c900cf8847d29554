using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;

namespace ValroNia.VaultVsipClient
{
    /// <summary>
    /// Indexes file path to VSITEMSELECTION.
    /// </summary>
    internal class SolutionIndex
    {
        public SolutionIndex()
        {
            // Keys compare without case, so paths differing only in letter case map to the same
            // node.
            _map = new Dictionary<string, VSITEMSELECTION>(StringComparer.CurrentCultureIgnoreCase);

            // The solution file is always the first entry, pointing at the solution node.
            _map.Add(Solution.Instance.FilePath, Solution.Instance.Node);
        }

        /// <param name="buildIndexNow">Builds the solution index immediately, for file and folder nodes.  
        /// This should not be called without first calling SolutionOrProject.BeginSolutionCommand() 
        /// to obtain the UI lock.  
        /// Since it calls Project.GetHierarchyItems() and Project.GetNodeFile(), which are 
        /// apartment threaded calls to VS, 
        /// and it would be slow for it to
        /// index everything and find it often times went unused, Project and SolutionOrProject.GetFileNode 
        /// indexes when
        /// required.
        /// BTW, it's likely much slower than indexing only
        /// projects who's files are actually examined, which is when SolutionOrProject.GetFileNode etc are called.</param>
        public SolutionIndex(bool buildIndexNow)
            : this()
        {
            // Both complete flags are set only after a full walk, so lookups then answer from the
            // map alone and never fall back to scanning projects.
            if (buildIndexNow)
            {
                foreach (IVsHierarchy hierarchy in SolutionOrProject.GetLoadedControllableProjectList())
                {
                    Project project = new Project(hierarchy);
                    if (project.HasProjectFile)
                    {
                        AddWithoutDuplicating(project.FilePath, hierarchy, VSDefines.VSITEMID_ROOT);
                    }
                    else if (project.IsWebSiteProject)
                    {
                        string webProjectFilePath = VaultLib.FilePathUtil.NormalizeFolderLeaveCase(project.DiskFolderPath);
                        AddWithoutDuplicating(webProjectFilePath, hierarchy, VSDefines.VSITEMID_ROOT);
                    }

                    IList<uint> itemIdList = project.GetHierarchyItems();

                    foreach (uint itemid in itemIdList)
                    {
                        string filePath;
                        filePath = project.GetNodeFile(itemid);
                        // Items with no file path are treated as folders; folder paths are
                        // normalized so they match the keys stored for folders.
                        if (String.IsNullOrEmpty(filePath))
                        {
                            filePath = VaultLib.FilePathUtil.NormalizeFolderLeaveCase(project.GetNodeFolder(itemid));
                        }

                        // Nodes with neither a file nor a folder path are not indexed.
                        if (!String.IsNullOrEmpty(filePath))
                        {
                            AddWithoutDuplicating(filePath, hierarchy, itemid);
                        }
                    }
                }

                _fileIndexComplete = true;
                _folderIndexComplete = true;
            }
        }

        public VSITEMSELECTION GetFileNode(string filePath)
        {
            VSITEMSELECTION vsItem = new VSITEMSELECTION();
            vsItem.pHier = null;
            vsItem.itemid = 0u;

            // A hit returns the stored entry; a miss after the index is complete returns the empty
            // selection (pHier null, itemid 0) that TryGetValue leaves in vsItem, so zero itemid
            // means not found.
            if (_map.TryGetValue(filePath, out vsItem) || _fileIndexComplete)
            {
                return vsItem;
            }

            foreach (IVsHierarchy hierarchy in SolutionOrProject.GetLoadedControllableProjectList())
            {
                Project project = new Project(hierarchy);
                // Passes this index so the project lookup can fill the map as it walks, which is
                // what makes later lookups hit the dictionary.
                vsItem = project.GetFileNode(filePath, this);
                if (vsItem.itemid != 0u)
                {
                    return vsItem;
                }
            }

            // Reached only when no loaded project knows the path, so every project has now been
            // walked; later misses return at once instead of scanning again.
            _fileIndexComplete = true;
            return vsItem;
        }

        public VSITEMSELECTION GetFolderNode(string folderPath)
        {
            VSITEMSELECTION vsItem = new VSITEMSELECTION();
            vsItem.pHier = null;
            vsItem.itemid = 0u;

            if (_map.TryGetValue(folderPath, out vsItem) || _folderIndexComplete)
            {
                return vsItem;
            }

            foreach (IVsHierarchy hierarchy in SolutionOrProject.GetLoadedControllableProjectList())
            {
                Project project = new Project(hierarchy);
                // A web site project has no project file, so its root node stands for its disk
                // folder and is matched by path rather than through the hierarchy walk.
                if (project.IsWebSiteProject && VaultLib.FilePathUtil.AreEqual(project.DiskFolderPath, folderPath))
                {
                    vsItem.pHier = project.Hierarchy;
                    vsItem.itemid = VSDefines.VSITEMID_ROOT;
                    return vsItem;
                }

                vsItem = project.GetFolderNode(folderPath, this);
                if (vsItem.itemid != 0u)
                {
                    return vsItem;
                }
            }

            _folderIndexComplete = true;
            return vsItem;
        }

        /// <summary>
        /// Gets files or folders in the solution/project framework.
        /// </summary>
        /// <param name="diskPath">File or folder path</param>
        /// <param name="isFolder">Was a file or a folder.</param>
        public VSITEMSELECTION GetFileOrFolderNode(string diskPath, out bool isFolder)
        {
            isFolder = false;
            // Files are tried before folders, so a path stored as a file is never reported as a
            // folder.
            VSITEMSELECTION vsItem = GetFileNode(diskPath);
            if (vsItem.itemid == 0u)
            {
                vsItem = GetFolderNode(diskPath);

                if (vsItem.itemid != 0u)
                {
                    isFolder = true;
                }
            }

            return vsItem;
        }


        /// <summary>
        /// Adds an item to the map, unless its path is already present.
        /// </summary>
        /// <param name="filePath">File or folder path of the itemKey.</param>
        /// <param name="hierarchy">Hierarchy containing the item.</param>
        /// <param name="itemid">File or folder's itemid.</param>
        /// <returns>True if item was added.  False if item already existed in the list.</returns>
        public bool AddWithoutDuplicating(string filePath, IVsHierarchy hierarchy, uint itemid)
        {
            VSITEMSELECTION vsItem = new VSITEMSELECTION();
            vsItem.pHier = hierarchy;
            vsItem.itemid = itemid;
            try
            {
                // Dictionary.Add throws ArgumentException on a duplicate key; the first node
                // stored for a path is kept.
                _map.Add(filePath, vsItem);
            }
            catch (ArgumentException)
            {
                //  Item already exists.
                return false;
            }

            return true;
        }

        readonly Dictionary<string, VSITEMSELECTION> _map;

        bool _fileIndexComplete;
        bool _folderIndexComplete;
    }
}
