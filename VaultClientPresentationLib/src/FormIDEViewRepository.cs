/*
 * A modal dialog lets the user pick a repository folder from an embedded RepositoryExplorer tree
 * and a local working folder, then exposes both through RepositoryPath and WorkingFolder. The
 * constructor only stores options; the Load handler creates the explorer through _gci, hooks tree
 * selection to updateRepositoryFolder, and relabels the form for one of three modes: a
 * GUIClientInstanceDWWrapper instance, allowChangeWorkingDir true, or neither. Tree selection and
 * edits to the folder-name box each rebuild the full path text from the selected folder plus
 * _projectName. Dispose returns the explorer to _gci rather than disposing it directly.
 */
using VaultClientUILib;
using VaultClientOperationsLib;
using VaultLib;
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Summary description for FormIDEViewRepository.
	/// </summary>
	public class FormIDEViewRepository : System.Windows.Forms.Form
	{
		/// <summary>
		/// Selected folder path, written by btnOK_Click and updateRepositoryFolder.
		/// </summary>
		private string strRepositoryPath;
		/// <summary>
		/// Name appended to the selected folder path; in create mode each valid edit of
		/// txtVaultFolderName replaces it, and it is the value restored when an invalid character
		/// is typed.
		/// </summary>
		private string _projectName;
		private string _localDir;
		private bool _allowChangeWorkingDir;
		/// <summary>
		/// When true the folder-name box is editable and drives _projectName; when false the box
		/// mirrors the selected folder's name and is read-only.
		/// </summary>
		private bool _createIfNew;
		/// <summary>
		/// Set once in the constructor; switches Load's labels, keeps the project name off
		/// txtRepFullPath on tree selection, and lets OK pass with an empty working folder.
		/// </summary>
		private bool _bIsDW = false;

		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Label lblWorkingFolder;
		private System.Windows.Forms.Panel pnlExplorer;

		private GUIClientInstance _gci;
		/// <summary>
		/// Created in the Load handler, so it is null until the form first loads; the event
		/// handlers assume it exists.
		/// </summary>
		private RepositoryExplorer _re;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox txtVaultFolderName;
		private System.Windows.Forms.TextBox txtWorkingFolder;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnRefresh;
		private System.Windows.Forms.Label lblRepositoryPath;
		private System.Windows.Forms.TextBox txtRepFullPath;
		private System.Windows.Forms.Label labelProject;
		private System.Windows.Forms.Button btnCreateNewFolder;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Returns the text box, not the bare folder: with folder "$/Src" and project "App" outside
		/// DW mode this gives "$/Src/App".
		/// </summary>
		public string RepositoryPath
		{
			get
			{
				return this.txtRepFullPath.Text;
			}
		}

		public string WorkingFolder
		{
			get
			{
				return this.txtWorkingFolder.Text;
			}
		}

        public FormIDEViewRepository(GUIClientInstance gci, bool createIfNew, bool allowChangeWorkingDir, string projectName, string localDir)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            _gci = gci;
            _allowChangeWorkingDir = allowChangeWorkingDir;
			_localDir = localDir;
			_projectName = projectName;
			_createIfNew = createIfNew;
            // The mode is fixed here; nothing later changes _bIsDW.
            if (gci is GUIClientInstanceDWWrapper)
            {
                _bIsDW = true;
            }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// _re exists only after Load, so a form disposed unshown has nothing to return;
				// clearing the field makes a second Dispose skip the call.
				if( _re!=null )
				{
					_gci.DestroyManagedViewControl(_re);
					_re=null;
				}

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormIDEViewRepository));
			this.txtWorkingFolder = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.lblWorkingFolder = new System.Windows.Forms.Label();
			this.pnlExplorer = new System.Windows.Forms.Panel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lblRepositoryPath = new System.Windows.Forms.Label();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.txtRepFullPath = new System.Windows.Forms.TextBox();
			this.btnCreateNewFolder = new System.Windows.Forms.Button();
			this.txtVaultFolderName = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.labelProject = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// txtWorkingFolder
			// 
			this.txtWorkingFolder.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtWorkingFolder.Location = new System.Drawing.Point(8, 64);
			this.txtWorkingFolder.Name = "txtWorkingFolder";
			this.txtWorkingFolder.Size = new System.Drawing.Size(272, 20);
			this.txtWorkingFolder.TabIndex = 5;
			this.txtWorkingFolder.Text = "";
			// 
			// btnBrowse
			// 
			this.btnBrowse.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowse.Location = new System.Drawing.Point(288, 63);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(64, 24);
			this.btnBrowse.TabIndex = 7;
			this.btnBrowse.Text = "Browse...";
			this.btnBrowse.Click += new System.EventHandler(this.FindFolder);
			// 
			// lblWorkingFolder
			// 
			this.lblWorkingFolder.Location = new System.Drawing.Point(8, 48);
			this.lblWorkingFolder.Name = "lblWorkingFolder";
			this.lblWorkingFolder.Size = new System.Drawing.Size(264, 16);
			this.lblWorkingFolder.TabIndex = 1;
			this.lblWorkingFolder.Text = "Working folder:";
			// 
			// pnlExplorer
			// 
			this.pnlExplorer.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlExplorer.Location = new System.Drawing.Point(16, 48);
			this.pnlExplorer.Name = "pnlExplorer";
			this.pnlExplorer.Size = new System.Drawing.Size(320, 192);
			this.pnlExplorer.TabIndex = 20;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.lblRepositoryPath);
			this.groupBox1.Controls.Add(this.btnRefresh);
			this.groupBox1.Controls.Add(this.pnlExplorer);
			this.groupBox1.Controls.Add(this.txtRepFullPath);
			this.groupBox1.Controls.Add(this.btnCreateNewFolder);
			this.groupBox1.Location = new System.Drawing.Point(8, 96);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(352, 280);
			this.groupBox1.TabIndex = 10;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Choose Folder";
			// 
			// lblRepositoryPath
			// 
			this.lblRepositoryPath.Location = new System.Drawing.Point(88, 24);
			this.lblRepositoryPath.Name = "lblRepositoryPath";
			this.lblRepositoryPath.Size = new System.Drawing.Size(176, 16);
			this.lblRepositoryPath.TabIndex = 1;
			this.lblRepositoryPath.Text = "$/";
            this.lblRepositoryPath.Click += new System.EventHandler(this.lblRepositoryPath_Click);
			// 
			// btnRefresh
			// 
			this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnRefresh.Location = new System.Drawing.Point(232, 248);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(104, 24);
			this.btnRefresh.TabIndex = 25;
			this.btnRefresh.Text = "&Refresh Tree";
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// txtRepFullPath
			// 
			this.txtRepFullPath.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtRepFullPath.Location = new System.Drawing.Point(16, 18);
			this.txtRepFullPath.Name = "txtRepFullPath";
			this.txtRepFullPath.ReadOnly = true;
			this.txtRepFullPath.Size = new System.Drawing.Size(320, 20);
			this.txtRepFullPath.TabIndex = 15;
			this.txtRepFullPath.Text = "";
			// 
			// btnCreateNewFolder
			// 
			this.btnCreateNewFolder.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnCreateNewFolder.Location = new System.Drawing.Point(16, 248);
			this.btnCreateNewFolder.Name = "btnCreateNewFolder";
			this.btnCreateNewFolder.Size = new System.Drawing.Size(128, 24);
			this.btnCreateNewFolder.TabIndex = 41;
			this.btnCreateNewFolder.Text = "&Create New Folder";
			this.btnCreateNewFolder.Click += new System.EventHandler(this.btnCreateNewFolder_Click);
			// 
			// txtVaultFolderName
			// 
			this.txtVaultFolderName.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtVaultFolderName.Location = new System.Drawing.Point(8, 24);
			this.txtVaultFolderName.Name = "txtVaultFolderName";
			this.txtVaultFolderName.Size = new System.Drawing.Size(272, 20);
			this.txtVaultFolderName.TabIndex = 2;
			this.txtVaultFolderName.Text = "";
			this.txtVaultFolderName.TextChanged += new System.EventHandler(this.txtVaultFolderName_TextChanged);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(192, 384);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 30;
			this.btnOK.Text = "&OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(280, 384);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 40;
			this.btnCancel.Text = "Canc&el";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// labelProject
			// 
			this.labelProject.Location = new System.Drawing.Point(8, 8);
			this.labelProject.Name = "labelProject";
			this.labelProject.Size = new System.Drawing.Size(264, 16);
			this.labelProject.TabIndex = 4;
			this.labelProject.Text = "Project:";
			// 
			// FormIDEViewRepository
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(370, 415);
			this.Controls.Add(this.labelProject);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtVaultFolderName);
			this.Controls.Add(this.txtWorkingFolder);
			this.Controls.Add(this.lblWorkingFolder);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.groupBox1);
			this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormIDEViewRepository";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "DorlaRen Vault";
			this.Load += new System.EventHandler(this.FormIDEViewRepository_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void FindFolder(object sender, System.EventArgs e)
		{
			ShellFolderBrowser dlg = new ShellFolderBrowser();

			// The browse title is formatted with the path of the folder currently selected in the
			// tree.
			dlg.Title = String.Format(Resources.DialogStrings.GetString("FormSelectWorkingFolder_Title"), this._re.GetSelectedFolder().FullPath);
			dlg.BrowseFlags = BrowseFlags.BIF_EDITBOX | BrowseFlags.BIF_NEWDIALOGSTYLE;

			// A cancelled browse leaves the working folder text unchanged.
			if (dlg.ShowDialog())
			{
				this.txtWorkingFolder.Text = dlg.FolderPath;
			}
		}

		private void FormIDEViewRepository_Load(object sender, System.EventArgs e)
		{
			// The pre-work check runs before the explorer control is created.
			_gci.PreWorkCheckList();

			_re = (RepositoryExplorer) _gci.CreateManagedViewControl(ViewControlType.RepositoryExplorer);
			pnlExplorer.Controls.Add(_re);
			_re.Dock = DockStyle.Fill;
			_re.ShowFilesPart=false;
			_re.ContextMenuVisible=false;
			// Every later tree selection reruns updateRepositoryFolder, which keeps the path and
			// working-folder boxes in step with the tree.
			_re.FolderTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.updateRepositoryFolder);
			if(_bIsDW)
			{
				this.Text = "Set Vault Working Folder";
				labelProject.Text = "Site: "+_projectName;
				labelProject.Location = new Point(8,16);
				this.lblWorkingFolder.Text = "Local Working Folder:";
				this.lblWorkingFolder.Location = new Point(8,40);
				groupBox1.Text = "Full Path of Vault Folder for Site";
				this.txtWorkingFolder.Text = _localDir;
				// A supplied local folder is fixed: the box turns read-only and Browse is hidden;
				// an empty one leaves browsing available.
				if (_localDir.Length > 0)
				{
					txtWorkingFolder.ReadOnly = true;
					btnBrowse.Visible = false;
				}
				this.txtWorkingFolder.Location = new Point(8,56);
				txtVaultFolderName.Visible = false;
				this.btnBrowse.Location = new Point(288,55);
			}
			else
			{
				if(_allowChangeWorkingDir)
				{
					this.Text = "Create local project from Vault";
					labelProject.Text = "Project to open:";
					this.lblWorkingFolder.Text = "Create new project in working folder:";
					groupBox1.Text = "Vault folder to download";
					if (_localDir != null && _localDir.Length > 0)
					{
						this.txtWorkingFolder.Text = _localDir;
					}
					else
					{
						// With no local folder given, a working folder is suggested from TreeCache
						// for the initially selected repository folder; a null or empty suggestion
						// leaves the box blank.
						VaultClientFolder curfolder = _re.GetSelectedFolder();
						string curworkingfolder = _gci.ClientInstance.TreeCache.GetBestWorkingFolder(curfolder);
						if (curworkingfolder != null && curworkingfolder.Length > 0)
						{
							this.txtWorkingFolder.Text = curworkingfolder;
						}
					}
				}
				else
				{
					this.Text = "Add to Vault Folder";
					labelProject.Text = "Project to add:";
					this.lblWorkingFolder.Text = "Add project from working folder:";
					groupBox1.Text = "Add project to Vault folder";
					this.txtWorkingFolder.Text = _localDir;
					this.txtWorkingFolder.ReadOnly = true;
					this.btnBrowse.Visible = false;
				}
			}
			this.lblRepositoryPath.Text = _re.GetSelectedFolder().FullPath;
			if(this._projectName!=null && this._projectName!=string.Empty)
			{
				this.lblRepositoryPath.Text += '/' + this._projectName;
			}
			this.txtVaultFolderName.Text = this._projectName;
			if(this._createIfNew)
			{
				this.txtVaultFolderName.ReadOnly = false;
			}
			else
			{
				// Outside create mode the name box shows the selected folder's own name and cannot
				// be edited.
				txtVaultFolderName.Text = this._re.GetSelectedFolder().Name;
				txtVaultFolderName.ReadOnly = true;
			}

			// Unlike the label above, the path box leaves the project name off in DW mode,
			// matching updateRepositoryFolder.
			txtRepFullPath.Text = this._re.GetSelectedFolder().FullPath;
			if(this._projectName!=null && this._projectName!=string.Empty && !_bIsDW)
			{
				this.txtRepFullPath.Text += '/' + this._projectName;
			}

            BrandingHelpers.BrandForm(this);

            lblRepositoryPath.Visible = false;
        }


		private void btnOK_Click(object sender, System.EventArgs e)
		{
			strRepositoryPath = _re.GetSelectedFolder().FullPath;
			// An empty working folder blocks OK except in DW mode; setting DialogResult to None
			// keeps the dialog open for correction.
			if(txtWorkingFolder.TextLength == 0 && !_bIsDW)
			{
				MessageBox.Show(this, "A Working Folder must be specified", Brander.CompanyWithProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				this.DialogResult = DialogResult.None;
				return;
			}

			
			this.DialogResult = DialogResult.OK;
		}

		private void updateRepositoryFolder(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			VaultClientFolder curfolder = _re.GetSelectedFolder();
			strRepositoryPath = curfolder.FullPath;
			txtRepFullPath.Text = strRepositoryPath;
			if(_projectName!=null && _projectName.Length>0 && !_bIsDW)
			{
				txtRepFullPath.Text += "/" + _projectName;
			}
			lblRepositoryPath.Text = strRepositoryPath;
			// The working folder follows the tree only when it may change and none was passed in;
			// here an empty suggestion clears the box, whereas Load leaves it untouched.
			if(_allowChangeWorkingDir && (_localDir == null || _localDir.Length == 0))
			{
				string curworkingfolder = _gci.ClientInstance.TreeCache.GetBestWorkingFolder(curfolder);
				if (curworkingfolder != null && curworkingfolder.Length > 0)
				{
					this.txtWorkingFolder.Text = curworkingfolder;
				}
				else
				{
					this.txtWorkingFolder.Text = "";
				}
			}
			if(!_createIfNew)
			{
				txtVaultFolderName.Text = _re.GetSelectedFolder().Name;
			}
			// Keeps the modal dialog open after a selection.
			this.DialogResult = DialogResult.None;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Any exception from the refresh is caught so the dialog stays open.
				_gci.Refresh();
			}
			catch
			{
				// Ignore
			}
			this.DialogResult = DialogResult.None;
		}

		private void txtVaultFolderName_TextChanged(object sender, System.EventArgs e)
		{
			// In read-only mode the box is set by code on each selection, and those changes must
			// not touch _projectName.
			if(!this._createIfNew)
			{
				return;
			}
			// Every character is checked, so pasted text and edits anywhere in the box are
			// validated as they arrive.
			int badIndex = FirstInvalidCharIndex(txtVaultFolderName.Text);
			// Only a non-empty name with no rejected character replaces _projectName.
			if(this.txtVaultFolderName.Text.Length>0 && badIndex < 0)
			{
				_projectName = txtVaultFolderName.Text;
			}
			else 
			{
				if(this.txtVaultFolderName.Text.Length>0)
				{
					// badIndex names the first rejected character in the message; reverting the
					// text to the last valid _projectName raises TextChanged again, which rechecks
					// the restored value.
					string strMessage = string.Format(Resources.IDEStrings.GetString("InvalidCharacter"), txtVaultFolderName.Text[badIndex]);
					MessageBox.Show(_gci.DialogOwner, strMessage, Brander.CompanyWithProductName, MessageBoxButtons.OK);
					this.txtVaultFolderName.Text = _projectName;
				}
				else if(txtVaultFolderName.Text.Length==0)
				{
					// Clearing the box clears the name, so the path shows the bare folder.
					this._projectName = string.Empty;
				}
			}
			// Rebuilds both path displays: folder "$/Src" with name "App" gives "$/Src/App"; after
			// the box is emptied it gives "$/Src". This path adds the name even in DW mode.
			this.lblRepositoryPath.Text = _re.GetSelectedFolder().FullPath;
			if(this._projectName!=null && this._projectName!=string.Empty)
			{
				this.lblRepositoryPath.Text += '/' + this._projectName;
			}
			txtRepFullPath.Text = this.lblRepositoryPath.Text;
		}

		public bool IsValidCharacter(char c)
		{
			return AllowedCharacters.IsAllowedFileOrFolderChar(c);
		}

		/// <summary>
		/// Returns the index of the first character IsValidCharacter rejects, or -1 when every
		/// character passes, which includes the empty string.
		/// </summary>
		private int FirstInvalidCharIndex(string s)
		{
			for (int i = 0; i < s.Length; i++)
			{
				if (!IsValidCharacter(s[i]))
				{
					return i;
				}
			}
			return -1;
		}

		private void lblRepositoryPath_Click(object sender, System.EventArgs e)
		{
		
		}

		private void btnCreateNewFolder_Click(object sender, System.EventArgs e)
		{
			// The new folder is created relative to the explorer's current selection, through
			// _gci.
			_gci.CreateFolder(_re.GetRepositoryExplorerSelection());
		}

	}
}
