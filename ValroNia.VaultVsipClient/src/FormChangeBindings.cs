using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.VisualStudio.Shell.Interop;
using VaultLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Lists the solution and its loaded projects with their source control bindings (server,
	/// repository folder, whether connected or offline) and binds or unbinds the selected one.
	/// Binding logs in, lets the user find the item's folder in the repository (which becomes
	/// the working folder of the item's disk folder) and writes the binding into the solution or
	/// project file; unbinding removes it. A project of a bound solution goes by the solution's
	/// binding: it is bound to the solution's repository and unbound only with the solution.
	/// </summary>
	internal class FormChangeBindings : Form
	{
		private Label labelItems;
		private ListView listViewBindings;
		private ColumnHeader columnName;
		private ColumnHeader columnLocalFolder;
		private ColumnHeader columnServer;
		private ColumnHeader columnRepositoryFolder;
		private ColumnHeader columnStatus;
		private Button buttonBind;
		private Button buttonUnbind;
		private Button buttonClose;

		private readonly IntPtr _hwndOwner;

		public FormChangeBindings(IntPtr hwndOwner)
		{
			_hwndOwner = hwndOwner;
			InitializeComponent();
			this.Text = "Change " + Brander.ShortProductName + " Bindings";
			FillBindings();
		}

		/// <summary>
		/// The solution or project of the selected row; null when none is selected.
		/// </summary>
		private SolutionOrProject SelectedItem
		{
			get { return listViewBindings.SelectedItems.Count == 0 ? null : (SolutionOrProject)listViewBindings.SelectedItems[0].Tag; }
		}

		private void FillBindings()
		{
			SolutionOrProject selected = SelectedItem;
			string strSelectedPath = selected == null ? null : selected.FilePath;

			listViewBindings.BeginUpdate();
			listViewBindings.Items.Clear();
			List<SolutionOrProject> items = new List<SolutionOrProject>();
			if (Solution.Instance.Exists)
				items.Add(Solution.Instance);
			foreach (IVsHierarchy hierarchy in SolutionOrProject.GetLoadedControllableProjectList())
				items.Add(new Project(hierarchy));

			foreach (SolutionOrProject sop in items)
			{
				string strServer = string.Empty;
				string strRepositoryFolder = string.Empty;
				string strStatus = "Not bound";
				ControlledSolutionOrProject csop = sop.Controlled;
				if (csop != null)
				{
					strServer = csop.Repository.Server;
					if (csop.IsLive)
					{
						strRepositoryFolder = csop.RepositoryFolderPath;
						strStatus = "Connected";
					}
					else
					{
						strStatus = RepositorySettings.IsOffline(csop.Repository.Guid) ? "Offline" : "Not connected";
					}
				}
				string strName = (sop is Solution) ? "Solution: " + sop.Name : sop.Name;
				ListViewItem lvi = new ListViewItem(new string[] { strName, sop.DiskFolderPath, strServer, strRepositoryFolder, strStatus });
				lvi.Tag = sop;
				lvi.Selected = strSelectedPath != null && FilePathUtil.AreEqual(strSelectedPath, sop.FilePath);
				listViewBindings.Items.Add(lvi);
			}
			listViewBindings.EndUpdate();
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			SolutionOrProject sop = SelectedItem;
			bool bIsSolution = sop is Solution;
			buttonBind.Enabled = sop != null && !sop.IsControlled;
			// A project of a bound solution keeps its binding while the solution has one.
			buttonUnbind.Enabled = sop != null && sop.IsControlled && (bIsSolution || !ControlledSolution.Exists);
		}

		/// <summary>
		/// Binds the solution or project to the repository the client is logged in to.
		/// </summary>
		private void Bind(SolutionOrProject sop)
		{
			if (!Vault.Instance.LogIn(_hwndOwner))
				return;
			Repository repository = Vault.Instance.Repository;

			ControlledSolutionOrProject csop;
			if (sop is Solution)
			{
				csop = ControlledSolution.Create(repository);
			}
			else
			{
				if (ControlledSolution.Exists && ControlledSolution.Instance.Repository.Guid != repository.Guid)
				{
					MessageBox.Show(this, string.Format("The solution is bound to {0}; its projects can be bound only to the same repository.", ControlledSolution.Instance.Repository.Name),
						this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				csop = ControlledProject.Manager.Create((Project)sop, VaultVsipClient.Instance.SlnWorkingFolderTree, repository);
			}

			bool bBound = false;
			try
			{
				// The user finds the item's folder in the repository; it becomes the working
				// folder of the item's disk folder.
				if (Vault.Instance.MakeProjectFolderIntoWorkingFolder(csop))
				{
					csop.GoLive();
					csop.SaveBindingInfo();
					csop.UpdateKnownChanges(true);
					bBound = true;
				}
			}
			catch (Exception e)
			{
				Logger.Log.WriteLine_Urgent(e);
				Vault.Instance.GCI.ShowCommandException(e, this);
			}
			finally
			{
				if (!bBound)
					Forget(csop);
			}
		}

		/// <summary>
		/// Removes the binding of the solution (with those of all its projects) or of a project,
		/// and writes the files without it.
		/// </summary>
		private void Unbind(SolutionOrProject sop)
		{
			if (MessageBox.Show(this, string.Format("Remove the source control binding of {0}?", sop.Name), this.Text,
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;

			try
			{
				if (sop is Solution)
				{
					foreach (ControlledProject cp in ControlledProject.Manager.ControlledProjects)
					{
						ControlledProject cpToDestroy = cp;
						ControlledProject.Manager.Destroy(ref cpToDestroy).SaveBindingInfo();
					}
					ControlledSolution.Destroy();
					Solution.Instance.SaveBindingInfo();
				}
				else
				{
					ControlledProject cp = (ControlledProject)sop.Controlled;
					ControlledProject.Manager.Destroy(ref cp).SaveBindingInfo();
				}
			}
			catch (Exception e)
			{
				Logger.Log.WriteLine_Urgent(e);
				Vault.Instance.GCI.ShowCommandException(e, this);
			}
		}

		/// <summary>
		/// Drops a binding that was made but not finished; nothing was written for it.
		/// </summary>
		private static void Forget(ControlledSolutionOrProject csop)
		{
			if (csop is ControlledSolution)
			{
				ControlledSolution.Destroy();
			}
			else
			{
				ControlledProject cp = (ControlledProject)csop;
				ControlledProject.Manager.Destroy(ref cp);
			}
		}

		private void buttonBind_Click(object sender, EventArgs e)
		{
			SolutionOrProject sop = SelectedItem;
			if (sop == null)
				return;
			Bind(sop);
			SolutionNodeManager.RefreshAllNodes();
			FillBindings();
		}

		private void buttonUnbind_Click(object sender, EventArgs e)
		{
			SolutionOrProject sop = SelectedItem;
			if (sop == null)
				return;
			Unbind(sop);
			SolutionNodeManager.RefreshAllNodes();
			FillBindings();
		}

		private void listViewBindings_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		private void InitializeComponent()
		{
			this.labelItems = new Label();
			this.listViewBindings = new ListView();
			this.columnName = new ColumnHeader();
			this.columnLocalFolder = new ColumnHeader();
			this.columnServer = new ColumnHeader();
			this.columnRepositoryFolder = new ColumnHeader();
			this.columnStatus = new ColumnHeader();
			this.buttonBind = new Button();
			this.buttonUnbind = new Button();
			this.buttonClose = new Button();
			this.SuspendLayout();
			// 
			// labelItems
			// 
			this.labelItems.Location = new Point(12, 9);
			this.labelItems.Name = "labelItems";
			this.labelItems.Size = new Size(500, 16);
			this.labelItems.Text = "Solution and projects:";
			// 
			// listViewBindings
			// 
			this.listViewBindings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.listViewBindings.Columns.AddRange(new ColumnHeader[] { this.columnName, this.columnLocalFolder, this.columnServer, this.columnRepositoryFolder, this.columnStatus });
			this.listViewBindings.FullRowSelect = true;
			this.listViewBindings.HideSelection = false;
			this.listViewBindings.Location = new Point(12, 28);
			this.listViewBindings.MultiSelect = false;
			this.listViewBindings.Name = "listViewBindings";
			this.listViewBindings.Size = new Size(600, 260);
			this.listViewBindings.View = View.Details;
			this.listViewBindings.SelectedIndexChanged += new EventHandler(this.listViewBindings_SelectedIndexChanged);
			this.columnName.Text = "Solution/Project";
			this.columnName.Width = 140;
			this.columnLocalFolder.Text = "Local Folder";
			this.columnLocalFolder.Width = 170;
			this.columnServer.Text = "Server";
			this.columnServer.Width = 80;
			this.columnRepositoryFolder.Text = "Repository Folder";
			this.columnRepositoryFolder.Width = 130;
			this.columnStatus.Text = "Status";
			this.columnStatus.Width = 76;
			// 
			// buttonBind
			// 
			this.buttonBind.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.buttonBind.Location = new Point(12, 298);
			this.buttonBind.Name = "buttonBind";
			this.buttonBind.Size = new Size(75, 23);
			this.buttonBind.Text = "&Bind...";
			this.buttonBind.Click += new EventHandler(this.buttonBind_Click);
			// 
			// buttonUnbind
			// 
			this.buttonUnbind.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.buttonUnbind.Location = new Point(93, 298);
			this.buttonUnbind.Name = "buttonUnbind";
			this.buttonUnbind.Size = new Size(75, 23);
			this.buttonUnbind.Text = "&Unbind";
			this.buttonUnbind.Click += new EventHandler(this.buttonUnbind_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonClose.DialogResult = DialogResult.OK;
			this.buttonClose.Location = new Point(537, 298);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new Size(75, 23);
			this.buttonClose.Text = "Close";
			// 
			// FormChangeBindings
			// 
			this.AcceptButton = this.buttonClose;
			this.CancelButton = this.buttonClose;
			this.ClientSize = new Size(624, 333);
			this.Controls.Add(this.labelItems);
			this.Controls.Add(this.listViewBindings);
			this.Controls.Add(this.buttonBind);
			this.Controls.Add(this.buttonUnbind);
			this.Controls.Add(this.buttonClose);
			this.MinimizeBox = false;
			this.Name = "FormChangeBindings";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
	}
}
