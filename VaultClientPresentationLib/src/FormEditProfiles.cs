/*
 * Edits the saved login profiles kept by a LoginProfiles store built from the client instance. The
 * list box shows the profile names. Selecting one copies its fields into the boxes. Save builds a
 * new profile from the boxes and stores it. Delete removes the selected profile after a Yes. After
 * each change, RefreshList reloads the names and reselects the earlier name if it still exists.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Adds, changes and deletes the saved login profiles (LoginProfiles).
	/// </summary>
	public class FormEditProfiles : FormDialogBase_Fixed
	{
		private LoginProfiles _profiles;
		private ListBox listBoxProfiles;
		private Label labelName;
		private Label labelServer;
		private Label labelUser;
		private Label labelPassword;
		private Label labelRepository;
		private TextBox textBoxName;
		private TextBox textBoxServer;
		private TextBox textBoxUser;
		private TextBox textBoxPassword;
		private TextBox textBoxRepository;
		private CheckBox checkBoxRememberPassword;
		private CheckBox checkBoxAutoChooseRepository;
		private Button buttonSave;
		private Button buttonDelete;
		private Button buttonClose;

		/// <summary>
		/// The editor of the profiles of the client ci.
		/// </summary>
		public FormEditProfiles(ClientInstance ci)
		{
			_profiles = new LoginProfiles(ci);
			InitializeComponent();
			RefreshList();
		}

		/// <summary>The profile selected in the list (null: none).</summary>
		public string CurrentProfile
		{
			// Yields null when nothing is selected.
			get { return listBoxProfiles.SelectedItem as string; }
			set
			{
				// A null or unknown name leaves the selection as it is, so after a delete the
				// cleared list keeps no selection.
				if (value != null && listBoxProfiles.Items.Contains(value))
				{
					listBoxProfiles.SelectedItem = value;
				}
			}
		}

		private void InitializeComponent()
		{
			listBoxProfiles = new ListBox();
			labelName = new Label();
			labelServer = new Label();
			labelUser = new Label();
			labelPassword = new Label();
			labelRepository = new Label();
			textBoxName = new TextBox();
			textBoxServer = new TextBox();
			textBoxUser = new TextBox();
			textBoxPassword = new TextBox();
			textBoxRepository = new TextBox();
			checkBoxRememberPassword = new CheckBox();
			checkBoxAutoChooseRepository = new CheckBox();
			buttonSave = new Button();
			buttonDelete = new Button();
			buttonClose = new Button();
			SuspendLayout();
			listBoxProfiles.SetBounds(12, 12, 150, 212);
			listBoxProfiles.SelectedIndexChanged += new EventHandler(listBoxProfiles_SelectedIndexChanged);
			Label[] labels = { labelName, labelServer, labelUser, labelPassword, labelRepository };
			string[] texts = { "Profile name:", "Server:", "User name:", "Password:", "Repository:" };
			TextBox[] boxes = { textBoxName, textBoxServer, textBoxUser, textBoxPassword, textBoxRepository };
			for (int i = 0; i < labels.Length; i++)
			{
				labels[i].SetBounds(172, 14 + i * 30, 90, 20);
				labels[i].Text = texts[i];
				boxes[i].SetBounds(266, 12 + i * 30, 200, 20);
			}
			textBoxPassword.UseSystemPasswordChar = true;
			checkBoxRememberPassword.SetBounds(172, 162, 294, 20);
			checkBoxRememberPassword.Text = "Remember the password";
			checkBoxAutoChooseRepository.SetBounds(172, 186, 294, 20);
			checkBoxAutoChooseRepository.Text = "Open the repository without asking";
			buttonSave.SetBounds(229, 232, 75, 23);
			buttonSave.Text = "Save";
			buttonSave.Click += new EventHandler(buttonSave_Click);
			buttonDelete.SetBounds(310, 232, 75, 23);
			buttonDelete.Text = "Delete";
			buttonDelete.Click += new EventHandler(buttonDelete_Click);
			buttonClose.SetBounds(391, 232, 75, 23);
			buttonClose.Text = "Close";
			buttonClose.DialogResult = DialogResult.OK;
			CancelButton = buttonClose;
			ClientSize = new Size(478, 267);
			Controls.Add(listBoxProfiles);
			Controls.AddRange(labels);
			Controls.AddRange(boxes);
			Controls.AddRange(new Control[] { checkBoxRememberPassword, checkBoxAutoChooseRepository, buttonSave, buttonDelete, buttonClose });
			Text = "Edit Profiles";
			ResumeLayout(false);
		}

		private void RefreshList()
		{
			// Read before Clear, because Clear drops the selection.
			string strSelected = CurrentProfile;
			listBoxProfiles.Items.Clear();
			foreach (string strName in _profiles.ListProfiles())
			{
				listBoxProfiles.Items.Add(strName);
			}
			CurrentProfile = strSelected;
			// Delete is enabled only when the earlier selection survived the reload.
			buttonDelete.Enabled = (listBoxProfiles.SelectedIndex >= 0);
		}

		private void listBoxProfiles_SelectedIndexChanged(object sender, EventArgs e)
		{
			// CurrentProfile may be null here. A null profile disables Delete and leaves the boxes
			// showing what they held.
			LoginProfiles.Profile p = _profiles.GetProfile(CurrentProfile);
			buttonDelete.Enabled = (p != null);
			if (p == null)
			{
				return;
			}
			textBoxName.Text = p.Name;
			textBoxServer.Text = p.Server;
			textBoxUser.Text = p.UserName;
			textBoxPassword.Text = p.Password;
			textBoxRepository.Text = p.Repository;
			checkBoxRememberPassword.Checked = p.RememberPassword;
			checkBoxAutoChooseRepository.Checked = p.AutoChooseRepository;
		}

		private void buttonSave_Click(object sender, EventArgs e)
		{
			LoginProfiles.Profile p = new LoginProfiles.Profile();
			// Name, server, user and repository are trimmed; the password is kept exactly as
			// typed.
			p.Name = textBoxName.Text.Trim();
			p.Server = textBoxServer.Text.Trim();
			p.UserName = textBoxUser.Text.Trim();
			// The password is stored only when remembering it is checked; otherwise an empty
			// string is saved.
			p.Password = checkBoxRememberPassword.Checked ? textBoxPassword.Text : string.Empty;
			p.RememberPassword = checkBoxRememberPassword.Checked;
			p.Repository = textBoxRepository.Text.Trim();
			p.AutoChooseRepository = checkBoxAutoChooseRepository.Checked;
			try
			{
				_profiles.SaveProfile(p);
			}
			catch (ArgumentException ex)
			{
				// A rejected profile shows SaveProfile's message and returns before the list is
				// touched.
				MessageBox.Show(this, ex.Message, Text);
				return;
			}
			RefreshList();
			// Selects the saved name after the reload; when that changes the selection, the boxes
			// are reloaded from the stored profile.
			CurrentProfile = p.Name;
		}

		private void buttonDelete_Click(object sender, EventArgs e)
		{
			string strName = CurrentProfile;
			if (strName != null && MessageBox.Show(this, "Delete the profile " + strName + "?", Text, MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				_profiles.DeleteProfile(strName);
				RefreshList();
			}
		}
	}
}
