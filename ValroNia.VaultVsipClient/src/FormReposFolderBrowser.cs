using System;
using System.Drawing;
using System.Windows.Forms;

using VaultLib;
using VaultClientOperationsLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Lets the user pick a folder of the repository the client is logged in to. The tree shows
	/// the root's folders and fills in a folder's subfolders when it is expanded.
	/// </summary>
	internal class FormReposFolderBrowser : Form
	{
		protected TreeView treeViewFolders;
		protected Label labelPrompt;
		protected Button buttonOK;
		private Button buttonCancel;

		public FormReposFolderBrowser()
		{
			InitializeComponent();
			this.Text = "Browse " + Brander.ShortProductName + " Repository";
			VaultClientFolder root = Vault.Instance.IsLoggedIntoRepository ? Vault.Instance.CI.Repository.Root : null;
			if (root != null)
			{
				TreeNode rootNode = NewNode(root);
				treeViewFolders.Nodes.Add(rootNode);
				rootNode.Expand();
			}
			UpdateOK();
		}

		/// <summary>
		/// The chosen folder; null when none is selected.
		/// </summary>
		public VaultClientFolder SelectedRepositoryFolder
		{
			get { return treeViewFolders.SelectedNode == null ? null : (VaultClientFolder)treeViewFolders.SelectedNode.Tag; }
		}

		/// <summary>
		/// The repository path of the chosen folder ("$/..."); null when none is selected.
		/// </summary>
		public string SelectedRepositoryPath
		{
			get
			{
				VaultClientFolder folder = SelectedRepositoryFolder;
				return folder == null ? null : folder.FullPath;
			}
		}

		private void InitializeComponent()
		{
			this.labelPrompt = new Label();
			this.treeViewFolders = new TreeView();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// 
			// labelPrompt
			// 
			this.labelPrompt.Location = new Point(12, 9);
			this.labelPrompt.Name = "labelPrompt";
			this.labelPrompt.Size = new Size(360, 20);
			this.labelPrompt.Text = "Select a repository folder:";
			// 
			// treeViewFolders
			// 
			this.treeViewFolders.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.treeViewFolders.HideSelection = false;
			this.treeViewFolders.Location = new Point(12, 32);
			this.treeViewFolders.Name = "treeViewFolders";
			this.treeViewFolders.Size = new Size(360, 260);
			this.treeViewFolders.BeforeExpand += new TreeViewCancelEventHandler(this.treeViewFolders_BeforeExpand);
			this.treeViewFolders.AfterSelect += new TreeViewEventHandler(this.treeViewFolders_AfterSelect);
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new Point(216, 302);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(297, 302);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			// 
			// FormReposFolderBrowser
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(384, 337);
			this.Controls.Add(this.labelPrompt);
			this.Controls.Add(this.treeViewFolders);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.MinimizeBox = false;
			this.Name = "FormReposFolderBrowser";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// A node for folder, with a placeholder child when the folder has subfolders, so that it
		/// can be expanded.
		/// </summary>
		private static TreeNode NewNode(VaultClientFolder folder)
		{
			TreeNode node = new TreeNode(folder.Name);
			node.Tag = folder;
			if (folder.Folders != null && folder.Folders.Count > 0)
				node.Nodes.Add(new TreeNode());
			return node;
		}

		private void treeViewFolders_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			// The placeholder (a node without a folder) is replaced by the real subfolders.
			if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Tag == null)
			{
				e.Node.Nodes.Clear();
				VaultClientFolder folder = (VaultClientFolder)e.Node.Tag;
				foreach (VaultClientFolder sub in folder.Folders)
					e.Node.Nodes.Add(NewNode(sub));
			}
		}

		private void treeViewFolders_AfterSelect(object sender, TreeViewEventArgs e)
		{
			UpdateOK();
		}

		/// <summary>
		/// OK is enabled when the selected folder may be chosen.
		/// </summary>
		protected void UpdateOK()
		{
			VaultClientFolder folder = SelectedRepositoryFolder;
			buttonOK.Enabled = folder != null && IsAcceptable(folder);
		}

		/// <summary>
		/// Whether the folder may be chosen; every folder may here.
		/// </summary>
		protected virtual bool IsAcceptable(VaultClientFolder folder)
		{
			return true;
		}
	}
}
