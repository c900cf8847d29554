/*
 * Loads a VaultHistoryQueryRequest into the history filter dialog's controls and reads one back:
 * the getter hands off to GetFormData, and the setter fills the form section by section. The
 * setter runs in a fixed order: target and folder state first, then dates, labels, users, filename
 * substrings, actions, comments and up to three sort keys. The folder-or-file decision made first
 * limits what later sections may enable, so a file target always ends with no filename filter. A
 * section whose request value matches no case leaves its controls as they were.
 */
using System;
using System.Windows.Forms;
using VaultLib;

namespace VaultClientPresentationLib
{
	public partial class HistoryFilter : FormDialogBase_Fixed
	{
		/// <summary>
		/// Masks the sort field code out of a Sorts entry. The DESCENDING bit, outside the mask,
		/// marks the sort as descending.
		/// </summary>
		private const long SortFieldsMask = 0x7FFF0000L;

		public VaultHistoryQueryRequest FormData
		{
			get
			{
				// Building the request from the controls is left entirely to GetFormData.
				return GetFormData();
			}
			set
			{
				VaultHistoryQueryRequest vhqr = value;

				TopID = vhqr.TopID;
				RepID = vhqr.RepID;

				textBoxGeneralTop.Text = vhqr.TopName;
				// IsFolder must be set before the branches below, which read the property rather
				// than vhqr.IsFolder in the recursive and filename checks.
				IsFolder = vhqr.IsFolder;
				//This also forces recursive and show dialog settings
				if(IsFolder == false)
				{
					this.checkBoxGeneralRecursive.Checked = false;
					this.checkBoxGeneralRecursive.Enabled = false;
				}
				else
				{
					checkBoxGeneralRecursive.Checked = vhqr.Recursive;
					this.checkBoxGeneralRecursive.Enabled = true;
				}


				// Repeats the recursive-box enabling above and also switches the filename and
				// by-version/by-item radios between enabled and disabled.
				if(vhqr.IsFolder)
				{
					checkBoxGeneralRecursive.Enabled = true;
					radioButtonFilenamesNoFilter.Enabled = true;
					radioButtonFilenamesByExtension.Enabled = true;
					radioButtonFilenamesByString.Enabled = true;
					radioButtonByVersion.Enabled = radioButtonByItem.Enabled = true;
					// When editing a favorite, the existing by-item/by-version choice is kept;
					// otherwise a folder always starts in by-item mode.
					if(_mode != HistoryDialogMode.EditFavorite)
					{
						radioButtonByItem.Checked  = true;
					}
					// The box is checked when the user option is false, so the two always hold
					// opposite values.
					this.checkBoxShowDialog.Checked = ! gci.ClientInstance.UserOptions.GetBool("ShowHistoryFilterFolder");
				}
				else
				{
					checkBoxGeneralRecursive.Enabled = false;
					radioButtonFilenamesNoFilter.Checked = true;
					radioButtonFilenamesNoFilter.Enabled = false;
					radioButtonFilenamesByExtension.Enabled = false;
					radioButtonFilenamesByString.Enabled = false;
					// A file target cannot stay in by-version mode: it is unchecked and disabled
					// before by-item is checked.
					radioButtonByVersion.Enabled = radioButtonByVersion.Checked = radioButtonByItem.Enabled = false;
					this.radioButtonByItem.Checked = true;
					this.checkBoxShowDialog.Checked = ! gci.ClientInstance.UserOptions.GetBool("ShowHistoryFilterFile");
				}

				//Set dates
				if(vhqr.DateFilterType == 0)
				{
					radioButtonDatesNoFilter.Checked = true;
				}
				else if (vhqr.DateFilterType == 2)
				{
					radioButtonDatesExcludeBefore.Checked = true;
					this.dateTimePickerDatesExcludeBefore.Value = vhqr.EndDate.GetDateTime();
				}
				else if (vhqr.DateFilterType == 1)
				{
					radioButtonDatesExcludeAfter.Checked = true;
					this.dateTimePickerDatesExcludeAfter.Value = vhqr.BeginDate.GetDateTime();
				}
				else if (vhqr.DateFilterType == 3)
				{
					radioButtonDatesIncludeRange.Checked = true;
					this.dateTimePickerDatesIncludeFrom.Value = vhqr.BeginDate.GetDateTime();
					this.dateTimePickerDatesIncludeTo.Value = vhqr.EndDate.GetDateTime();
				}
				else if (vhqr.DateFilterType == 4)
				{
					radioButtonDatesIncludeDays.Checked = true;
					numericUpDownDatesIncludeDays.Value = vhqr.IncludePastDays;
				}

				//Set labels
				if(vhqr.LabelFilterType == (int) LabelFilterType.None)
				{
					radioNoLabelFilter.Checked = true;
				}
				else if(vhqr.LabelFilterType == (int) LabelFilterType.Before)
				{
					// Before takes LabelBeginName and Since takes LabelEndName, each into its own
					// text box.
					radioBeforeLabel.Checked = true;
					this.textBoxBeforeLabel.Text = vhqr.LabelBeginName;
				}
				else if(vhqr.LabelFilterType == (int) LabelFilterType.Since)
				{
					radioSinceLabel.Checked = true;
					this.textBoxAfterLabel.Text = vhqr.LabelEndName;
				}
				else if(vhqr.LabelFilterType == (int) LabelFilterType.Range)
				{
					radioLabelRange.Checked = true;
					this.textBoxFromLabel.Text = vhqr.LabelBeginName;
					this.textBoxToLabel.Text = vhqr.LabelEndName;
				}

				//Set Users
				if(vhqr.Users == null || vhqr.Users.Length == 0)
				{
					radioButtonUsersNoFilter.Checked = true;
				}
				else
				{
					radioButtonUsersFilterByUser.Checked = true;
					listBoxUsersUserList.BeginUpdate();
					// Logins missing from the list box are skipped. Selections are only added
					// here, never cleared, and BeginUpdate/EndUpdate batch the redraw.
					foreach (VaultUser vu in vhqr.Users)
					{
						int ind = this.listBoxUsersUserList.FindStringExact(vu.Login);
						if(ind >= 0)
						{
							listBoxUsersUserList.SetSelected(ind, true);
						}
					}
					listBoxUsersUserList.EndUpdate();

				}

				//File names substrings
				System.Text.StringBuilder sb;
				// The !IsFolder test forces no filter for files whatever SubstringType says.
				if(!IsFolder || vhqr.SubstringType == 0)
				{
					radioButtonFilenamesNoFilter.Checked = true;
				}
				else if(vhqr.SubstringType == 2)
				{
					radioButtonFilenamesByExtension.Checked = true;
					sb = new System.Text.StringBuilder();
					// Extensions are joined with spaces and the trailing space trimmed, e.g.
					// {"cs", "txt"} gives "cs txt".
					foreach (string s in vhqr.Substrings)
					{
						sb.AppendFormat("{0} ",s);
					}
					this.textBoxFilenamesByExtension.Text = sb.ToString().Trim();

				}
				else if(vhqr.SubstringType == 1)
				{
					radioButtonFilenamesByString.Checked = true;
					// By-string mode shows only the first substring; any further entries are not
					// displayed.
					this.textBoxFilenamesByString.Text = vhqr.Substrings[0];
				}
			
				//Actions
				if(vhqr.Actions != null && vhqr.Actions.Length > 0)
				{
					checkBoxActionsAdd.Checked = false;
					this.checkBoxActionsBranch.Checked = false;
					this.checkBoxActionsCheckin.Checked = false;
					this.checkBoxActionsDelete.Checked = false;
					this.checkBoxActionsMove.Checked= false; 
					this.checkBoxActionsObliterate.Checked = false;
					this.checkBoxActionsPinUnpin.Checked= false;
					this.checkBoxActionsUndelete.Checked= false;
					this.checkBoxActionsRename.Checked= false;
					this.checkBoxActionsShare.Checked= false;
					this.checkBoxActionsPropertyChange.Checked= false;
					this.checkBoxActionsRollback.Checked= false;
					this.checkBoxActionsLabel.Checked = false;
					this.checkBoxActionsSnapshot.Checked= false;
					int total_checked = 0;
					foreach (long hact in vhqr.Actions)
					{

						switch ((int)hact)
						{
							// Add and Share both check the Add box, while ShareCheckout checks the
							// Share box.
							case (int)HistoryAction.Add:
							case (int)HistoryAction.Share:
								checkBoxActionsAdd.Checked = true;
								total_checked++;
								break;
							case (int)HistoryAction.Branch:
							case (int)HistoryAction.BranchNext:
								this.checkBoxActionsBranch.Checked = true;
								total_checked++;
								break;
							case (int)HistoryAction.Checkin:
								this.checkBoxActionsCheckin.Checked = true;
								total_checked++;
								break;
							case (int)HistoryAction.Delete:
								this.checkBoxActionsDelete.Checked = true;
								total_checked++;
								break;
							case (int)HistoryAction.Move:
								this.checkBoxActionsMove.Checked= true;
								total_checked++;
								break;
							case (int)HistoryAction.Obliterate:
								this.checkBoxActionsObliterate.Checked = true;
								total_checked++;
								break;
							case (int)HistoryAction.Pin:
							case (int)HistoryAction.Unpin:
								this.checkBoxActionsPinUnpin.Checked= true;
								total_checked++;
								break;
							case (int)HistoryAction.Undelete:
								this.checkBoxActionsUndelete.Checked= true;
								total_checked++;
								break;
							case (int)HistoryAction.Rename:
								this.checkBoxActionsRename.Checked= true;
								total_checked++;
								break;
							case (int)HistoryAction.ShareCheckout:
								this.checkBoxActionsShare.Checked= true;
								total_checked++;
								break;
							case (int)HistoryAction.PropertyChange:
								this.checkBoxActionsPropertyChange.Checked= true;
								total_checked++;
								break;
							case (int)HistoryAction.Rollback:
								this.checkBoxActionsRollback.Checked= true;
								total_checked++;
								break;
							case (int)HistoryAction.Label:
								this.checkBoxActionsLabel.Checked = true;
								total_checked++;
								break;
							case (int)HistoryAction.Snapshot:
								this.checkBoxActionsSnapshot.Checked= true;
								total_checked++;
								break;
						}
					}
					// The count rises once per matching entry, not once per box. Three boxes each
					// cover two codes, so 14 boxes plus 3 gives 17 when each listed code appears
					// once; duplicate entries count too. Unknown codes add nothing.
					if (total_checked == 17)
					{
						buttonToggle.Tag = "uncheck";
						buttonToggle.Text = "Uncheck All";
					}
				}

				//Comments
				switch (vhqr.CommentFilter)
				{
					// A filter value outside these three cases changes no comment radio.
					case (int)CommentFilterType.None:
						radioButtonCommentsNoFilter.Checked = true;
						break;
					case (int)CommentFilterType.Any:
						radioButtonCommentsAny.Checked = true;
						break;
					case (int)CommentFilterType.Substring:
						radioButtonCommentsByString.Checked = true;
						this.textBoxCommentsByString.Text = vhqr.CommentSubstring;
						break;
				}

				//Sorting
				if(vhqr.Sorts != null)
				{
					if(vhqr.Sorts.Length > 0)
					{
						// The masked field code is boxed as an int so it can be matched against
						// the values stored in the combo box items.
						int code = (int) (vhqr.Sorts[0] & SortFieldsMask);
						object codeObject = code;
						ComboBoxItem.SelectByValue(this.comboBoxSort1Field,codeObject);
						// Descending is tested separately from the field code, since that bit lies
						// outside SortFieldsMask.
						if((vhqr.Sorts[0] & VaultEnums.ValueRestrictions.DESCENDING) == VaultEnums.ValueRestrictions.DESCENDING)
						{
							radioButtonSort1Descending.Checked = true;
						}
						else
						{
							radioButtonSort1Ascending.Checked = true;
						}
					}
					// Each sort slot is filled only if the array is long enough; entries beyond
					// the third are ignored.
					if(vhqr.Sorts.Length > 1)
					{
						int code = (int) (vhqr.Sorts[1] & SortFieldsMask);
						object codeObject = code;
						ComboBoxItem.SelectByValue(this.comboBoxSort2Field,codeObject);
						if((vhqr.Sorts[1] & VaultEnums.ValueRestrictions.DESCENDING) == VaultEnums.ValueRestrictions.DESCENDING)
						{
							radioButtonSort2Descending.Checked = true;
						}
						else
						{
							radioButtonSort2Ascending.Checked = true;
						}
					}
					if(vhqr.Sorts.Length > 2)
					{
						int code = (int) (vhqr.Sorts[2] & SortFieldsMask);
						object codeObject = code;
						ComboBoxItem.SelectByValue(this.comboBoxSort3Field,codeObject);
						if((vhqr.Sorts[2] & VaultEnums.ValueRestrictions.DESCENDING) == VaultEnums.ValueRestrictions.DESCENDING)
						{
							radioButtonSort3Descending.Checked = true;
						}
						else
						{
							radioButtonSort3Ascending.Checked = true;
						}
					}
				}
	
		
			}//End of set

		}//End of property

	}//End of form
}//end of namespace
