/*
 * Converts the options dialog's controls to and from a UserOptionsCollection of string name/value
 * pairs. The FormData getter reads the controls and builds a new collection on each call.
 * SetFormData walks the names stored in a UserOptions object and pushes each recognised value back
 * into its control. The two directions must agree on encodings: booleans as bool text, most combo
 * boxes as selected indexes, diff choices as DiffAgainstType integers, and a few options as fixed
 * strings or scaled numbers. _nvcOnTimeAdvancedOptions is state shared by the two: SetFormData
 * fills it with "u:"-prefixed names, and FormData strips that prefix when writing them back.
 */
using System;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Summary description for FormOptions.
	/// </summary>
	public partial class FormOptions : VaultClientPresentationLib.FormDialogBase
	{
		/// <summary>
		/// Builds a fresh collection from the current control state on every read; nothing is
		/// cached and the form is not changed. Check boxes become "True" or "False" through
		/// bool.ToString, and combo boxes saved by SelectedIndex write "-1" when nothing is
		/// selected. The three diff combos are the exception: with no selection their option is
		/// left out of the collection instead of being written.
		/// </summary>
		public VaultClientOperationsLib.UserOptionsCollection 
			FormData
		{
			get
			{
				UserOptionsCollection col	=	new UserOptionsCollection();

				col.SetOption("Recursive",							checkBoxActRecursively.Checked.ToString());
				// The combo's position is stored, not its text, so reordering its items changes
				// what saved values mean. SetFormData writes the number straight back into
				// SelectedIndex.
				col.SetOption("DoubleClickAction",					comboBoxDoubleClick.SelectedIndex.ToString());

				col.SetOption("AutoRefresh",						checkBoxAutoRefresh.Checked.ToString());
				col.SetOption("AutoRefreshInterval",				int.Parse(numericUpDownRefreshInterval.Value.ToString()).ToString());
				col.SetOption("ShowTips",							checkBoxShowTips.Checked.ToString());
				col.SetOption("DisplayVirtualFolders",				checkBoxDisplaySnapshots.Checked.ToString());
				col.SetOption("DisplayCloakedFolders",				checkBoxDisplayCloaks.Checked.ToString());
				col.SetOption("IDEAlwaysShowGetDlg",				chkIDEDisplayGetLatest.Checked.ToString());
				col.SetOption("IDEAlwaysDisconnectFromCurrentServer", chkBoxIDEDisconnect.Checked.ToString());
				col.SetOption("VersionCheck",						checkBoxVersionCheck.Checked.ToString());
				col.SetOption("UseCheckBoxForSelect",				chkCheckBoxSelection.Checked.ToString());
				col.SetOption("ShowGhostFiles",						checkBoxShowGhostFiles.Checked.ToString());
				col.SetOption("ShowGhostFolders",					checkBoxShowGhostFolders.Checked.ToString());
				col.SetOption("MinimizeToTray",						chkMinimizeToTray.Checked.ToString());
				col.SetOption("KeepCheckedOut",						checkBoxKeepCheckedOut.Checked.ToString());
				col.SetOption("RemoveLocalCopy",					checkBoxRemoveLocal.Checked.ToString());
				col.SetOption("UseChangeSets",						checkBoxUseChangeSets.Checked.ToString());
				col.SetOption("RequireCheckOut",					checkBoxRequireCheckOut.Checked.ToString());
				col.SetOption("CheckInUnchangedFiles",				comboBoxUnchangedFiles.SelectedIndex.ToString());
				// Stored as the literal "Current" or "Source". SetFormData checks only for an
				// exact, case-sensitive "Current" and selects the source-time button for any other
				// text.
				col.SetOption("BranchModificationTime",				radioButtonUseCurrentTime.Checked ? "Current" : "Source");
				col.SetOption("CheckInUnchangedFiles",				comboBoxUnchangedFiles.SelectedIndex.ToString());
				col.SetOption("ShelveUndoChanges",					checkBoxShelveUndoChanges.Checked.ToString());
				col.SetOption("UnshelveAutoDelete",					checkBoxUnshelveAutoDelete.Checked.ToString());
				col.SetOption("DeleteLocally",						comboBoxDeleteLocally.SelectedIndex.ToString());
				col.SetOption("MakeWritable",						comboBoxMakeWritable.SelectedIndex.ToString());
				col.SetOption("FileTime",							comboBoxFileTime.SelectedIndex.ToString());
				col.SetOption("PromptForOverwrite",					checkBoxPromptForOverwrite.Checked.ToString());
				col.SetOption("LimitBaselines",						checkBoxLimitBaselines.Checked.ToString());
				col.SetOption("BaselinesToKeep",					int.Parse(numericUpDownBaselines.Value.ToString()).ToString());
				col.SetOption("MakeBackups",						checkBoxSaveBackups.Checked.ToString());
				col.SetOption("LimitBackups",						checkBoxLimitBackups.Checked.ToString());
				col.SetOption("BackupsToKeep",						int.Parse(numericUpDownBackups.Value.ToString()).ToString());
				col.SetOption("SyncFileDeletes",					checkBoxPerformDeletes.Checked.ToString());
				// Stored as the integer value of the selected entry rather than its index.
				// SetFormData restores it with ComboBoxItem.SelectByValue, so the saved number
				// does not depend on item order.
				col.SetOption("UndoLocalCopy",						((int)GetComboBoxUndoCheckOutSelectedValue()).ToString());
				// Saves the selected ComboBoxItem's Tag as text. On load the value is read as an
				// int and passed to ComboBoxItem.SelectByValue, so the round trip relies on the
				// Tag printing as an integer.
				col.SetOption("OverrideNativeEOL",					((ComboBoxItem)comboBoxOverrideNativeEOL.SelectedItem).Tag.ToString());
				col.SetOption("DetectModifiedFilesWithCRCs",		checkBoxUseCRCs.Checked.ToString());
				col.SetOption("MaximumSizeForCRCsEnabled",			checkBoxMaxCRCSize.Checked.ToString());
				// Number and unit are saved separately. The unit is the combo's display text, and
				// SetFormData maps it back to index 0, 1 or 2 only for "KB", "MB" and "GB", so the
				// item order must stay KB, MB, GB. For example, "MB" saved here reselects index 1.
				col.SetOption("MaximumSizeForCRCs",					numericUpDownMaxCRCSize.Value.ToString());
				col.SetOption("MaximumSizeForCRCsUnits",			comboBoxMaxCRCSizeUnits.Text);
				col.SetOption("ExclusiveLocks",						checkBoxExclusiveLocks.Checked.ToString());
				// The option name is the ExternalApps merge-prefix constant itself and the value
				// is the merge combo's index. SetFormData has a case on the same constant.
				col.SetOption(VaultClientOperationsLib.ExternalApps.CUSTOM_EXTERNALAPP_MERGE_PREFIX,comboBoxMerge.SelectedIndex.ToString());
				// Each diff combo item is a DiffAgainstConv whose diffChoice enum is saved as its
				// integer value. With no selection the collection simply lacks HistoryDiff.
				// SetFormData turns the integer back into a combo position through its own switch.
				if (comboBoxHistoryDiff.SelectedItem != null)
				{
					DiffAgainstType tmpHistDiff = ((DiffAgainstConv)comboBoxHistoryDiff.SelectedItem).diffChoice;
					col.SetOption("HistoryDiff", ((int)tmpHistDiff).ToString());
				}
				if (comboBoxLabelDiff.SelectedItem != null)
				{
					DiffAgainstType tmpLblDiff = ((DiffAgainstConv)comboBoxLabelDiff.SelectedItem).diffChoice;
					col.SetOption("LabelDiff", ((int)tmpLblDiff).ToString());
				}
				col.SetOption("HistoryMaxRows",						numericUpDownQueryMaxRows.Value.ToString());
				col.SetOption("HistoryFetchRows",					numericUpDownQueryFetchRows.Value.ToString());
				col.SetOption("QueryRecursively",					checkBoxQueryRecursively.Checked.ToString());
				// When the custom editor text box is empty, UseDefaultEditor is set to true after
				// the radio button's value has been written. A custom choice without a path is
				// therefore saved as the default editor. The viewer below follows the same rule
				// with textBoxViewer.
				col.SetOption("UseDefaultEditor",					radioButtonEditorUseDefault.Checked.ToString());
				if(textBoxEditorCustom.Text.Length<=0)
					col.SetOption("UseDefaultEditor", true.ToString());
				col.SetOption("UseDefaultViewer",					radioButtonViewerDefault.Checked.ToString());
				if(textBoxViewer.Text.Length<=0)
					col.SetOption("UseDefaultViewer", true.ToString());
				if (comboBoxWorkingDiff.SelectedItem != null)
				{
					DiffAgainstType tmpFileDiff = ((DiffAgainstConv)comboBoxWorkingDiff.SelectedItem).diffChoice;
					col.SetOption("WorkingDiff", ((int)tmpFileDiff).ToString());
				}
				col.SetOption("FolderDiff",							checkBoxFolderDiff.Checked.ToString());
				col.SetOption("ShowGetLatestFile",					checkBoxShowGetLatestFile.Checked.ToString());
				col.SetOption("ShowGetLatestFolder",				checkBoxShowGetLatestFolder.Checked.ToString());
				col.SetOption("ShowCheckOutFile",					checkBoxShowCheckOutFile.Checked.ToString());
				col.SetOption("ShowCheckOutFolder",					checkBoxShowCheckOutFolder.Checked.ToString());
				col.SetOption("ShowUndoCheckOutFile",				checkBoxShowUndoFile.Checked.ToString());
				col.SetOption("ShowUndoCheckOutFolder",				checkBoxShowUndoFolder.Checked.ToString());
				col.SetOption("ShowHistoryFilterFile",				checkBoxShowHistoryFilterFile.Checked.ToString());
				col.SetOption("ShowHistoryFilterFolder",			checkBoxShowHistoryFilterFolder.Checked.ToString());
				col.SetOption("ShowEdit",							checkBoxShowEdit.Checked.ToString());
				col.SetOption("ShowView",							checkBoxShowView.Checked.ToString());
				col.SetOption("ShowHistoryDiffFile",				checkBoxShowHistoryDiffFile.Checked.ToString());
				col.SetOption("ShowHistoryDiffFolder",				checkBoxShowHistoryDiffFolder.Checked.ToString());
				col.SetOption("ShowLabelDiffFile",					checkBoxShowLabelDiffFile.Checked.ToString());
				col.SetOption("ShowLabelDiffFolder",				checkBoxShowLabelDiffFolder.Checked.ToString());
				col.SetOption("ShowDiffFile",						checkBoxShowDiffFile.Checked.ToString());
				col.SetOption("ShowDiffFolder",						checkBoxShowDiffFolder.Checked.ToString());
				col.SetOption("WarnFilesToAdd",						checkBoxWarnFileAdd.Checked.ToString());
				col.SetOption("WarnCheckOutFolder",					checkBoxWarnCheckOutFolder.Checked.ToString());
				col.SetOption("WarnMergeFailedOnGet",				checkBoxWarnMergeOnGet.Checked.ToString());
				col.SetOption("WarnCommitWrongSharePath",			checkBoxWarnCheckInWrongSharePath.Checked.ToString());
				
				col.SetOption("WarnEditBinaryFile",					checkBoxWarnEditBinaryFile.Checked.ToString());
				col.SetOption("WarnCommitFailed",					checkBoxWarnCommitFails.Checked.ToString());
				col.SetOption("WarnResolveMergeStatus",				checkBoxResolveMerge.Checked.ToString());
				// UseDefaultLocale first takes the radio button's state. If the locale combo has
				// no SelectedValue, CustomLocale is saved empty and UseDefaultLocale is forced to
				// true. SetFormData also treats an empty CustomLocale as the default locale, so
				// both directions agree.
				col.SetOption("UseDefaultLocale",					radioButtonLocaleUseDefault.Checked.ToString());
				if (comboBoxLocale.SelectedValue != null)
				{
					col.SetOption("CustomLocale",						comboBoxLocale.SelectedValue.ToString());
				}
				else
				{
					col.SetOption("CustomLocale",						"");
					col.SetOption("UseDefaultLocale",					true.ToString());
				}
				col.SetOption("ShowColumn_Checkouts",				checkBox_columnCheckouts.Checked.ToString());
				col.SetOption("ShowColumn_LocalVersion",			checkBox_columnLocalVersion.Checked.ToString());
				col.SetOption("ShowColumn_RemoteVersion",			checkBox_columnRemoteVersion.Checked.ToString());
				col.SetOption("ShowColumn_Status",					checkBox_columnStatus.Checked.ToString());
				col.SetOption("ShowColumn_RemoteDate",				checkBox_columnRemoteDate.Checked.ToString());
				col.SetOption("ShowColumn_ModifiedDate",			checkBox_columnModifiedDate.Checked.ToString());
				col.SetOption("ShowColumn_FileType",				checkBox_columnFileType.Checked.ToString());
				col.SetOption("ShowColumn_LocalDate",				checkBox_columnLocalDate.Checked.ToString());
				col.SetOption("ShowColumn_RemoteSize",				checkBox_columnRemoteSize.Checked.ToString());
				col.SetOption("ShowColumn_LocalSize",				checkBox_columnLocalSize.Checked.ToString());
				col.SetOption("ShowColumn_CheckoutLocation",		checkBox_columnCheckoutLocation.Checked.ToString());

				// Vault Pro options
				if (Brander.IsVaultPro())
				{
					col.SetOption("AxosoftOnTimeEnabled",			chkOnTimeEnable.Checked.ToString());
					// The server URL, login id, security token and the URL further down are
					// trimmed of surrounding whitespace before they are stored; on load they are
					// shown exactly as stored.
					col.SetOption("AxosoftOnTimeURL",				txtOnTimeServerURL.Text.Trim());
					col.SetOption("AxosoftOnTimeLoginId",			txtOnTimeLoginId.Text.Trim());
					string		strPwd	=	_strAxosoftOnTimePwd;

					if (txtOnTimePassword.Text != AXOSOFT_ONTIME_DUMMY_PWD)
					{
						strPwd	=	string.Format("{0}:{1}", txtOnTimeLoginId.Text.Trim(), txtOnTimePassword.Text);
						strPwd	=	VaultClientOperationsLib.IntegrationComponents.VaultIntegrationComponent.EncryptString(strPwd);
					}
					col.SetOption("AxosoftOnTimeSecurityToken",		txtOnTimeSecurityToken.Text.Trim());
					// "0" means rbOnTimeVaultURLVaultConnection is checked and "1" means the
					// specific-URL button is. On load, 0 selects the first button and any other
					// number selects the second.
					col.SetOption("AxosoftOnTimeVaultURLType",		rbOnTimeVaultURLVaultConnection.Checked ? "0" : "1");
					col.SetOption("AxosoftOnTimeVaultURL",			txtOnTimeVaultURL.Text.Trim());
					// Writes back the advanced integration settings that SetFormData kept in
					// _nvcOnTimeAdvancedOptions. Only keys beginning with "u:" are copied, and
					// those two characters are removed; for example, "u:Name" is stored as "Name".
					for (int i = 0, c = _nvcOnTimeAdvancedOptions.Count; i < c; i++)
					{
						string		strName	=	_nvcOnTimeAdvancedOptions.GetKey(i);

						if (strName.Substring(0, 2) == "u:")
						{
							strName	=	strName.Substring(2);
							col.SetOption(strName, _nvcOnTimeAdvancedOptions.Get(i));
						}
					}

					col.SetOption("VaultProWorkItemEnabled",					chkVaultProEnable.Checked.ToString());
					// The mark-completed choice is stored as the combo's index and restored
					// directly into SelectedIndex.
					col.SetOption("VaultProWorkItemMarkItemCompleted",			cboVaultProMarkItemCompleted.SelectedIndex.ToString());
				}
				// Saved as the control's value times 60, and SetFormData divides by 60 on load.
				// For example, a value of 5 is stored as "300", and 300 reads back as 5.
				col.SetOption("NotifyAppRefresh", (60 * numNotifyAppRefresh.Value).ToString());

				return col;
			}
		}

		/// <summary>
		/// Copies a stored UserOptions into the dialog's controls; a null argument changes nothing.
		/// Names are matched exactly by a switch, so unknown names are ignored and a name missing
		/// from the store leaves its control as it was. Assigned indexes and numbers must be in the
		/// control's range, because ComboBox.SelectedIndex and NumericUpDown.Value throw
		/// ArgumentOutOfRangeException otherwise. After the loop, the two local notification
		/// settings and the email address are loaded when _gci has a client instance.
		/// </summary>
		protected void SetFormData(VaultClientOperationsLib.UserOptions uo)
		{
			// c holds the locale list index found for CustomLocale; s holds the option name
			// currently being handled.
			int				c;
			string			s;

			if (uo != null)
			{
				UserOptionsCollection	optionUserData	=	uo.Options;

				// Options are applied in the collection's order, which matters where two names
				// drive one control. UseDefaultLocale and an empty CustomLocale both set the
				// locale radio buttons, so whichever comes later decides. A non-empty CustomLocale
				// changes only the combo, not the radio buttons.
				for (int i = 0; i < optionUserData.Count; i++)
				{
					s	=	optionUserData.GetNameAt(i);

					switch(s)
					{
						case "Recursive":
							checkBoxActRecursively.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "DoubleClickAction":
							comboBoxDoubleClick.SelectedIndex			= optionUserData.GetValueAtAsInt(i);
							break;
						case "AutoRefresh":
							checkBoxAutoRefresh.Checked					= optionUserData.GetValueAtAsBool(i);
							break;
						case "AutoRefreshInterval":
							numericUpDownRefreshInterval.Value			= optionUserData.GetValueAtAsInt(i);
							break;
						case "ShowTips":	
							checkBoxShowTips.Checked					= optionUserData.GetValueAtAsBool(i);  
							break;
						case "VersionCheck":
							checkBoxVersionCheck.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "UseCheckBoxForSelect":
							chkCheckBoxSelection.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "DisplayVirtualFolders":
							checkBoxDisplaySnapshots.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "DisplayCloakedFolders":
							checkBoxDisplayCloaks.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "IDEAlwaysShowGetDlg":
							chkIDEDisplayGetLatest.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "IDEAlwaysDisconnectFromCurrentServer":
							chkBoxIDEDisconnect.Checked					= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowGhostFiles":
							checkBoxShowGhostFiles.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowGhostFolders":
							checkBoxShowGhostFolders.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "MinimizeToTray":
							chkMinimizeToTray.Checked					= optionUserData.GetValueAtAsBool(i);
							break;
						case "KeepCheckedOut":
							checkBoxKeepCheckedOut.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "RemoveLocalCopy":
							checkBoxRemoveLocal.Checked					= optionUserData.GetValueAtAsBool(i);
							break;
						case "UseChangeSets":
							checkBoxUseChangeSets.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "RequireCheckOut":
							checkBoxRequireCheckOut.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "CheckInUnchangedFiles":
							comboBoxUnchangedFiles.SelectedIndex		= optionUserData.GetValueAtAsInt(i);
							break;
						case "BranchModificationTime":
							// Both radio buttons are set explicitly in each branch, so the pair
							// ends in a definite state for any stored text.
							if (optionUserData.GetValueAt(i).Equals("Current"))
							{
								radioButtonUseCurrentTime.Checked		= true;
								radioButtonUseSourceModTime.Checked		= false;
							}
							else
							{
								radioButtonUseCurrentTime.Checked		= false;
								radioButtonUseSourceModTime.Checked		= true;
							}
							break;
						case "ShelveUndoChanges":
							checkBoxShelveUndoChanges.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "UnshelveAutoDelete":
							checkBoxUnshelveAutoDelete.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "DeleteLocally":
							comboBoxDeleteLocally.SelectedIndex			= optionUserData.GetValueAtAsInt(i);
							break;
						case "MakeWritable":
							comboBoxMakeWritable.SelectedIndex			= optionUserData.GetValueAtAsInt(i);
							break;
						case "FileTime":
							comboBoxFileTime.SelectedIndex				= optionUserData.GetValueAtAsInt(i);
							break;
						case "PromptForOverwrite":
							checkBoxPromptForOverwrite.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "LimitBaselines":
							checkBoxLimitBaselines.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "BaselinesToKeep":
							numericUpDownBaselines.Value				= optionUserData.GetValueAtAsInt(i);
							break;
						case "MakeBackups":
							checkBoxSaveBackups.Checked					= optionUserData.GetValueAtAsBool(i);
							checkBoxSaveBackupFromLocPanel.Checked		= checkBoxSaveBackups.Checked;	// Save backups always in sync		// v5.0
							break;
						case "LimitBackups":
							checkBoxLimitBackups.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "BackupsToKeep":
							numericUpDownBackups.Value					= optionUserData.GetValueAtAsInt(i);
							break;
						case "SyncFileDeletes":
							checkBoxPerformDeletes.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "UndoLocalCopy":
							// Matched by the stored integer value, not by position, mirroring
							// GetComboBoxUndoCheckOutSelectedValue in FormData.
							ComboBoxItem.SelectByValue(comboBoxUndoCheckOut,		optionUserData.GetValueAtAsInt(i));
							break;
						case "OverrideNativeEOL":
							ComboBoxItem.SelectByValue(comboBoxOverrideNativeEOL,	optionUserData.GetValueAtAsInt(i));
							break;
						case "DetectModifiedFilesWithCRCs":
							checkBoxUseCRCs.Checked						= optionUserData.GetValueAtAsBool(i);
							break;
						case "MaximumSizeForCRCsEnabled":
							checkBoxMaxCRCSize.Checked					= optionUserData.GetValueAtAsBool(i);
							break;
						case "MaximumSizeForCRCs":
							numericUpDownMaxCRCSize.Value				= optionUserData.GetValueAtAsInt(i);
							break;
						case "MaximumSizeForCRCsUnits":
							// Any unit text that is not exactly "KB", "MB" or "GB", including an
							// empty value, falls back to index 0, the same as "KB".
							switch (optionUserData.GetValueAt(i))
							{
								case "KB":
									comboBoxMaxCRCSizeUnits.SelectedIndex = 0;
									break;
								case "MB":
									comboBoxMaxCRCSizeUnits.SelectedIndex = 1;
									break;
								case "GB":
									comboBoxMaxCRCSizeUnits.SelectedIndex = 2;
									break;
								default:
									comboBoxMaxCRCSizeUnits.SelectedIndex = 0;
									break;
							}
							break;
						case "ExclusiveLocks":
							checkBoxExclusiveLocks.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case VaultClientOperationsLib.ExternalApps.CUSTOM_EXTERNALAPP_MERGE_PREFIX:
							comboBoxMerge.SelectedIndex					= optionUserData.GetValueAtAsInt(i);
							break;
						case "HistoryDiff":
							DiffAgainstType tmpH = (DiffAgainstType)optionUserData.GetValueAtAsInt(i);  //set the combobox to what the user wants as default
							// Maps each enum value to the combo position that holds it. A value
							// with no case here leaves the current selection unchanged. The label
							// and working-file combos below use their own, shorter mappings, so
							// one enum value can land on different indexes: ds_Net_Prev_Version is
							// index 1 here but index 0 in the label combo.
							switch (tmpH)
							{
								case DiffAgainstType.ds_AnyOtherVersion:
									comboBoxHistoryDiff.SelectedIndex = 0;
									break;
								case DiffAgainstType.ds_Net_Prev_Version:
									comboBoxHistoryDiff.SelectedIndex = 1;
									break;
								case DiffAgainstType.ds_Contextual_Prev_Version:
									comboBoxHistoryDiff.SelectedIndex = 2;
									break;
							}
							break;
						case "LabelDiff":
							DiffAgainstType tmpL = (DiffAgainstType)optionUserData.GetValueAtAsInt(i);  //set the combobox to what the user wants as default
							switch (tmpL)
							{
								case DiffAgainstType.ds_Net_Prev_Version:
									comboBoxLabelDiff.SelectedIndex = 0;
									break;
								case DiffAgainstType.ds_Contextual_Prev_Version:
									comboBoxLabelDiff.SelectedIndex = 1;
									break;
							}
							break;
						case "HistoryMaxRows":
							numericUpDownQueryMaxRows.Value				= optionUserData.GetValueAtAsInt(i);
							break;
						case "HistoryFetchRows":
							numericUpDownQueryFetchRows.Value			= optionUserData.GetValueAtAsInt(i);
							break;
						case "QueryRecursively":
							checkBoxQueryRecursively.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "UseDefaultEditor":
							// A false value checks the custom radio button rather than clearing
							// the default one, so one of the pair is always explicitly checked.
							if (optionUserData.GetValueAtAsBool(i))
								radioButtonEditorUseDefault.Checked		= true;
							else
								radioButtonEditorUseCustom.Checked		= true;
							break;
						case "UseDefaultViewer":
							if(optionUserData.GetValueAtAsBool(i))
								radioButtonViewerDefault.Checked		= true;
							else
								radioButtonViewerUseCustom.Checked		= true;
							break;
						case "WorkingDiff":
							DiffAgainstType tmpF = (DiffAgainstType)optionUserData.GetValueAtAsInt(i);  //set the combobox to what the user wants as default
							switch (tmpF)
							{
								case DiffAgainstType.ds_Current_version:
									comboBoxWorkingDiff.SelectedIndex = 0;
									break;
								case DiffAgainstType.ds_LastCheckedIn:
									comboBoxWorkingDiff.SelectedIndex = 1;
									break;
							}
							break;
						case "FolderDiff":
							checkBoxFolderDiff.Checked					= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowGetLatestFile":
							checkBoxShowGetLatestFile.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowGetLatestFolder":
							checkBoxShowGetLatestFolder.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowCheckOutFile":
							checkBoxShowCheckOutFile.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowCheckOutFolder":
							checkBoxShowCheckOutFolder.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowUndoCheckOutFile":
							checkBoxShowUndoFile.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowUndoCheckOutFolder":
							checkBoxShowUndoFolder.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowHistoryFilterFile":
							checkBoxShowHistoryFilterFile.Checked		= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowHistoryFilterFolder":
							checkBoxShowHistoryFilterFolder.Checked		= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowEdit":
							checkBoxShowEdit.Checked					= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowView":
							checkBoxShowView.Checked					= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowHistoryDiffFile":
							checkBoxShowHistoryDiffFile.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowHistoryDiffFolder":
							checkBoxShowHistoryDiffFolder.Checked		= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowLabelDiffFile":
							checkBoxShowLabelDiffFile.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowLabelDiffFolder":
							checkBoxShowLabelDiffFolder.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowDiffFile":
							checkBoxShowDiffFile.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowDiffFolder":
							checkBoxShowDiffFolder.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "WarnCommitWrongSharePath":
							checkBoxWarnCheckInWrongSharePath.Checked	= optionUserData.GetValueAtAsBool(i);
							break;
						case "WarnFilesToAdd":
							checkBoxWarnFileAdd.Checked					= optionUserData.GetValueAtAsBool(i);
							break;
						case "WarnCheckOutFolder":
							checkBoxWarnCheckOutFolder.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "WarnMergeFailedOnGet":
							checkBoxWarnMergeOnGet.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "WarnEditBinaryFile":
							checkBoxWarnEditBinaryFile.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "WarnCommitFailed":
							checkBoxWarnCommitFails.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "WarnResolveMergeStatus":
							checkBoxResolveMerge.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "UseDefaultLocale":
							if (optionUserData.GetValueAtAsBool(i))		
								radioButtonLocaleUseDefault.Checked		= true;
							else
								radioButtonLocaleUseCustom.Checked		= true;
							break;
						case "CustomLocale":
							// An empty stored locale means the default locale. The culture's name is
							// stored (the list's ValueMember); a name not found in the list leaves
							// the selection unchanged.
							if(optionUserData.GetValueAt(i)=="")		
								radioButtonLocaleUseDefault.Checked		= true;
							else
							{
								// The cast requires the combo's DataSource to be a CultureInfo
								// array. The match is an exact comparison of culture names.
								c		=	Array.FindIndex((System.Globalization.CultureInfo[])comboBoxLocale.DataSource, ci => ci.Name == optionUserData.GetValueAt(i));
								if (c >= 0)
									comboBoxLocale.SelectedIndex		=	c;
							}
							break;
						case "ShowColumn_Checkouts":
							checkBox_columnCheckouts.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowColumn_LocalVersion":
							checkBox_columnLocalVersion.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowColumn_RemoteVersion":
							checkBox_columnRemoteVersion.Checked		= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowColumn_Status":
							checkBox_columnStatus.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowColumn_RemoteDate":
							checkBox_columnRemoteDate.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowColumn_ModifiedDate":
							checkBox_columnModifiedDate.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowColumn_FileType":
							checkBox_columnFileType.Checked				= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowColumn_LocalDate":
							checkBox_columnLocalDate.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowColumn_RemoteSize":
							checkBox_columnRemoteSize.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowColumn_LocalSize":
							checkBox_columnLocalSize.Checked			= optionUserData.GetValueAtAsBool(i);
							break;
						case "ShowColumn_CheckoutLocation":
							checkBox_columnCheckoutLocation.Checked		= optionUserData.GetValueAtAsBool(i);
							break;

						// Vault Pro options
						case "AxosoftOnTimeEnabled":
							chkOnTimeEnable.Checked						= optionUserData.GetValueAtAsBool(i);
							break;
						case "AxosoftOnTimeURL":
							txtOnTimeServerURL.Text						= optionUserData.GetValueAt(i);
							break;
						case "AxosoftOnTimeLoginId":
							txtOnTimeLoginId.Text						= optionUserData.GetValueAt(i);
							break;
						case "AxosoftOnTimeSecurityToken":
							txtOnTimeSecurityToken.Text					= optionUserData.GetValueAt(i);
							break;
						case "AxosoftOnTimeVaultURLType":
							// Zero selects the connection URL button; any other number, not only
							// 1, selects the specific-URL button.
							int		intVaultURLType						=	optionUserData.GetValueAtAsInt(i);
							if (intVaultURLType == 0)
								rbOnTimeVaultURLVaultConnection.Checked	=	true;
							else
								rbOnTimeVaultURLSpecificURL.Checked		=	true;
							break;
						case "AxosoftOnTimeVaultURL":
							txtOnTimeVaultURL.Text						= optionUserData.GetValueAt(i);
							break;

						// These advanced names have no control of their own. They are kept in
						// _nvcOnTimeAdvancedOptions under a "u:" prefix, which is how FormData
						// recognises them and writes them back with the prefix removed.
						case "AxosoftOnTimeCustomerWebService":
						case "AxosoftOnTimeDefectWebService":
						case "AxosoftOnTimeLockWebService":
						case "AxosoftOnTimeProjectWebService":
						case "AxosoftOnTimeReleaseWebService":
						case "AxosoftOnTimeTypeWebService":
						case "AxosoftOnTimeUserWebService":
						case "AxosoftOnTimeWorkflowWebService":
						case "AxosoftOnTimeWebServiceTimeout":
						case "AxosoftOnTimeProxyType":
							_nvcOnTimeAdvancedOptions.Add(string.Format("u:{0}", s), optionUserData.GetValueAt(i));
							break;

						case "VaultProWorkItemEnabled":
							chkVaultProEnable.Checked						= optionUserData.GetValueAtAsBool(i);
							break;

						case "VaultProWorkItemMarkItemCompleted":
							cboVaultProMarkItemCompleted.SelectedIndex		= optionUserData.GetValueAtAsInt(i);
							break;
							
						case "NotifyAppRefresh":
							// Reverses the multiplication by 60 in FormData using integer
							// division, then raises the result to at least 1. For example, a
							// stored 300 shows 5, 90 shows 1 because the remainder is dropped, and
							// 30 gives 0, which is raised to 1.
							numNotifyAppRefresh.Value						= Math.Max(1, optionUserData.GetValueAtAsInt(i) /60);
							break;
					}
				} //eo optionUserdata.count;
				// The notification thresholds and the email address come from the client instance,
				// so they load only when _gci and its ClientInstance exist; otherwise those
				// controls keep their current values.
				if (_gci != null && _gci.ClientInstance !=null)
				{
					if (uo != null)
					{
						// Int32.MinValue marks a value that has not been read. It stays in place
						// when GetLocalInt throws, because the empty catch swallows any exception.
						// The value is then taken from LocalSettings and also written into
						// _gci.ClientInstance.UserOptions with SetLocalInt. A stored value that is
						// itself Int32.MinValue is handled the same way as a missing one.
						int	iLocalSettingVal												=	Int32.MinValue;

						try
						{
							iLocalSettingVal												=	uo.GetLocalInt("NotifyAppDetailsThreshold");
						}
						catch
						{
						}
						if (iLocalSettingVal == Int32.MinValue)
						{
							iLocalSettingVal												=	LocalSettings.GetInt("NotifyAppDetailsThreshold");
							if (_gci != null && _gci.ClientInstance != null && _gci.ClientInstance.UserOptions != null)
								_gci.ClientInstance.UserOptions.SetLocalInt("NotifyAppDetailsThreshold", iLocalSettingVal);
						}
						numNotifyAppDetailsThreshold.Value									=	iLocalSettingVal;
			
						// Resets the marker so the threshold just loaded is not mistaken for
						// NotifyAppLimit; the same read-then-fall-back sequence follows.
						iLocalSettingVal													=	Int32.MinValue;
						try
						{
							iLocalSettingVal												=	uo.GetLocalInt("NotifyAppLimit");
						}
						catch
						{
						}
						if (iLocalSettingVal == Int32.MinValue)
						{
							iLocalSettingVal												=	LocalSettings.GetInt("NotifyAppLimit");
							if (_gci != null && _gci.ClientInstance != null && _gci.ClientInstance.UserOptions != null)
								_gci.ClientInstance.UserOptions.SetLocalInt("NotifyAppLimit", iLocalSettingVal);
						}
						numNotifyAppLimit.Value												=	iLocalSettingVal;
					}
					// The address comes from the client instance and overwrites whatever the text
					// box held.
					txtNotifyEmailAddress.Text												= _gci.ClientInstance.EmailAddress;
				}
				// The Tag is set to false after any Text assignment above. This happens whenever
				// uo is non-null, even when no client instance supplied an address.
				txtNotifyEmailAddress.Tag													= false;
			}
		}
	}
}
