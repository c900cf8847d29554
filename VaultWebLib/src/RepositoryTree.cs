/*
 * A TreeView server control that shows a folder tree from either a Vault repository, chosen by the
 * repID query string or the RepID session value, or an external VSS database when VSSMode is set.
 * Children are loaded on demand: the TreeNodePopulate event and explicit refreshes all go through
 * private_TreeNodePopulate. That method builds Node children from RepositoryHierarchicalData or
 * ExternalHierarchicalData and marks any child with subfolders to load on expansion. When
 * CheckPermissions is on and the repository has security enabled, folders the user cannot get are
 * left out, unless a deeper folder grants a right. Outside VSSMode, a path set through
 * SelectedPath is held until OnLoad, which opens the levels down to it and selects it, so the path
 * must be set before the load phase.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VaultServiceAPILib;
using VaultServiceSQL;
using VaultLib;
using VaultServiceBase;
using VaultPluginLib;

namespace VaultWebLib
{
	[
    ToolboxData("<{0}:RepositoryTree runat=\"server\" SelectedNodeStyle-CssClass=\"reptreeselection\" />")
	]
    public class RepositoryTree : TreeView, IDisposable
    {
        /// <summary>
        /// The VSS connection, null until the first populate in VSSMode creates and connects it;
        /// Dispose releases it.
        /// </summary>
        VSSOperations _vssOps = null;

        /// <summary>
        /// When true, populating reads the external source picked by ExternalID instead of the
        /// repository.
        /// </summary>
        public bool VSSMode = false;
        /// <summary>
        /// Matched against VaultExternalSource.ExternalID to find the path and credentials used to
        /// connect.
        /// </summary>
        public int ExternalID = 0;
        [
        Browsable(true),
        Localizable(true),
        Bindable(true),
        Category("Appearance"),
        DefaultValue("false")
          ]
        public string ExternalPath
        {
            get
            {
                // Unset view state reads as an empty string; private_TreeNodePopulate fills this
                // from the matched source after connecting.
                object o = ViewState["ExternalPath"];
                if (o != null)
                {
                    return (string)o;
                }

                return "";
            }

            set
            {
                ViewState["ExternalPath"] = value;
            }
        }

        [
        Browsable(true),
        Localizable(true),
        Bindable(true),
        Category("Appearance"),
        DefaultValue("false")
          ]
        public bool CheckPermissions
        {
            get
            {
                // Unset view state reads as false; even when true, checks run only if the
                // repository has security enabled.
                object o = ViewState["CheckPermissions"];
                if (o != null)
                    return (bool)o;

                return false;
            }

            set
            {
                ViewState["CheckPermissions"] = value;
            }
        } 

        [
        Browsable(true),
        Localizable(true),
        Bindable(true),
        Category("Appearance"),
        DefaultValue("false")
          ]
        public string ExternalUser
        {
            get
            {
                // Filled together with ExternalPath on the first VSS populate; empty until then.
                object o = ViewState["ExternalUser"];
                if (o != null)
                {
                    return (string)o;
                }

                return "";
            }

            set
            {
                ViewState["ExternalUser"] = value;
            }
        }

        [
        Browsable(true),
        Localizable(true),
        Bindable(true),
        Category("Appearance"),
        DefaultValue("false")
        ]
        public string ExternalPassword
        {
            get
            {
                // Written from the matched source alongside ExternalUser; empty when never set.
                object o = ViewState["ExternalPassword"];
                if (o != null)
                {
                    return (string)o;
                }

                return "";
            }

            set
            {
                ViewState["ExternalPassword"] = value;
            }
        }
        /// <summary>
        /// Path waiting to be selected in OnLoad, with trailing slashes removed; the setter stores
        /// it only outside VSSMode.
        /// </summary>
        string _selectedPath = string.Empty;
        /// <summary>
        /// True only around the Select call in OnLoad, so OnSelectedNodeChanged can hold back the
        /// event for that selection.
        /// </summary>
        bool _bSelectingInCode = false;


        public string SelectedPath
        {
            get
            {
                // The getter gives the ValuePath of the selected node, or an empty string when
                // nothing is selected.
                if (SelectedNode != null)
                    return SelectedNode.ValuePath;
                else
                    return string.Empty;
            }
            set
            {
                // Trailing slashes are stripped so the path matches node value paths, e.g.
                // "$/a/b/" becomes "$/a/b".
                string strNodePath = value.TrimEnd('/');

                if (VSSMode)
                {
                    ExternalHierarchicalData externalHierarchicalData = new ExternalHierarchicalData(_vssOps, ExternalID, value);

                    Node rootNode = new Node(this, false, externalHierarchicalData);
                }
                else // Default to repotree
                {
                    _selectedPath = strNodePath;
                }
            }
        }

        public VaultRepository CurrentRepository
        {
            get
            {
                // Returns the field as set from outside; populating and permission checks read
                // Repository instead, which looks the tree up on each call.
                return _currentRepository;
            }
        }

        public VaultRepository _currentRepository;

        protected override TreeNode CreateNode()
        {
            // The TreeView calls this when it rebuilds nodes, for example from view state, so
            // those nodes are Node instances with the folder image.
            return new Node(this, false);
        }


        public RepositoryTree()
        {
            CollapseImageUrl = "../Style/Images/openarrow.png";
            ExpandImageUrl = "../Style/Images/closedarrow.png";

        }

        public override void Dispose()
        {
            if (_vssOps != null)
            {
                _vssOps.Dispose();
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // The base call runs first; the rest wires population, binding and selection before
            // any load-phase code runs.
            base.OnInit(e);

            // the external source credentials are kept in view state, so have it encrypted
            Page.RegisterRequiresViewStateEncryption();

            EnableViewState = true;
            PopulateNodesFromClient = Type.GetType("Mono.Runtime") == null; // Mono's client-side populate sends a node's value without its path
            EnableClientScript = true;

            TreeNodePopulate += new TreeNodeEventHandler(RepositoryTree_TreeNodePopulate);

            if (!Page.IsPostBack)
            {
                // Only the first request sets the depth, so on postbacks the expand state restored
                // from view state is kept.
                ExpandDepth = 1;
            }



            // Maps the Text and Path of RepositoryHierarchicalData items to each bound node's text
            // and value.
            TreeNodeBinding nodeBinding = new TreeNodeBinding();
            nodeBinding.TextField = "Text";
            nodeBinding.ValueField = "Path";
            nodeBinding.DataMember = "RepositoryHierarchicalData";

            TreeNodeDataBound += new TreeNodeEventHandler(RepositoryTree_TreeNodeDataBound);
            ShowExpandCollapse = true;

            DataBindings.Add(nodeBinding);
        }

        private void RepositoryTree_TreeNodeDataBound(object sender, TreeNodeEventArgs e)
        {
            // Every data-bound node starts collapsed, and one bound without children is set to
            // load them when expanded.
            e.Node.Expanded = false;
            if (e.Node.ChildNodes.Count == 0)
            {
                e.Node.PopulateOnDemand = true;
            }
        }

        public void RepositoryTree_TreeNodeRefresh(string nodePath)
        {
            // Drops the node's children and reloads them at once. Clearing PopulateOnDemand keeps
            // a later expansion from loading them a second time; a path not in the tree does
            // nothing.
            TreeNode node = FindNode(nodePath);
            if (node != null)
            {
                node.ChildNodes.Clear();
                node.PopulateOnDemand = false;
                private_TreeNodePopulate(node);
            }
        }

        private void RepositoryTree_TreeNodePopulate(object sender, TreeNodeEventArgs e)
        {
            private_TreeNodePopulate(e.Node);
        }

        /// <summary>
        /// Appends children under node, using node.ValuePath as the source path. It never clears
        /// existing children, so callers that reload must clear them first.
        /// </summary>
        private void private_TreeNodePopulate(TreeNode node)
        {

            if (VSSMode)
            {
                // The connection is made once per control instance. If no source matches
                // ExternalID, path, user and password stay null and are passed on as null.
                if (_vssOps == null)
                {
                    _vssOps = new VSSOperations();

                    // llookup the user\passwords
                    VaultExternalSource[] externalSources = null;
                    VaultServiceAPI.ListExternalSources(out externalSources);
                    string path = null;
                    string user = null;
                    string password = null;

                    foreach (VaultExternalSource vaultExternalSource in externalSources)
                    {
                        if (vaultExternalSource.ExternalID == ExternalID)
                        {
                            path = vaultExternalSource.Path;
                            user = vaultExternalSource.Username;
                            password = vaultExternalSource.Password;

                            if (vaultExternalSource.ImpersonatedUser != null && vaultExternalSource.ImpersonatedUser != string.Empty)
                            {
                                _vssOps.ImpersonationUser = vaultExternalSource.ImpersonatedUser;
                                _vssOps.ImpersonatedPassword = vaultExternalSource.ImpersonatedPassword;
                                _vssOps.DoImpersonation = true;
                            }
                            break;
                        }
                    }

                    _vssOps.ConnectToVSSDatabase(path, user, password);
                    ExternalPath = path;
                    ExternalUser = user;
                    ExternalPassword = password;
                }

                ExternalHierarchicalData extNode = new ExternalHierarchicalData(_vssOps, ExternalID, node.ValuePath);
                ExternalHierarchicalEnumerable enumerable = extNode.GetChildren() as ExternalHierarchicalEnumerable;
                foreach (ExternalHierarchicalData extChild in enumerable)
                {
                    Node child = new Node(this, false, extChild);
                    // A child with subfolders loads them on expansion; one without is final and
                    // shows no expander to populate.
                    if (extChild.HasChildren && ((child.ChildNodes.Count) == 0))
                        child.PopulateOnDemand = true;
                    else
                        child.PopulateOnDemand = false;
                    node.ChildNodes.Add(child);
                }
            }
            else // Default to repotree
            {
                // With no usable repository ID, for example -1 when neither query string nor
                // session has one, nothing is added.
                if (RepID <= 0)
                {
                    return;
                }

                RepositoryHierarchicalData data = new RepositoryHierarchicalData(DataSource as RepositoryDataSource, node.ValuePath, this.Repository);
                bool checkPermissions = CheckPermissions && Repository.SecurityEnabled;
                // A denied parent keeps no children at all, even though each child is checked
                // again below.
                if (checkPermissions && !HasPermission(node.ValuePath))
                { 
                    // if user has no permission to node, drop any subnodes
                    return;
                }

                // getting children (folders) automatically filters by permissions in VaultFolder.GetNonRecursiveSubFolderNames
                RepositoryHierarchicalEnumerable enumerable = data.GetChildren() as RepositoryHierarchicalEnumerable;
                foreach (RepositoryHierarchicalData child in enumerable)
                {
                    bool hasPermission = true;
                    if (checkPermissions)
                    {
                        // Each child is checked on its own, so a parent can show only some of its
                        // folders.
                        hasPermission = HasPermission(child.Path);
                    }
                    if (hasPermission)
                    {
                        Node childNode = new Node(this, false, child);
                        if (child.HasChildren && ((childNode.ChildNodes.Count) == 0))
                            childNode.PopulateOnDemand = true;
                        else
                            childNode.PopulateOnDemand = false;
                        node.ChildNodes.Add(childNode);
                    }
                }
            }


        }


        public bool HasPermission(string path)
        {
            // The first step gets a pooled connection, loads the user's rights for Repository,
            // then checks the get right on path. Any failure in getting the connection, the login
            // or the rights returns false, and the connection is closed on each of those exits
            // before the check.
            VaultSqlConn _sqlConn = null;       // let API create it from the connpool pool

            int err = VaultServiceAPISystem.GetOpenSqlConn(out _sqlConn);
            if (err != 0)
                return false;
            
            VaultLoginInfo info;
            try
            {
                info = VaultLoginInfo.Current;
            }
            catch (NoLoginInfoException)
            {
                _sqlConn.CloseConn();
                return false;
            }

            VaultUserSecurityRights vusr = new VaultUserSecurityRights(info.LoginVaultUser.UserID, true);

            err = vusr.LoadPermissions(_sqlConn, Repository);

            if (err != 0)
            {
                _sqlConn.CloseConn();
                return false;
            }

            _sqlConn.CloseConn();
            _sqlConn = null;

            if (!VaultServiceAPI.CheckPermissions(
                      Repository,
                      path,
                      (uint)rightsType.get,
                      vusr))
            {
                // On a denial, the folder stays visible if some deeper folder grants a right, so
                // the user can still reach it.
                return CheckSubFolderPermissions(path, vusr);
            }

            return true;
        }

        public bool CheckSubFolderPermissions(string strFolder, VaultUserSecurityRights vusr)
        {
            foreach (VaultUserSecurityRightItem vItem in vusr.VaultUserSecurityItems.Values)
            {
                // Case-insensitive prefix test on strFolder plus '/', so "$/a" matches "$/a/b" but
                // not "$/ab"; any right above 0 counts.
                if (vItem.FullPath.ToLower().StartsWith((strFolder + '/').ToLower()))
                {
                    // check for get
                    if (vItem.SecurityRight > 0)
                        return true;
                }
            }
            return false;

        }

        private void CreateTreeToSelectedNode(string path, bool refreshOnTheWay)
        {
            // The path is walked one segment at a time. For "$/a/b" the segments are "$", "a",
            // "b". Step 0 expands "$". Step 1 looks up the "$/a" built by RepositoryPath.Combine,
            // populating "$" if it is missing. Step 2 does the same for "$/a/b" under "$/a".
            string[] strSplitChildren = path.Split('/');
            string strCheckNode = strSplitChildren[0];
            TreeNode searchForNode = FindNode(strCheckNode);
            for (int i = 0; searchForNode != null && i < strSplitChildren.Length; i++) // a path outside the tree opens nothing
            {
                searchForNode.PopulateOnDemand = false;
                searchForNode.Expanded = true;
                // this will pull in the next level 
                TreeNode newSearchForNode = FindNode(strCheckNode);
                if (newSearchForNode == null)
                {
                    // populate this node
                    private_TreeNodePopulate(searchForNode);
                    newSearchForNode = FindNode(strCheckNode);
                }
                else if (refreshOnTheWay)
                {
                    // With refreshOnTheWay, a child that is already present has its own children
                    // reloaded before the walk goes on.
                    RepositoryTree_TreeNodeRefresh(strCheckNode);
                }
                searchForNode = newSearchForNode;
                if (searchForNode == null)
                    break;
                if (i + 1 < strSplitChildren.Length)
                {
                    strCheckNode = RepositoryPath.Combine(newSearchForNode.ValuePath, strSplitChildren[i + 1]);
                }
            }
            TreeNode resultNode = FindNode(strCheckNode);
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The pending path is built into the tree without refreshing and then selected; an
            // empty path skips all of this.
            if (_selectedPath != null && _selectedPath.Length > 0)
            {
                TreeNode selNode = FindNode(_selectedPath);
                if (selNode == null) // IF we didn't already see it in the FIndKnownNodes
                {
                    // create tree nodes until we find it
                    CreateTreeToSelectedNode(_selectedPath, false);
                    selNode = FindNode(_selectedPath);


                }
                _bSelectingInCode = true; // Mono raises SelectedNodeChanged for a selection made in code; .NET does not
                if (selNode != null) // a path that is gone selects nothing
                    selNode.Select();
                _bSelectingInCode = false;
            }


        }

        public void OpenToPath(string path)
        {
            // Opens the tree down to path, reloading levels already loaded on the way; unlike
            // OnLoad it selects nothing.
            if (path != null && path.Length > 0)
            {
                TreeNode selNode = FindNode(path);
                if (selNode == null) // IF we didn't already see it in the FIndKnownNodes
                {
                    // create tree nodes until we find it
                    CreateTreeToSelectedNode(path, true);
                    selNode = FindNode(path);
                }
            }
        }



        protected override void OnSelectedNodeChanged(EventArgs e)
        {
            // Records the new selection through the SelectedPath setter; the event reaches
            // handlers only for a selection the user made.
            SelectedPath = SelectedNode.ValuePath;
            if (!_bSelectingInCode)
                base.OnSelectedNodeChanged(e);
        }

        // Start of Helper Methods

        int RepID
        {
            get
            {
                // The query string takes precedence over the session; a query value that is not a
                // number makes int.Parse throw, and neither source gives -1.
                if (Page.Request.QueryString["repID"] != null)
                {
                    return int.Parse(Page.Request.QueryString["repID"]);
                }
                else if (this.Page.Session["RepID"] != null)
                {
                    return (int)this.Page.Session["RepID"];
                }
                else
                {
                    return -1;
                }
            }
        }

        public VaultRepository Repository
        {
            get
            {
                // The current tree for RepID comes from the TreeManager in application state and
                // is fetched again on every access; IDs of 0 or below give null.
                if (RepID > 0)
                {
                    VaultServiceAPILib.VaultTreeManager TreeManager =
                        (VaultServiceAPILib.VaultTreeManager)VaultServiceBase.ApplicationState.Instance["TreeManager"];
                    VaultRepository _repository;
                    TreeManager.GetCurrentTree(RepID, out _repository);
                    return _repository;
                }
                else
                {
                    return null;
                }
            }
        }

        bool ExistsInRepository(string path)
        {
            int nIndex = 0;
            VaultFSObjects pObjs = null;
            Repository.GetObjectsByPath(path, out pObjs, out nIndex);
            // True only when the path resolves and its last object is a folder.
            return ((pObjs != null) && (pObjs.Count > 0) && (pObjs[pObjs.Count - 1] is VaultFolder));
        }






        static bool Equal(string s1, string s2)
        {
            // Case-insensitive equality of the two strings.
            return string.Compare(s1, s2, true) == 0;
        }

    }
}
