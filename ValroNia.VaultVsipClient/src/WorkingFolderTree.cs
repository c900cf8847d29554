/*
 * Builds an in-memory tree of the disk folders that hold the open solution, its controllable
 * projects and any added files, with one root per volume, and uses it to relate those folders to
 * Vault repository paths and working folders. The constructor indexes each loaded project and then
 * the solution through AddPathToTree. That method walks or extends the first-child/next-sibling
 * chain one folder part at a time and gives the final folder node a solution, project or combined
 * type. Two fields must stay in step with the tree: the solution node reference and a map from
 * each project hierarchy to its node. AddHierarchyNodeToIndex and UpdateIndexForReplacedNode
 * maintain them whenever a node is inserted or replaced. GetDeepestCommonAncestors is recomputed
 * on each call and drives the add-solution flags, the tree from GetSolutionTree and the relative
 * paths from GetNodesDeepestCommonAncestor, while SetWorkingFoldersForAddSolution checks that tree
 * against existing assignments before setting any.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Collections.Specialized;
using Microsoft.VisualStudio.Shell.Interop;
using VaultLib;
using ValroNia.VaultVsipClient.BasicTree;

namespace ValroNia.VaultVsipClient
{
    /// <summary>
    /// Each node stands for one disk folder. A typed node marks the folder that contains a solution
    /// or project file, and plain nodes cover every other folder on the way down from the volume
    /// root.
    /// </summary>
    internal class WorkingFolderTree
    {

        #region Private data members
        /// <summary>
        /// Holds one root node per volume, keyed by the normalized path root of the added path. A
        /// root's part is the first segment of the folder path, such as the drive part or, for a
        /// UNC path, the server name. AddPathToTree creates the dictionary lazily, so it is null
        /// until the first path is added.
        /// </summary>
        private HybridDictionary _volumeTrees;
        /// <summary>
        /// Holds the folder node of the solution: a SolutionNode, or a SolutionAndProjectNode when
        /// a project shares the solution's folder. Only AddHierarchyNodeToIndex assigns it.
        /// </summary>
        private SolutionOrProjectNode _solutionFolderNode;
        /// <summary>
        /// Maps each project's UI-thread hierarchy to the node of the folder that holds its project
        /// file. Values are not unique, because several hierarchies map to one node when their
        /// project files sit in the same folder.
        /// </summary>
        private Dictionary<IVsHierarchy, SolutionOrProjectNode> _projectNodes;

        #endregion Private data members

        #region Constructor

        public WorkingFolderTree()
        {
            Logger.Log.WriteLine("VSIP IDE", "Creating WorkingFolderTree.");
            // Paired with the Unindent in the finally block, so later log lines keep their level
            // even if building the tree throws.
            Logger.Log.Indent();

            try
            {
                //We can't create a Project object here - it calls into this constructor and if I try to create a project object now
                // that will cause recursion.
                List<IVsHierarchy> projects = SolutionOrProject.GetLoadedControllableProjectList();
                _projectNodes = new Dictionary<IVsHierarchy, SolutionOrProjectNode>(projects.Count);

                foreach (IVsHierarchy hierarchy in projects)
                {
                    // Each hierarchy is wrapped so that AddProject can read the project's file
                    // path and its UI-thread hierarchy.
                    Project project = new Project(hierarchy);
                    this.AddProject(project);
                }

                // The counts match even when two projects share a folder. In that case
                // AddPathToTree indexes the second hierarchy against the existing ProjectNode
                // rather than creating another node.
                VsipUtility.Assert(_projectNodes.Count == projects.Count, "Project node count mismatch");
                // If the solution's folder already holds a ProjectNode, AddPathToTree swaps it for
                // a SolutionAndProjectNode. It then re-points every hierarchy that indexed the old
                // node.
                this.AddSolution(Solution.Instance.FilePath);

                this.SetDefaults();

                // Writes the tree only when the log class is enabled; otherwise this call does
                // nothing.
                this.OutputTreeToLog();
            }
            finally
            {
                Logger.Log.Unindent();
            }
        }

        #endregion Constructor

        private void SetDefaults()
        {
            // Checks that AddSolution left a solution node behind. Nothing else is defaulted here.
            VsipUtility.Assert(!(this.SolutionFolderNode == null), "Expected non-null solution folder node");
            return;
        }

        /// <summary>
        /// The ISolutionNode for this solution.  This could be null if there is no 
        /// control-able solution
        /// </summary>
        public SolutionOrProjectNode SolutionFolderNode
        {
            // The value is null until AddHierarchyNodeToIndex indexes a SolutionNode or
            // SolutionAndProjectNode.
            get
            {
                return _solutionFolderNode;
            }
        }

        public SolutionOrProjectNode GetProjectFolderNode(IVsHierarchy uiThreadHierarchy)
        {
            // The dictionary indexer throws KeyNotFoundException for a hierarchy that was never
            // added. Projects in the same folder all return the same shared node.
            return _projectNodes[uiThreadHierarchy];
        }

        public bool SolutionIsDeepestCommonAncestor
        {
            get
            {
                // The result is true when any volume's deepest common ancestor is a solution-type
                // node. Reaching that node along a single-child chain means everything else on
                // that volume lies beneath the solution folder. There is one entry per volume, so
                // a second drive does not change the answer for the solution's drive.
                List<WorkingFolderTreeNode> deepest = this.GetDeepestCommonAncestors();
                foreach(WorkingFolderTreeNode node in deepest)
                {
                    if(node is ISolutionNode)
                        return true;
                }

                return false;
            }
        }

        public bool PreservePathsMatters
        {
            get
            {
                List<WorkingFolderTreeNode> deepest = this.GetDeepestCommonAncestors();
                // An empty tree gives nothing to preserve.
                if (deepest == null || deepest.Count == 0)
                {
                    return false;
                }

                // A single solution ancestor means every folder is already under the solution. Any
                // other case means not every folder sits beneath the solution folder: a single
                // non-solution ancestor, or ancestors on two or more volumes.
                if (deepest.Count == 1 && deepest[0] is ISolutionNode)
                {
                    return false;
                }

                return true;
            }
        }

        public bool WarnOnAdd
        {
            get
            {
                // Applies the same rule as PreservePathsMatters. A warning is due only when the
                // folders don't all lie under a single solution-type ancestor.
                List<WorkingFolderTreeNode> deepest = this.GetDeepestCommonAncestors();
                if (deepest == null || deepest.Count == 0)
                {
                    return false;
                }

                if (deepest.Count == 1 && deepest[0] is ISolutionNode)
                {
                    return false;
                }

                return true;
            }
        }

        #region Solution tree building

        /// <summary>
        /// Builds the tree used to add the solution. It starts at the common ancestor when that is
        /// the solution, or when relative disk paths are to be kept and one ancestor exists.
        /// Otherwise it starts at the solution and grafts outside projects beneath it. With several
        /// volumes and preserved paths, it roots at the ancestor above the solution and attaches
        /// the other volumes' ancestors as children.
        /// </summary>
        public AddSolutionTreeNode GetSolutionTree(bool preserveRelativeDiskPaths)
        {
            List<WorkingFolderTreeNode> deepest = this.GetDeepestCommonAncestors();
            if (deepest == null || deepest.Count == 0)
            {
                // Null or empty means no path was ever added to any volume.
                throw new WorkingFolderTreeException("Can't get common ancestor trees: Working folder map is empty.");
            }

            List<WorkingFolderTreeNode> projectNodes;
            AddSolutionTreeNode solutionTree;
            // One entry means every folder is on a single volume. More than one means the tree
            // spans volumes.
            if (deepest.Count == 1)
            {
                //There is one common ancestor.
                if (deepest[0] is ISolutionNode || preserveRelativeDiskPaths)
                {
                    // Starting at the common ancestor keeps each project's place relative to the
                    // others, since every indexed node is already beneath it.
                    return AddSolutionTreeNode.BuildFromWorkingFolderTree(deepest[0], true, null);
                }

                //We have to account for a special case here: imagine that the working folders don't overlap appropriately.  The
                // standard build-the-solution-tree code would fail in that case.  To account for this, we build a new tree here, 
                // place the starting node in the appropriate position in the new tree, then "slap" it into place when we're done.
                solutionTree = AddSolutionTreeNode.BuildFromWorkingFolderTree(this.SolutionFolderNode, true, null);
                projectNodes = GetAllProjectNodes();
                foreach (WorkingFolderTreeNode projectNode in projectNodes)
                {
                    if (!NodeIsDescendantOfProjectOrSolution(projectNode))
                    {
                        solutionTree.InsertChild(AddSolutionTreeNode.BuildFromWorkingFolderTree(projectNode, true, solutionTree));
                    }
                }

                return solutionTree;
            }
            else
            {
                // Walks up from the solution node to find which per-volume ancestor lies above it.
                // The tree is rooted at that ancestor when paths are preserved.
                WorkingFolderTreeNode deepestAncestor = GetNodesDeepestCommonAncestor(this.SolutionFolderNode);
                if (preserveRelativeDiskPaths)
                {
                    //There are multiple common ancestors, so figure out which is the starting node here.

                    solutionTree = AddSolutionTreeNode.BuildFromWorkingFolderTree(deepestAncestor, true, null);
                    foreach (WorkingFolderTreeNode node in deepest)
                    {
                        // Skips the starting ancestor so it isn't inserted beneath itself. The
                        // other volumes' ancestors become children of the root.
                        if (node != deepestAncestor)
                        {
                            solutionTree.InsertChild(AddSolutionTreeNode.BuildFromWorkingFolderTree(node, true, solutionTree));
                        }
                    }

                    return solutionTree;
                }
                else
                {
                    //Can't put all nodes in the solution tree because they are in different working folders and we're supposed to create them all under the solution

                    solutionTree = AddSolutionTreeNode.BuildFromWorkingFolderTree(this.SolutionFolderNode, true, null);
                    // Uses the same grafting as the single-ancestor case. The tree starts at the
                    // solution, and every project with no project or solution node above it is
                    // hung directly under it.
                    projectNodes = GetAllProjectNodes();
                    foreach (WorkingFolderTreeNode projectNode in projectNodes)
                    {
                        if (!NodeIsDescendantOfProjectOrSolution(projectNode))
                        {
                            solutionTree.InsertChild(AddSolutionTreeNode.BuildFromWorkingFolderTree(projectNode, true, solutionTree));
                        }
                    }

                    return solutionTree;
                }
            }
        }

        /// <summary>
        /// Determines whether the given node is a descendant of a project or solution node.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private static bool NodeIsDescendantOfProjectOrSolution(WorkingFolderTreeNode node)
        {
            // Reached a volume root without meeting a project or solution node.
            if (node.Parent == null)
            {
                return false;
            }

            // Only ancestors are tested, never the node itself. A project directly under another
            // project, or under the solution folder, therefore returns true.
            if (node.Parent is IProjectNode || node.Parent is ISolutionNode)
                return true;

            // Climbs one level per call, so the recursion depth equals the node's depth in the
            // tree.
            return NodeIsDescendantOfProjectOrSolution((WorkingFolderTreeNode)node.Parent);
        }

        public string GetRepositoryPath(WorkingFolderTreeNode node)
        {
            // Returns null when there is no node, no Vault instance or no repository login.
            // Callers must handle this null separately from the exception thrown for an unmapped
            // folder.
            if (node == null || Vault.Instance == null || !Vault.Instance.IsLoggedIntoRepository)
            {
                return null;
            }

            // Maps the node's folder to a repository path through the working folder assignments
            // the tree cache knows about.
            string reposPath = Vault.Instance.CI.TreeCache.GetCorrespondingRepositoryPath(node.GetDiskPath());
            if (VaultLib.Misc.stringIsBlank(reposPath))
            {
                // A blank result means no assignment covers this folder or any folder above it.
                throw new ProjectWorkingFolderException(string.Format(
                    "Couldn't find repository path for {0} because there is no applicable working folder.",
                    node.GetDiskPath()));
            }

            return reposPath;
        }

        /// <summary>
        /// Plans working folders for adding the solution under parentReposPath and
        /// solutionFolderName, then refuses if existing assignments collide. Otherwise it sets only
        /// the assignments that differ from what is already resolved. On false,
        /// badWorkingFolderAssignments holds the colliding existing assignments, each a repository
        /// path mapped to a disk path. On true it is empty.
        /// </summary>
        public bool SetWorkingFoldersForAddSolution(string parentReposPath, string solutionFolderName,
            bool preserveRelativeDiskPaths,
            AddSolutionTreeNode solutionTree,
            out Dictionary<string, string> badWorkingFolderAssignments)
        {
            #region Gather paths and check to make sure they aren't in use.

            //The "allNodesObviouslyGoodWaf" replaces any conflicting WAF with the working folder we INTEND to have there.  
            //Since that won't TRULY be a conflict when we're done adding, 
            //we should also ignore those entries if they will match what we're trying to set.
            Dictionary<string, string> allNodesObviouslyGoodWaf = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            Vault vault = Vault.Instance;
            string[] repositoryPaths = null;
            string[] diskPaths = null;
            // The tree cache fills both arrays as parallel lists: entry i of one pairs with entry
            // i of the other. The assertion and the conflict check depend on this pairing.
            vault.CI.TreeCache.GetWorkingFolderAssignments(ref repositoryPaths, ref diskPaths);
            VsipUtility.Assert(repositoryPaths.Length == diskPaths.Length, "Invalid working folder assignment list.");

            // Every planned repository path is built beneath this folder. For example, "Top" and
            // "Sln" give "Top/Sln".
            string solutionReposPath = RepositoryPath.Combine(parentReposPath, solutionFolderName);

            List<AddSolutionTreeNode> nodes = solutionTree.GetNodesWhereWorkingFolderShouldBeSet();
            badWorkingFolderAssignments = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            foreach (AddSolutionTreeNode node in nodes)
            {
                string reposPath;
                // The root of the add tree maps to the solution folder itself. Every other node is
                // placed by its path relative to that root.
                if(node == solutionTree)
                    reposPath = solutionReposPath;
                else
                    reposPath = RepositoryPath.Combine(solutionReposPath, node.GetRelativeRepositoryPath());

                string diskPath = node.WftNode.GetDiskPath();

                // Add throws on a repeated repository path. Keys ignore case, so two nodes whose
                // paths differ only in case also collide.
                allNodesObviouslyGoodWaf.Add(reposPath, diskPath);

                // Each call also walks the node's descendants and following siblings. The same
                // existing assignment can therefore match from several nodes, and the checker
                // guards against adding it twice.
                CheckTreeForWorkingFolderConflicts(reposPath, node, repositoryPaths, diskPaths, badWorkingFolderAssignments);
            }

            #endregion Gather paths and check to make sure they aren't in use.

            #region Remove 'bad' entries that actually match the path we want to set.
            //191094 - Problem with IDE add solution flow and working folders.

            List<string> keysToRemove = new List<string>();
            foreach (KeyValuePair<string, string> pair in badWorkingFolderAssignments)
            {
                // An existing assignment that pairs exactly the intended repository path with the
                // intended disk folder is not a real conflict. Example: an existing "Top/Sln"
                // mapped to C:\Work\Sln, where we intend the same pair, is dropped from both
                // dictionaries. It is neither reported nor written again.
                if (allNodesObviouslyGoodWaf.ContainsKey(pair.Key))
                {
                    string diskpath = allNodesObviouslyGoodWaf[pair.Key];
                    if (FilePathUtil.AreEqual(diskpath, pair.Value))
                    {
                        //This entry matches the path we want to set, so remove it.
                        keysToRemove.Add(pair.Key);
                    }
                }
            }

            // Removal happens after the loop because changing a dictionary while enumerating it
            // would throw.
            foreach (string keyToRemove in keysToRemove)
            {
                badWorkingFolderAssignments.Remove(keyToRemove);
                allNodesObviouslyGoodWaf.Remove(keyToRemove);
            }

            // Any remaining collision aborts before a single working folder is written, so a
            // refused add leaves the assignments untouched.
            if (badWorkingFolderAssignments.Count > 0)
            {
                //Assignment of working folders will pretty much guarantee an error here, so don't even try to set it.
                return false;
            }
            #endregion Remove 'bad' entries that actually match the path we want to set.

            #region Set working folders

            // Only intended pairs that survived the filter are considered.
            foreach (KeyValuePair<string, string> pair in allNodesObviouslyGoodWaf)
            {
                string actualWorkingFolderDiskPath =
                    FilePathUtil.NormalizeFolder(
                        Vault.Instance.CI.TreeCache.GetBestWorkingFolder(pair.Key)
                    );

                // A pair is written only when the folder the cache currently resolves for that
                // repository path differs from the intended disk path. A path that already
                // resolves correctly is left alone.
                if (!FilePathUtil.AreEqual(actualWorkingFolderDiskPath, pair.Value))
                {
                    //These are the disk paths that we don't check in CheckTreeForWorkingFolderConflicts above
                    Logger.Log.WriteLine("VSIP IDE", "Setting working folder {0} : {1}", pair.Key, pair.Value);
                    vault.CI.TreeCache.SetWorkingFolder(pair.Key, pair.Value);
                }
            }

            #endregion Set working folders

            return true;
        }


        /// <summary>
        /// Records every existing assignment whose repository path or disk folder equals this
        /// node's, keyed by the existing repository path. It then recurses into the first child and
        /// the next sibling, deriving each repository path from reposPath. Because siblings are
        /// visited by recursion, the stack depth grows with both tree depth and sibling count.
        /// </summary>
        private void CheckTreeForWorkingFolderConflicts(string reposPath, AddSolutionTreeNode node,
            string[] existingWorkingFolderReposPaths, string[] existingWorkingFolderDiskPaths,
            Dictionary<string, string> badWorkingFolderAssignments)
        {
            string normalizedDiskPath = FilePathUtil.NormalizeFolder(node.WftNode.GetDiskPath());

            //For each node we're going to add, check to see if any of the wafs currently on disk match it (either repos or disk path).
            for (int counter = 0; counter < existingWorkingFolderReposPaths.Length; counter++)
            {
                if (RepositoryPath.AreEqual(reposPath, existingWorkingFolderReposPaths[counter])
                    || FilePathUtil.AreEqual(normalizedDiskPath, existingWorkingFolderDiskPaths[counter]))
                {
                    // The same existing assignment can match several nodes, and Add would throw on
                    // the second.
                    if (!badWorkingFolderAssignments.ContainsKey(existingWorkingFolderReposPaths[counter]))
                        badWorkingFolderAssignments.Add(existingWorkingFolderReposPaths[counter], existingWorkingFolderDiskPaths[counter]);
                }
            }

            if (node.FirstChild != null)
            {
                // A child's repository path is this node's path plus the child's name. For
                // example, "Top/Sln" with child "Lib" gives "Top/Sln/Lib".
                string newReposPath = RepositoryPath.Combine(reposPath, ((AddSolutionTreeNode)node.FirstChild).Name);
                CheckTreeForWorkingFolderConflicts(newReposPath, (AddSolutionTreeNode)node.FirstChild,
                    existingWorkingFolderReposPaths, existingWorkingFolderDiskPaths,
                    badWorkingFolderAssignments);
            }

            if (node.NextSibling != null)
            {
                //This is to remove the last bit of the reposPath (which is the name of the folder (rather than the whole path). 
                string parentPath = RepositoryPath.Combine(RepositoryPath.GetFolder(RepositoryPath.NormalizeFolder(reposPath)), ((AddSolutionTreeNode)node.NextSibling).Name);
                CheckTreeForWorkingFolderConflicts(parentPath, (AddSolutionTreeNode)node.NextSibling,
                    existingWorkingFolderReposPaths, existingWorkingFolderDiskPaths,
                    badWorkingFolderAssignments);
            }
        }

        #endregion Solution tree building

        #region Working folder mapping

        public string GetCommonAncestorRepositoryPath(WorkingFolderTreeNode node)
        {
            int commonAncestorCount;
            string reposPathFromCommonAncestor;
            // Only the ancestor is used; the relative path and ancestor count are discarded. The
            // result is null when there is no repository login, as with GetRepositoryPath.
            WorkingFolderTreeNode commonAncestor = GetNodesDeepestCommonAncestor(node, out reposPathFromCommonAncestor, out commonAncestorCount);
            return GetRepositoryPath(commonAncestor);
        }

        public string GetCommonAncestorDiskPath(WorkingFolderTreeNode node)
        {
            int commonAncestorCount;
            string reposPathFromCommonAncestor;
            // Throws WorkingFolderTreeException when the node lies under none of the deepest
            // common ancestors.
            WorkingFolderTreeNode commonAncestor = GetNodesDeepestCommonAncestor(node, out reposPathFromCommonAncestor, out commonAncestorCount);
            return commonAncestor.GetDiskPath();
        }

        private WorkingFolderTreeNode GetNodesDeepestCommonAncestor(WorkingFolderTreeNode node)
        {
            int commonAncestorCount;
            string reposPathFromCommonAncestor;
            // Convenience overload that drops the relative path and the ancestor count.
            return GetNodesDeepestCommonAncestor(node, out reposPathFromCommonAncestor, out commonAncestorCount);
        }

        /// <summary>
        /// Tries each per-volume deepest ancestor and walks up from node until it meets one. While
        /// climbing, it prepends each node's ReposPathPart joined by '/'. Example with ancestor Src
        /// and node C:\Src\A\Sub: with one ancestor the result is "A/Sub", and with several it is
        /// "Src/A/Sub". With one ancestor and node equal to it, the path is empty.
        /// </summary>
        private WorkingFolderTreeNode GetNodesDeepestCommonAncestor(WorkingFolderTreeNode node, out string reposPathFromCommonAncestor, out int commonAncestorCount)
        {
            List<WorkingFolderTreeNode> deepestAncestors = GetDeepestCommonAncestors();
            // The count decides whether the ancestor's own part and the slash after it appear in
            // the path.
            commonAncestorCount = deepestAncestors.Count;

            foreach (WorkingFolderTreeNode ancestor in deepestAncestors)
            {
                // A fresh cursor and builder for each ancestor mean a failed climb leaves nothing
                // behind in the next attempt.
                TreeCursor cursor = new TreeCursor(node);
                StringBuilder pathBuilder = new StringBuilder();
                while (true)
                {
                    // The ancestor's own part is left out only when there is a single ancestor,
                    // which makes the path relative to it.
                    if (commonAncestorCount > 1 || cursor.CurrentNode != ancestor)
                    {
                        pathBuilder.Insert(0, ((WorkingFolderTreeNode)cursor.CurrentNode).ReposPathPart);
                    }

                    if (cursor.CurrentNode == ancestor)
                    {
                        reposPathFromCommonAncestor = pathBuilder.ToString();
                        return ancestor;
                    }

                    // Reached the volume root without meeting this ancestor, so the next volume's
                    // ancestor is tried.
                    if (cursor.CurrentNode.Parent == null)
                        break;

                    // Separators go only between parts. In the single-ancestor case none is placed
                    // before the ancestor, so the path has no leading '/'.
                    if (commonAncestorCount > 1 || cursor.CurrentNode.Parent != ancestor)
                    {
                        pathBuilder.Insert(0, '/');
                    }

                    cursor.MoveParent();
                }
            }

            // Every ancestor was tried and none lies above node.
            throw new WorkingFolderTreeException("Didn't find an appropriate ancestor.");
        }

        #endregion Working folder mapping

        /// <summary>
        /// Returns true as long as the current solution is controlled and there are actually nodes in the tree.
        /// </summary>
        /// <returns></returns>
        public bool HasControlledSolutionOrValidProjectNodes()
        {
            // ControlledSolution.Exists alone is not enough; the solution node must also be in the
            // tree. Indexed projects count on their own, so projects without a controlled solution
            // still give true.
            return ((ControlledSolution.Exists && this._solutionFolderNode != null) || (_projectNodes != null && _projectNodes.Count > 0));
        }

        /// <summary>
        /// Examines the tree and determines if any of the paths match the provided repository path
        /// </summary>
        /// <param name="repositoryPath"></param>
        /// <returns></returns>
        public bool SolutionContainsRepositoryPath(string repositoryPath)
        {
            #region Check solution node
            // The solution node is checked first, and a match there ends the search.
            if (ControlledSolution.Exists && _solutionFolderNode != null)
            {
                string solutionPath;
                try
                {
                    solutionPath = this.GetRepositoryPath(this._solutionFolderNode);
                }
                catch (ProjectWorkingFolderException)
                {
                    solutionPath = null;
                }

                if (!string.IsNullOrEmpty(solutionPath) && 
                    RepositoryPath.IsAncestorOf(solutionPath, repositoryPath))
                {
                    return true;
                }
            }
            #endregion Check solution node

            #region Check projects

            if (_projectNodes != null && _projectNodes.Count > 0)
            {
                // Hierarchies that share a node look up the same path more than once. The first
                // match returns.
                foreach (KeyValuePair<IVsHierarchy, SolutionOrProjectNode> pair in this._projectNodes)
                {
                    if (pair.Value != null)
                    {
                        string projectPath;
                        try
                        {
                            projectPath = this.GetRepositoryPath(pair.Value);
                        }
                        catch (ProjectWorkingFolderException)
                        {
                            projectPath = null;
                        }

                        if (!string.IsNullOrEmpty(projectPath) && 
                            RepositoryPath.IsAncestorOf(projectPath, repositoryPath))
                        {
                            return true;
                        }
                    }
                }
            }

            #endregion Check projects

            return false;
        }

        /// <summary>
        /// Determines whether the node, its descendants or its following siblings have a working folder
        /// that is an ancestor of the given repository path.
        /// </summary>
        /// <param name="currentNode"></param>
        /// <param name="findRepositoryPath"></param>
        /// <returns></returns>
        private static bool FindRepositoryPathRecursive(TreeNode currentNode, string findRepositoryPath)
        {
            // Walks in pre-order: the node, then its first child's subtree, then its following
            // siblings. The recursion covers everything below and after currentNode, not only its
            // own subtree.
            string reposPath = ((WorkingFolderTreeNode)currentNode).WorkingFolderReposPath;
            // A blank WorkingFolderReposPath means no working folder is assigned at this folder.
            if (!Misc.stringIsBlank(reposPath) && RepositoryPath.IsAncestorOf(reposPath, findRepositoryPath))
            {
                return true;
            }

            //Check child
            if (currentNode.FirstChild != null)
            {
                if (FindRepositoryPathRecursive(currentNode.FirstChild, findRepositoryPath))
                    return true;
            }

            //Check sibling
            if (currentNode.NextSibling != null)
            {
                // Siblings are reached by recursion, so the stack depth grows with sibling count
                // as well as with depth.
                currentNode = currentNode.NextSibling;
                if (FindRepositoryPathRecursive(currentNode, findRepositoryPath))
                    return true;
            }

            return false;
        }


        #region Tree building functions

        /// <summary>
        /// Adds a solution node to the WorkingFolderTree at disk path diskFileFullPath
        /// </summary>
        public void AddSolution(string diskFileFullPath)
        {
            Logger.Log.WriteLine("VSIP IDE", "Adding solution node to WorkingFolderTree: {0}", diskFileFullPath);
            // A solution carries no hierarchy, so null is passed. The node type alone marks it.
            this.AddPathToTree(diskFileFullPath, null, EPathType.Solution);
        }

        /// <summary>
        /// Adds a project node to the WorkingFolderTree based on the IVsHierarchy in the project.
        /// </summary>
        public void AddProject(Project theProject)
        {
            Logger.Log.WriteLine("VSIP IDE", "Adding project node for {0} to WorkingFolderTree at {1}", 
                theProject, theProject.FilePath);
            // Project nodes are indexed by this hierarchy, so a null value here would break the
            // index.
            VsipUtility.Assert(theProject.UIThreadHierarchy != null, "Need UI Thread hierarchy and unable to obtain it.");

            this.AddPathToTree(theProject.FilePath, theProject.UIThreadHierarchy, EPathType.Project);
        }

        /// <summary>
        /// Adds a generic file node to the WorkingFolderTree corresponding to the given file path.  Project and Solution nodes
        /// are added as needed.
        /// </summary>
        /// <param name="diskFileFullPath"></param>
        public WorkingFolderTreeNode AddFile(string diskFileFullPath)
        {
            Logger.Log.WriteLine("VSIP IDE", "Adding basic file node to WorkingFolderTree: {0}", diskFileFullPath);
            // Returns the node for the file's folder, not a node for the file itself. An existing
            // folder node is reused unchanged.
            return this.AddPathToTree(diskFileFullPath, null, EPathType.NormalFile);
        }

        /// <summary>
        /// Adds a node or set of nodes to the WorkingFolderTree for a given full path.
        /// </summary>
        /// <param name="diskFileFullPath"></param>
        /// <param name="uiThreadHierarchy"></param>
        /// <param name="pathType"></param>
        private WorkingFolderTreeNode AddPathToTree(string diskFileFullPath, IVsHierarchy uiThreadHierarchy, EPathType pathType)
        {
            //Only call with the uiThreadHierarchy param != null for project nodes.
            VsipUtility.Assert(pathType != EPathType.Project || uiThreadHierarchy != null, "Project node with null uiThreadHierarchy pointer.");

            //Parse path into different pieces.
            string diskFolderPath = FilePathUtil.GetDirectoryName(diskFileFullPath);
            // Only the folder part is placed in the tree. Example: C:\Src\App\App.sln gives the
            // folder C:\Src\App and the parts "C:", "Src", "App". Part 0 names the volume root,
            // and parts 1 onward are its descendants, with "App" last.
            string[] diskPathParts = diskFolderPath.Split(System.IO.Path.DirectorySeparatorChar);
            // Both counters feed only the summary log line: nodes created, and how many of those
            // or of the replacements became project or solution nodes.
            int projOrSlnCounter = 0;
            int newNodeCounter = 0;

            string volume = FilePathUtil.NormalizeFolder(System.IO.Path.GetPathRoot(diskFileFullPath));
            // For a UNC path the two leading separators are stripped before splitting.
            // \\server\share\dir then yields "server", "share", "dir" instead of two empty parts
            // first.
            if (volume.StartsWith("\\\\"))
            {
                diskPathParts = diskFolderPath.Substring(2).Split(System.IO.Path.DirectorySeparatorChar);
            }

            if (_volumeTrees == null)
            {
                _volumeTrees = new HybridDictionary();
            }

            if (!_volumeTrees.Contains(volume))
            {
                // The first path on a volume creates its root from part 0. Later paths on the same
                // volume reuse that root.
                _volumeTrees.Add(volume, new WorkingFolderTreeNode(diskPathParts[0]));
            }
            WorkingFolderTreeNode volumeNode = (WorkingFolderTreeNode)_volumeTrees[volume];

            //Place the pieces in the WorkingFolderTree.
            TreeCursor cursor = new TreeCursor(volumeNode);
            for (int counter = 1; counter < diskPathParts.Length; counter++)
            {
                // Each pass starts with the cursor on the node for the previous part, so the loop
                // descends exactly one level per part.
                VsipUtility.Assert(cursor.CurrentNode.Depth + 1 == counter);
                // Only the last part, the folder holding the file, gets a solution or project
                // type. The folders above it stay plain nodes.
                bool lastPath = (counter == diskPathParts.Length - 1);
                // The else branch inserts under cursor.CurrentNode, so a failed move must leave
                // the cursor on the parent.
                if (cursor.MoveFirstChild())
                {
                    // Compares names against the children. AddSibling appends after whatever node
                    // SiblingExists leaves the cursor on, which is the last child when no name
                    // matched.
                    if (!SiblingExists(diskPathParts[counter], cursor))
                    {
                        this.AddSibling(cursor, diskPathParts[counter], uiThreadHierarchy, lastPath,
                            pathType, ref projOrSlnCounter, ref newNodeCounter);
                    }
                    else
                    {
                        // An existing folder matters only for the last part; intermediate folders
                        // are simply walked through.
                        if (lastPath)
                        {
                            //Handle the cases where a node already exists as needed.
                            if (pathType == EPathType.NormalFile)
                            {
                                // A plain file in an existing folder changes nothing, whatever
                                // type that folder's node has.
                                Logger.Log.WriteLine("VSIP IDE", "A node already exists here.");
                            }
                            else if (cursor.CurrentNode is SolutionNode && pathType == EPathType.Solution)
                            {
                                Logger.Log.WriteLine("VSIP IDE", "Solution node already exists here.");
                            }
                            else if (cursor.CurrentNode is ProjectNode && pathType == EPathType.Project)
                            {
                                ProjectNode node = (ProjectNode)cursor.CurrentNode;
                                //If we match the IVsHierarchy then great, it's already here.  
                                if (uiThreadHierarchy == node.ProjectHierarchy)
                                {
                                    Logger.Log.WriteLine("VSIP IDE", "Project node already exists here.");
                                }
                                else
                                {
                                    //If not, the existing node is also indexed under the different IVsHierarchy.  We test this when the project was renamed
                                    // outside the IDE.
                                    Project project = Project.CreateWithUIThreadHierarchy(uiThreadHierarchy);
                                    // A second project in the same folder is indexed against the
                                    // existing node. The node keeps the hierarchy it was created
                                    // with.
                                    if (!this._projectNodes.ContainsKey(project.UIThreadHierarchy))
                                    {
                                        Logger.Log.WriteLine("VSIP IDE", "Adding {0} to index.", project);
                                        _projectNodes.Add(project.UIThreadHierarchy, (SolutionOrProjectNode)node);
                                    }
                                }
                            }
                            else if (cursor.CurrentNode is SolutionAndProjectNode)
                            {
                                Logger.Log.WriteLine("VSIP IDE", "SolutionAndProject node already exists here.");
                                // When a project reaches the combined node, that project's
                                // hierarchy is indexed against it unless it is already there.
                                if (!Solution.IsSolutionHierarchy(uiThreadHierarchy))
                                {
                                    Project project = Project.CreateWithUIThreadHierarchy(uiThreadHierarchy);
                                    if (!this._projectNodes.ContainsKey(project.UIThreadHierarchy))
                                    {
                                        Logger.Log.WriteLine("VSIP IDE", "Adding {0} to index.", project);
                                        _projectNodes.Add(project.UIThreadHierarchy, (SolutionOrProjectNode)(SolutionAndProjectNode)cursor.CurrentNode);
                                    }
                                }
                            }
                            else
                            {
                                // Reached only when a solution lands on a ProjectNode or plain
                                // node, or a project lands on a SolutionNode or plain node. The
                                // node is swapped for the right type, and solution-meets-project
                                // in either order becomes a SolutionAndProjectNode.
                                SolutionOrProjectNode replacementNode;
                                if (pathType == EPathType.Solution)
                                {
                                    //Okay - here we are trying to place a solution node where a Project or WorkingFolderTreeNode exists.  
                                    //We'll replace the node
                                    if (cursor.CurrentNode is ProjectNode)
                                    {
                                        //We have a solution and project
                                        Project project = Project.CreateWithUIThreadHierarchy(((ProjectNode)cursor.CurrentNode).ProjectHierarchy);
                                        // The combined node takes the existing project's
                                        // hierarchy, so that project keeps its index entry once it
                                        // is re-pointed below.
                                        replacementNode = new SolutionAndProjectNode(diskPathParts[counter], project);
                                    }
                                    else
                                    {
                                        replacementNode = new SolutionNode(diskPathParts[counter]);
                                        // Counted only when a plain folder becomes typed. Turning
                                        // a typed node into a combined one adds no new project or
                                        // solution node.
                                        projOrSlnCounter++;
                                    }
                                }
                                else if (pathType == EPathType.Project)
                                {
                                    Project project = Project.CreateWithUIThreadHierarchy(uiThreadHierarchy);
                                    if (cursor.CurrentNode is SolutionNode)
                                    {
                                        //We have a project placed in the same folder as the solution.
                                        replacementNode = new SolutionAndProjectNode(diskPathParts[counter], project);
                                    }
                                    else
                                    {
                                        replacementNode = new ProjectNode(diskPathParts[counter], project);
                                        projOrSlnCounter++;
                                    }
                                }
                                else
                                {
                                    //This should never happen: It would mean that we're trying to add a basic file node where there
                                    // exists a project or solution node.
                                    throw new VsipClientException("Trying to replace a node with a basic file node.  This shouldn't happen.");
                                }

                                // The old node is kept so the index can be re-pointed after the
                                // swap.
                                WorkingFolderTreeNode cursorCurrentNode = (WorkingFolderTreeNode)cursor.CurrentNode;
                                cursor.CurrentNode.Replace(replacementNode);
                                // Moves the cursor onto the replacement so the path check and the
                                // return value below use the new node.
                                cursor.CurrentNode = replacementNode;
                                // Records the new node's own hierarchy, or the solution reference,
                                // first. UpdateIndexForReplacedNode then moves any other
                                // hierarchies that still point at the old node.
                                this.AddHierarchyNodeToIndex(replacementNode);

                                UpdateIndexForReplacedNode(cursorCurrentNode, replacementNode);
                            }
                        }
                    }
                }
                else
                {
                    this.AddChild(cursor, diskPathParts[counter], uiThreadHierarchy, lastPath, pathType,
                        ref projOrSlnCounter, ref newNodeCounter);
                }
            }

            string actualPath = ((WorkingFolderTreeNode)cursor.CurrentNode).GetDiskPath();
            // Rebuilds the disk path from the node chain and compares it with the folder path,
            // catching a cursor that ended on the wrong node.
            VsipUtility.Assert(FilePathUtil.AreEqual(actualPath, diskFolderPath),
                "Path as determined by tree (" + actualPath + ") doesn't match provided path (" + diskFolderPath + ").");

            Logger.Log.WriteLine("VSIP IDE", "Adding {0} to WorkingFolderTree required {1} new nodes ({2} project/solution nodes).",
                actualPath, newNodeCounter, projOrSlnCounter);

            return (WorkingFolderTreeNode)cursor.CurrentNode;
        }


        /// <summary>
        /// Adds a new node as a sibling to the current cursor location.  Properly handles adding as solution or project nodes based on pathType.
        /// </summary>
        /// <param name="cursor"></param>
        /// <param name="diskPathPart"></param>
        private void AddSibling(TreeCursor cursor, string diskPathPart, IVsHierarchy uiThreadHierarchy, bool lastNode, EPathType pathType,
            ref int projectOrSlnNodeCount, ref int newNodeCount)
        {
            // Only the folder holding the file gets a typed node. Every folder above it stays a
            // plain node.
            if (lastNode)
            {
                switch (pathType)
                {
                    case EPathType.Solution:
                        cursor.CurrentNode.InsertSibling(new SolutionNode(diskPathPart));
                        // The new node is inserted right after the cursor, so NextSibling is the
                        // node just created, and that is the one indexed.
                        this.AddHierarchyNodeToIndex((SolutionOrProjectNode)cursor.CurrentNode.NextSibling);
                        projectOrSlnNodeCount++;
                        break;

                    case EPathType.Project:
                        Project project = Project.CreateWithUIThreadHierarchy(uiThreadHierarchy);
                        cursor.CurrentNode.InsertSibling(new ProjectNode(diskPathPart, project));
                        // The project node is typed and indexed the same way as a solution node,
                        // so GetProjectFolderNode can find it by hierarchy.
                        this.AddHierarchyNodeToIndex((SolutionOrProjectNode)cursor.CurrentNode.NextSibling);
                        projectOrSlnNodeCount++;
                        break;

                    case EPathType.NormalFile:
                        cursor.CurrentNode.InsertSibling(new WorkingFolderTreeNode(diskPathPart));
                        break;

                    default:
                        throw new VsipClientException("Unknown path type: " + pathType);
                }
            }
            else
            {
                // Intermediate folders are always plain nodes, even when pathType names a solution
                // or project.
                cursor.CurrentNode.InsertSibling(new WorkingFolderTreeNode(diskPathPart));
            }

            // Moves onto the new node so the next part is placed beneath it.
            cursor.MoveNextSibling();
            newNodeCount++;
        }

        /// <summary>
        /// Adds a new node as a first child to the current cursor location.  Properly handles adding as solution or project nodes based on pathType.
        /// </summary>
        /// <param name="cursor"></param>
        /// <param name="diskPathPart"></param>
        private void AddChild(TreeCursor cursor, string diskPathPart, IVsHierarchy uiThreadHierarchy, bool lastNode, EPathType pathType,
            ref int projectOrSlnNodeCount, ref int newNodeCount)
        {
            if (lastNode)
            {
                switch (pathType)
                {
                    case EPathType.Solution:
                        // AddChild runs only when the node had no children, so the inserted node
                        // is its FirstChild, and that is the one indexed.
                        cursor.CurrentNode.InsertChild(new SolutionNode(diskPathPart));
                        this.AddHierarchyNodeToIndex((SolutionOrProjectNode)cursor.CurrentNode.FirstChild);
                        projectOrSlnNodeCount++;
                        break;

                    case EPathType.Project:
                        Project project = Project.CreateWithUIThreadHierarchy(uiThreadHierarchy);
                        cursor.CurrentNode.InsertChild(new ProjectNode(diskPathPart, project));
                        this.AddHierarchyNodeToIndex((SolutionOrProjectNode)cursor.CurrentNode.FirstChild);
                        projectOrSlnNodeCount++;
                        break;

                    case EPathType.NormalFile:
                        cursor.CurrentNode.InsertChild(new WorkingFolderTreeNode(diskPathPart));
                        break;

                    default:
                        throw new VsipClientException("Unknown path type: " + pathType);
                }
            }
            else
            {
                cursor.CurrentNode.InsertChild(new WorkingFolderTreeNode(diskPathPart));
            }

            // Moves onto the new child so the next part is placed beneath it.
            cursor.MoveFirstChild();
            newNodeCount++;

        }

        /// <summary>
        /// Determines if a matching sibling node exists for the given cursor and path part.
        /// </summary>
        /// <param name="diskPathPart"></param>
        /// <param name="cursor"></param>
        /// <returns></returns>
        private static bool SiblingExists(string diskPathPart, TreeCursor cursor)
        {
            // Compares names ignoring case, so C:\Src and C:\SRC share one node. The cursor moves
            // along the siblings as a side effect and rests on the matching node when one is
            // found.
            while (string.Compare(((WorkingFolderTreeNode)cursor.CurrentNode).DiskPathPart, diskPathPart, true) != 0)
            {
                if (!cursor.MoveNextSibling())
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Adds a newly added node to the hierarchy index.
        /// </summary>
        /// <param name="node"></param>
        private void AddHierarchyNodeToIndex(SolutionOrProjectNode node)
        {
            //This should never happen.
            VsipUtility.Assert((node is ISolutionNode) || (node is IProjectNode),
                "Tried to add a node to hierarchy index that's not a solution or project node.");

            if (node is SolutionNode)
            {
                VsipUtility.Assert(this.SolutionFolderNode == null, 
                    "Tried to add the solution hierarchy twice.");
                // The solution reference is assigned here and in the combined-node branch below,
                // and nowhere else.
                _solutionFolderNode = node;
            }
            else if (node is ProjectNode)
            {
                ProjectNode projectFolderNode = (ProjectNode)node;
                // Dictionary.Add throws if this hierarchy is already indexed.
                _projectNodes.Add(projectFolderNode.ProjectHierarchy, (SolutionOrProjectNode)projectFolderNode);
                Logger.Log.WriteLine("VSIP IDE", "Added {0} to WorkingFolderTree project node index.", 
                    Project.CreateWithUIThreadHierarchy(projectFolderNode.ProjectHierarchy));
            }
            else if (node is SolutionAndProjectNode)
            {
                SolutionAndProjectNode node2 = (SolutionAndProjectNode)node;
                // The combined node becomes the solution reference and takes over its project's
                // entry. Remove-then-Add works whether or not that hierarchy was indexed before.
                _solutionFolderNode = node2;
                //Need to replace the Project part in the project index.
                if (_projectNodes.ContainsKey(node2.ProjectHierarchy))
                {
                    _projectNodes.Remove(node2.ProjectHierarchy);
                }
                _projectNodes.Add(node2.ProjectHierarchy, (SolutionOrProjectNode)node2);
                Logger.Log.WriteLine("VSIP IDE", "Replaced {0} in WorkingFolderTree project node index", 
                    Project.CreateWithUIThreadHierarchy(node2.ProjectHierarchy));
              }
        }

        /// <summary>
        /// If WorkingFolderTreeNode objects are replaced in the tree (with a node of a different type), this function
        /// will update the mapping between IVsHierarchy objects and WorkingFolderTreeNode objects accordingly.
        /// </summary>
        /// <param name="oldNode"></param>
        /// <param name="newNode"></param>
        private void UpdateIndexForReplacedNode(WorkingFolderTreeNode oldNode, SolutionOrProjectNode newNode)
        {
            // Changes are collected first and applied afterwards, because changing _projectNodes
            // while enumerating it would throw. Example: P1 and P2 share a folder, and the
            // solution is then added there. AddHierarchyNodeToIndex re-points P1, and this pass
            // re-points P2.
            Dictionary<IVsHierarchy, SolutionOrProjectNode> removedList = new Dictionary<IVsHierarchy, SolutionOrProjectNode>();
            foreach (KeyValuePair<IVsHierarchy, SolutionOrProjectNode> pair in this._projectNodes)
            {
                if (pair.Value == oldNode)
                {
                    removedList.Add(pair.Key, newNode);
                }
            }

            foreach (KeyValuePair<IVsHierarchy, SolutionOrProjectNode> pair in removedList)
            {
                _projectNodes.Remove(pair.Key);
                _projectNodes.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// For each volume, walks down from the root while the current node has no sibling, and
        /// stops at the first solution or project node. Example: C:\Src\A\A.csproj and
        /// C:\Src\B\B.csproj give Src, because A has sibling B. A project on D: adds a second
        /// entry, so the list holds one node per volume.
        /// </summary>
        public List<WorkingFolderTreeNode> GetDeepestCommonAncestors()
        {
            // Returns null, not an empty list, when nothing has been added.
            if (this._volumeTrees == null || this._volumeTrees.Count == 0)
            {
                return null;
            }

            List<WorkingFolderTreeNode> list = new List<WorkingFolderTreeNode>();

            foreach(DictionaryEntry entry in this._volumeTrees)
            {
                WorkingFolderTreeNode volNode = (WorkingFolderTreeNode)entry.Value;

                //Walk down while there is a single child, stopping at the first solution or project node.
                TreeCursor cursor = new TreeCursor(volNode);
                TreeNode deepestNode = cursor.CurrentNode;
                bool moved = true;
                while (moved)
                {
                    // A next sibling means the parent has more than one child. The parent, already
                    // held in deepestNode, is then the answer for this volume.
                    if (cursor.CurrentNode.NextSibling != null)
                        break;

                    deepestNode = cursor.CurrentNode;
                    // Stops at the first solution or project node even if a single chain continues
                    // beneath it.
                    if (cursor.CurrentNode is ISolutionNode || cursor.CurrentNode is IProjectNode)
                        break;

                    // At a leaf the move fails and the loop ends with deepestNode on that leaf.
                    moved = cursor.MoveFirstChild();
                }

                list.Add((WorkingFolderTreeNode)deepestNode);
            }

            return list;
        }

        public List<WorkingFolderTreeNode> GetAllProjectNodes()
        {
            List<WorkingFolderTreeNode> projectNodeList = new List<WorkingFolderTreeNode>();
            // Keeps values that implement IProjectNode. A node shared by several hierarchies
            // appears once per hierarchy.
            foreach (SolutionOrProjectNode solOrProj in this._projectNodes.Values)
            {
                if (solOrProj is IProjectNode)
                {
                    projectNodeList.Add((WorkingFolderTreeNode)solOrProj);
                }
            }

            return projectNodeList;
        }

        /// <summary>
        /// Creates a list of all nodes which have a working folder set
        /// </summary>
        /// <returns></returns>
        public List<WorkingFolderTreeNode> GetNodesWithWorkingFolderSet()
        {
            List<WorkingFolderTreeNode> nodeList = new List<WorkingFolderTreeNode>();

            foreach (DictionaryEntry entry in this._volumeTrees)
            {
                WorkingFolderTreeNode volNode = (WorkingFolderTreeNode)entry.Value;
                try
                {
                    // Collects in pre-order within each volume, and volumes follow the
                    // dictionary's enumeration order.
                    GetNodesWithWorkingFolderSetRecursive(volNode, nodeList);
                }
                catch (Exception ex)
                {
                    Logger.Log.WriteLine_Urgent(ex);
                    // Logs the failure urgently, then rethrows with throw; so the original stack
                    // trace is kept.
                    throw;
                }
            }

            return nodeList;
        }

        private static void GetNodesWithWorkingFolderSetRecursive(TreeNode currentNode, List<WorkingFolderTreeNode> workingFolderAssignmentNodes)
        {
            WorkingFolderTreeNode node = (WorkingFolderTreeNode)currentNode;
            // A blank WorkingFolderReposPath means no working folder is assigned at this folder.
            if (!Misc.stringIsBlank(node.WorkingFolderReposPath))
            {
                workingFolderAssignmentNodes.Add(node);
            }

            //Child
            if (currentNode.FirstChild != null)
            {
                GetNodesWithWorkingFolderSetRecursive(currentNode.FirstChild, workingFolderAssignmentNodes);
            }

            //Sibling
            if (currentNode.NextSibling != null)
            {
                GetNodesWithWorkingFolderSetRecursive(currentNode.NextSibling, workingFolderAssignmentNodes);
            }
        }

        public void OutputTreeToLog()
        {
            // Logs only when the class is enabled, which skips both tree walks otherwise.
            if (Logger.Log.IsClassEnabled("VSIP IDE"))
            {
                List<WorkingFolderTreeNode> deepestAncestors = this.GetDeepestCommonAncestors();
                foreach (WorkingFolderTreeNode node in deepestAncestors)
                {
                    Logger.Log.WriteLine("VSIP IDE", "Deepest common ancestor: {0}", node.GetDiskPath());
                }
                foreach (DictionaryEntry entry in this._volumeTrees)
                {
                    WorkingFolderTreeNode volNode = (WorkingFolderTreeNode)entry.Value;
                    OutputTreeToLogRecursive(volNode, deepestAncestors);
                }

            }

        }

        private static void OutputTreeToLogRecursive(TreeNode currentNode, List<WorkingFolderTreeNode> deepestCommonAncestors)
        {
            if (Logger.Log.IsClassEnabled("VSIP IDE"))
            {
                LogTreeNode((WorkingFolderTreeNode)currentNode, deepestCommonAncestors);

                if (currentNode.FirstChild != null)
                {
                    // Children are logged one indent level deeper. The finally keeps Indent and
                    // Unindent paired if logging throws, and siblings stay at the current level.
                    Logger.Log.Indent();
                    try
                    {
                        OutputTreeToLogRecursive(currentNode.FirstChild, deepestCommonAncestors);
                    }
                    finally
                    {
                        Logger.Log.Unindent();
                    }
                }

                if (currentNode.NextSibling != null)
                {
                    currentNode = currentNode.NextSibling;
                    OutputTreeToLogRecursive(currentNode, deepestCommonAncestors);
                }
            }
        }

        private static void LogTreeNode(WorkingFolderTreeNode nodeToLog, List<WorkingFolderTreeNode> deepestCommonAncestors)
        {
            StringBuilder builder = new StringBuilder();
            if (nodeToLog is SolutionOrProjectNode)
            {
                string nodeName = nodeToLog.GetType().ToString();
                builder.Append('[');
                // Drops the namespace from the type name, so a project folder logs as "App
                // [ProjectNode]". When the name has no '.', LastIndexOf gives -1 and the whole
                // name is kept.
                builder.Append(nodeName.Substring(nodeName.LastIndexOf('.') + 1));
                builder.Append(']');
            }
            // Marks any node that is one of the per-volume deepest common ancestors.
            foreach (WorkingFolderTreeNode ancestor in deepestCommonAncestors)
            {
                if (nodeToLog == ancestor)
                {
                    builder.Append("[DeepestCommonAncestor]");
                }
            }

            if (!Misc.stringIsBlank(nodeToLog.WorkingFolderReposPath))
            {
                builder.Append("[WorkingFolder:" + nodeToLog.WorkingFolderReposPath + "]");
            }

            // A plain folder with no markers is logged by its name alone.
            if (builder.Length > 0)
            {
                Logger.Log.WriteLine("VSIP IDE", nodeToLog.DiskPathPart + " " + builder.ToString());
            }
            else
            {
                Logger.Log.WriteLine("VSIP IDE", nodeToLog.DiskPathPart);
            }
        }


        #endregion Tree building functions



        #region Exceptions

        /// <summary>
        /// Thrown by GetSolutionTree for an empty tree, and by GetNodesDeepestCommonAncestor when a
        /// node lies under none of the deepest common ancestors.
        /// </summary>
        public class WorkingFolderTreeException : VsipClientException
        {
            public WorkingFolderTreeException(string message) : base(message) { }
        }

        #endregion Exceptions

        /// <summary>
        /// Chooses the node type AddPathToTree creates for the last part of a path: SolutionNode,
        /// ProjectNode, or a plain node for NormalFile.
        /// </summary>
        private enum EPathType
        {
            Solution,
            Project,
            NormalFile
        }

    }
}
