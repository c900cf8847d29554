using System;
using System.Drawing;
using System.Windows.Forms;
using VaultLib;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// What the pending change set view (ChangeSetView and the IDE's view made from it) asks of
	/// the GUI client: shelving its rows and the choices for undoing check outs.
	/// </summary>
	public partial class GUIClientInstance : IDisposable
	{
		/// <summary>
		/// Gets the latest version of the selected files, or of the selected folder; the dialog
		/// shows as the options say (or with Shift).
		/// </summary>
		public bool GetLatestVersion(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			return GetLatestVersion(selection, false);
		}

		/// <summary>
		/// Shelves the changes of items under a name the user gives, with the change set comment.
		/// ideInfos are the IDE's open documents and caret lines at that moment (empty outside an
		/// IDE); ClientInstance.Shelve keeps each shelved file's caret line as its
		/// ShelvesetItem.IDEClientRowNum. Returns false when there is nothing to shelve, the
		/// user cancels or the shelve fails.
		/// </summary>
		public bool ShelveChangeSetView(ChangeSetViewItem[] items, ShelvesetItemIDEInfo[] ideInfos)
		{
			if (items == null || items.Length == 0 || _clientInstance == null || !_clientInstance.HasActiveRepository)
			{
				return false;
			}
			ChangeSetItemColl coll = new ChangeSetItemColl();
			foreach (ChangeSetViewItem item in items)
			{
				coll.Add(item.ChangeSetItem);
			}

			string strName;
			using (FormTextInput form = new FormTextInput("Shelve Pending Changes",
				String.Format("Shelve {0} pending change(s) as (name of the shelveset):", coll.Count), true))
			{
				if (ShowModalDialog(form) != DialogResult.OK)
				{
					return false;
				}
				strName = form.Input;
			}

			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			try
			{
				System.Collections.Generic.Dictionary<string, int> caretLines = new System.Collections.Generic.Dictionary<string, int>();
				foreach (ShelvesetItemIDEInfo info in (ideInfos ?? new ShelvesetItemIDEInfo[0]))
				{
					if (info.DiskPath != null)
					{
						caretLines[info.DiskPath] = info.LineNumber;
					}
				}
				_clientInstance.Shelve(strName, _clientInstance.TreeCache.ChangeSetComment, coll, false, caretLines);
				EmitMessage(new ProgressMessage(ProgressMessage.MessageLevel.Information,
					String.Format("Shelved {0} pending change(s) as {1}.", coll.Count, strName)));
				if (_clientInstance.UserOptions.GetBool("ShelveUndoChanges"))
				{
					UndoChangeSetItems(coll, false, false);
				}
				return true;
			}
			catch (Exception e)
			{
				ShowCommandException(e);
				return false;
			}
			finally
			{
				SetUnBusy();
				SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready"));
			}
		}

		/// <summary>
		/// What to do with the local copies of files whose check outs are undone: the
		/// UndoLocalCopy option, or the user's choice when forceDialogShow, the option
		/// ShowUndoCheckOutFile (ShowUndoCheckOutFolder with bFolder) or the Shift key asks for
		/// the dialog. Returns OK to go on, Cancel when the user cancels.
		/// </summary>
		public DialogResult GetUndoCheckoutOptions(bool forceDialogShow, VaultClientFile[] files, bool bFolder, out LocalCopyType mode)
		{
			UserOptions opts = _clientInstance.UserOptions;
			mode = (LocalCopyType)opts.GetInt(OptionKeys.UndoLocalCopy);
			string strShowKey = bFolder ? "ShowUndoCheckOutFolder" : "ShowUndoCheckOutFile";
			bool bDialogNeeded = opts.GetBool(strShowKey);
			if (!forceDialogShow && !bDialogNeeded && !ParentWindowReportsShiftKeyIsDown())
			{
				return DialogResult.OK;
			}

			using (Form form = new Form())
			{
				Label labelFiles = new Label();
				labelFiles.Text = "Undo the check outs of:";
				labelFiles.SetBounds(12, 9, 420, 18);
				ListBox listFiles = new ListBox();
				listFiles.SetBounds(12, 30, 420, 120);
				if (files != null)
				{
					foreach (VaultClientFile f in files)
					{
						listFiles.Items.Add(f.FullPath);
					}
				}
				Label labelLocal = new Label();
				labelLocal.Text = "Local copy:";
				labelLocal.SetBounds(12, 161, 90, 18);
				ComboBox comboLocal = new ComboBox();
				comboLocal.DropDownStyle = ComboBoxStyle.DropDownList;
				comboLocal.SetBounds(104, 158, 328, 21);
				comboLocal.Items.AddRange(new object[] {
					new ComboBoxItem(Resources.DialogStrings.GetString("comboBoxLocalCopy_Replace"), LocalCopyType.Replace),
					new ComboBoxItem(Resources.DialogStrings.GetString("comboBoxLocalCopy_ReplaceAndTouch"), LocalCopyType.ReplaceAndTouch),
					new ComboBoxItem(Resources.DialogStrings.GetString("comboBoxLocalCopy_Leave"), LocalCopyType.Leave),
					new ComboBoxItem(Resources.DialogStrings.GetString("comboBoxLocalCopy_Delete"), LocalCopyType.Delete) });
				if (!ComboBoxItem.SelectByValue(comboLocal, mode))
				{
					comboLocal.SelectedIndex = 0;
				}
				CheckBox checkShift = new CheckBox();
				checkShift.Text = "Only show this dialog when the Shift key is down";
				checkShift.Checked = !bDialogNeeded;
				checkShift.SetBounds(12, 188, 420, 20);
				Button buttonOK = new Button();
				buttonOK.Text = "OK";
				buttonOK.DialogResult = DialogResult.OK;
				buttonOK.SetBounds(276, 216, 75, 23);
				Button buttonCancel = new Button();
				buttonCancel.Text = "Cancel";
				buttonCancel.DialogResult = DialogResult.Cancel;
				buttonCancel.SetBounds(357, 216, 75, 23);

				form.Text = "Undo Check Out";
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.MinimizeBox = false;
				form.MaximizeBox = false;
				form.ShowInTaskbar = false;
				form.StartPosition = FormStartPosition.CenterParent;
				form.ClientSize = new Size(444, 251);
				form.AcceptButton = buttonOK;
				form.CancelButton = buttonCancel;
				form.Controls.AddRange(new Control[] { labelFiles, listFiles, labelLocal, comboLocal, checkShift, buttonOK, buttonCancel });

				DialogResult dr = ShowModalDialog(form);
				if (dr == DialogResult.OK)
				{
					mode = (LocalCopyType)((ComboBoxItem)comboLocal.SelectedItem).Tag;
					bool bShow = !checkShift.Checked;
					if (bShow != bDialogNeeded)
					{
						opts.SetBool(strShowKey, bShow);
						opts.SaveToServer();
					}
				}
				return dr;
			}
		}
	}
}
