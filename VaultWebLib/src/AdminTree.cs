using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VaultWebLib
{
	/// <summary>
	/// Navigation tree for the admin pages. Because view state is off, the nodes are rebuilt on
	/// every request, and the selected and expanded nodes are carried between requests in the
	/// session keys "at_selected" and "at_expanded".
	/// </summary>
	public class AdminTree : System.Web.UI.WebControls.TreeView
	{

		/// <summary>
		/// Nodes must exist before OnLoad, which looks up the saved selection and expansion paths
		/// against them.
		/// </summary>
		protected override void OnInit(System.EventArgs e)
		{
			base.OnInit(e);

			// set the correct images used for expanding and collapsing the tree
			this.CollapseImageUrl = "../Style/Images/openarrow.png";
			this.ExpandImageUrl = "../Style/Images/closedarrow.png";

			// really no need for viewstate in this smallish tree
			this.EnableViewState = false;

			// give us information about what admin module the user is visiting as well
			// temporarily not using these values because switching values causes post backs
			// in the tree to fail
			Helpers.RequestedRepID(this.Page.Request);
			Helpers.RequestedPID(this.Page.Request);
			int userID = Helpers.LoggedInUserID();

			// Only global administrators get the Server Settings branch and the default repository
			// settings under Repositories.
			bool isGlobalAdmin = Helpers.IsGlobalAdmin(this.Page.Session);

			// always add the default node for repository settings here
			System.Web.UI.WebControls.TreeNode repNodes = new System.Web.UI.WebControls.TreeNode("Source Control Repositories", "Repositories.aspx");

			if (isGlobalAdmin)
			{
				TreeNode settingsNode = new TreeNode("Server Settings", string.Empty);
				// A header with no page of its own: clicking it raises no selection, so it never
				// redirects.
				settingsNode.SelectAction = TreeNodeSelectAction.None;
            settingsNode.ChildNodes.Add(new TreeNode("Users", "Users.aspx"));
            settingsNode.ChildNodes.Add(new TreeNode("Groups", "Groups.aspx"));
            settingsNode.ChildNodes.Add(new TreeNode("Licenses", "Licenses.aspx"));
            settingsNode.ChildNodes.Add(new TreeNode("Logging", "Logging.aspx"));
            settingsNode.ChildNodes.Add(new TreeNode("Handoff Sources", "Admin/HandoffSources.aspx"));
            settingsNode.ChildNodes.Add(new TreeNode("Email Settings", "EmailSettings.aspx"));
            settingsNode.ChildNodes.Add(new TreeNode("Advanced Settings", "AdvancedSettings.aspx"));
            settingsNode.ChildNodes.Add(new TreeNode("Backup/Restore", "BackupRestore.aspx"));
            settingsNode.ChildNodes.Add(new TreeNode(VaultLib.Brander.ProductName + " Plugins", "PluginConfiguration.aspx"));
            if (VaultLib.Brander.IsVaultPro())
            {
                settingsNode.ChildNodes.Add(new TreeNode("Item Tracking Fields", "/" + VaultLib.Brander.VirtualWorkItemDirName + "/ListDatabaseOpts.aspx"));
            }
				
				Nodes.Add(settingsNode);
				settingsNode.Expanded = true;

				// "default" in place of a numeric repid makes the same pages edit the settings new
				// repositories start with.
				TreeNode defaultRepNodeSettings = new TreeNode("Default Repository Settings",
					"Repository.aspx?repid=default");
            defaultRepNodeSettings.ChildNodes.Add(new TreeNode("Repository Access", "RepositoryAccess.aspx?repid=default"));
            defaultRepNodeSettings.ChildNodes.Add(new TreeNode("File Types", "FileTypes.aspx?repid=default"));
            defaultRepNodeSettings.ChildNodes.Add(new TreeNode("Keyword Expansion", "KeywordExpansion.aspx?repid=default"));

				// add the Default Repository settings node to the Repositories node
				repNodes.ChildNodes.Add(defaultRepNodeSettings);
			}

			// add repository info
			VaultServiceBase.VaultRepositoryInfoColl repInfos;
			// Repositories are listed only on NoError with a non-empty result; on any failure the
			// Repositories node is still added, holding at most the default settings node.
			int vscReturn = VaultServiceAPILib.VaultAdminServiceAPI.GetUserRepositories(userID, true, out repInfos);
			if (vscReturn == (int)VaultServiceBase.VaultServiceErrors.NoError
            && repInfos != null && repInfos.Count > 0)
			{
				foreach (VaultLib.VaultRepositoryInfo repInfo in repInfos)
				{
					int repID = repInfo.RepID;
					string repIDStr = repID.ToString();
					System.Web.UI.WebControls.TreeNode repNode = new System.Web.UI.WebControls.TreeNode(repInfo.RepName, "Repository.aspx?repid=" + repIDStr);
               repNode.ChildNodes.Add(new TreeNode("Groups", "Groups.aspx?repid=" + repIDStr));
               repNode.ChildNodes.Add(new TreeNode("Repository Access", "RepositoryAccess.aspx?repid=" + repIDStr));
               repNode.ChildNodes.Add(new TreeNode("Folder Security", "FolderSecurity.aspx?repid=" + repIDStr));
               repNode.ChildNodes.Add(new TreeNode("Undo Check Out", "UndoCheckOut.aspx?repid=" + repIDStr));
               repNode.ChildNodes.Add(new TreeNode("Rebind Projects", "Admin/Rebind.aspx?repid=" + repIDStr));
               repNode.ChildNodes.Add(new TreeNode("Obliterate", "Obliterate.aspx?repid=" + repIDStr));
               repNode.ChildNodes.Add(new TreeNode("File Types", "FileTypes.aspx?repid=" + repIDStr));
               repNode.ChildNodes.Add(new TreeNode("Keyword Expansion", "KeywordExpansion.aspx?repid=" + repIDStr));
               repNode.ChildNodes.Add(new TreeNode("Find in Files", "Admin/FindInFiles.aspx?repid=" + repIDStr));
               repNode.ChildNodes.Add(new TreeNode("Shadow Folders", "Admin/ShadowFolders.aspx?repid=" + repIDStr));
               repNode.ChildNodes.Add(new TreeNode("Statistics", "RepositoryStats.aspx?repid=" + repIDStr));
					repNode.Expanded = false;
					repNodes.ChildNodes.Add(repNode);
				}
			}
			Nodes.Add(repNodes);

			// Mantis project access
			if (VaultLib.Brander.IsVaultPro())
			{
				MantisLib.MantisProjectColl projects;
				// add node for mantis projects
				vscReturn = VaultServiceAPILib.VaultAdminServiceAPI.GetUserProjects(userID, true, out projects);
            // Global administrators always see the projects node, even with no projects; a null
            // project list counts as empty and the return code is not checked here.
            if (isGlobalAdmin || (projects != null && projects.Count > 0))
				{
					System.Web.UI.WebControls.TreeNode projectNodes = new System.Web.UI.WebControls.TreeNode("Item Tracking Projects", "Projects.aspx");
					if (projects != null && projects.Count > 0)
					{
						foreach (MantisLib.MantisProject project in projects)
						{
							string projectIDStr = project.ID.ToString();
							System.Web.UI.WebControls.TreeNode projectNode =
								new System.Web.UI.WebControls.TreeNode(project.Name, "Project.aspx?pid=" + projectIDStr);
                     projectNode.ChildNodes.Add(new TreeNode("Groups", "Groups.aspx?pid=" + projectIDStr));
                     projectNode.ChildNodes.Add(new TreeNode("Project Access", "Admin/ProjectAccess.aspx?pid=" + projectIDStr));
                     projectNode.ChildNodes.Add(new TreeNode("Categories", "Admin/Categories.aspx?pid=" + projectIDStr));
                     projectNode.ChildNodes.Add(new TreeNode("Milestones", "Admin/Milestones.aspx?pid=" + projectIDStr));
							projectNodes.ChildNodes.Add(projectNode);
						}
					}
					this.Nodes.Add(projectNodes);
				}
			}

			// collapse all of the TreeViews Nodes here so that we return to a standard state
			CollapseAll();

		}

		private void AdminTree_SelectedNodeChanged(object sender, EventArgs e)
		{
			AdminTree t = (AdminTree)sender;
			// Expanded before the state is captured so the selected node is saved as expanded.
			t.SelectedNode.Expand();

			// now save our state to the sessions
			ArrayList expandedNodes = new ArrayList();

			foreach (TreeNode node in this.Nodes)
			{
				GetExpandedState(node, ref expandedNodes);
			}

			// Session is written before the redirect, because Response.Redirect ends the request
			// and nothing after it runs.
			this.Page.Session["at_expanded"] = expandedNodes;
			this.Page.Session["at_selected"] = t.SelectedNode.ValuePath;

			// Values are relative to the site's root folder (this control's) or rooted, wherever the current
			// page is.
			if (t.SelectedNode.Value != string.Empty)
				this.Page.Response.Redirect(ResolveUrl(t.SelectedNode.Value));
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls ();
		}

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);

			// Selection is restored on every request, postbacks included; a saved path that no
			// longer matches a node, such as a repository the user lost access to, is ignored.
			// A click in this tree is the exception: its node must change the selection to
			// navigate, even when it is the saved one.
			if (this.Page.Session["at_selected"] != null && this.Page.Request.Form["__EVENTTARGET"] != this.UniqueID)
			{
				string selectedPath = (string)this.Page.Session["at_selected"];
				TreeNode node = this.FindNode(selectedPath);
				if (node != null)
				{
					node.Select();
				}
			}

			// Selecting a node saves the tree state and redirects to the page stored in the node's
			// Value. Subscribed after the saved selection is restored, because under Mono Select()
			// in code raises SelectedNodeChanged too, which would redirect every request.
			SelectedNodeChanged += new EventHandler(AdminTree_SelectedNodeChanged);

			// only do this if this is the first time the page has loaded
			if (!this.Page.IsPostBack)
			{
				ArrayList expandedNodes = (ArrayList)this.Page.Session["at_expanded"];

				// hacky thing here, we'll use an empty string always exists - so it always gets
				// removed here

				if (expandedNodes == null)
				{
					expandedNodes = new ArrayList();
               expandedNodes.Add("");
					this.Page.Session["at_expanded"] = expandedNodes;
				}

				// The loop reads a snapshot, so changes made to the session list while nodes
				// expand cannot break the enumeration.
				ArrayList copiedNodes = (ArrayList)expandedNodes.Clone();
				foreach (string nodeValuePath in copiedNodes)
				{
					TreeNode node = FindNode(nodeValuePath);
					if (node != null)
					{
						node.Expand();
					}
				}
			}

		}

		/// <summary>
		/// Depth-first, parent before children. Collapsed nodes are still walked so expanded
		/// descendants are recorded. A repository node under Repositories gives
		/// "Repositories.aspx/Repository.aspx?repid=3".
		/// </summary>
		public void GetExpandedState(TreeNode n, ref ArrayList expandedNodes)
		{
			if (n.Expanded == true)
			{
				expandedNodes.Add(n.ValuePath);
			}

			foreach (TreeNode c in n.ChildNodes)
			{
				GetExpandedState(c, ref expandedNodes);
			}
		}

		protected override void OnUnload(System.EventArgs e)
		{
			base.OnUnload(e);
		}
	}
}
