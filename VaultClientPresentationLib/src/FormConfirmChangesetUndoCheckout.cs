/*
 * Asks the user to confirm discarding a set of pending changes, listing each one's name, change
 * type and repository path. The caller reads DialogResult: OK means proceed, Cancel or closing
 * means keep them.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using VaultLib;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Lists the pending changes (ChangeSetItem) that an undo is about to discard and asks the
	/// user to confirm: OK goes on, Cancel keeps them.
	/// </summary>
	public class FormConfirmChangesetUndoCheckout : Form
	{
		private Label labelPrompt;
		private ListView listViewChanges;
		private Button buttonOK;
		private Button buttonCancel;

		public FormConfirmChangesetUndoCheckout(ICollection changeSetItems)
		{
			InitializeComponent();
			this.Text = Brander.CompanyWithProductName;
			listViewChanges.BeginUpdate();
			// Every element must be a ChangeSetItem, because the foreach cast throws otherwise.
			foreach (ChangeSetItem item in changeSetItems)
			{
				ListViewItem lvi = new ListViewItem(item.DisplayName);
				lvi.SubItems.Add(item.TypeString);
				lvi.SubItems.Add(item.DisplayRepositoryPath);
				listViewChanges.Items.Add(lvi);
			}
			listViewChanges.EndUpdate();
		}

		private void InitializeComponent()
		{
			this.labelPrompt = new Label();
			this.listViewChanges = new ListView();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// 
			// labelPrompt
			// 
			this.labelPrompt.Location = new Point(12, 9);
			this.labelPrompt.Name = "labelPrompt";
			this.labelPrompt.Size = new Size(460, 20);
			this.labelPrompt.Text = "The following pending changes will be undone. Continue?";
			// 
			// listViewChanges
			// 
			this.listViewChanges.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.listViewChanges.Columns.Add("Name", 140, HorizontalAlignment.Left);
			this.listViewChanges.Columns.Add("Change", 100, HorizontalAlignment.Left);
			this.listViewChanges.Columns.Add("Repository Path", 210, HorizontalAlignment.Left);
			this.listViewChanges.FullRowSelect = true;
			this.listViewChanges.Location = new Point(12, 32);
			this.listViewChanges.Name = "listViewChanges";
			this.listViewChanges.Size = new Size(460, 200);
			this.listViewChanges.View = View.Details;
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new Point(316, 242);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(397, 242);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Text = "Cancel";
			// 
			// FormConfirmChangesetUndoCheckout
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(484, 277);
			this.Controls.Add(this.labelPrompt);
			this.Controls.Add(this.listViewChanges);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.MinimizeBox = false;
			this.Name = "FormConfirmChangesetUndoCheckout";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
	}
}
