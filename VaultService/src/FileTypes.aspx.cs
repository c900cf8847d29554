/*
 * Lets a repository admin edit four repository options: mergeable file extensions, file
 * exclusions, folder exclusions and the default EOL conversion. RepID 0 means the default
 * repository settings. On first load it fills the EOL drop-down, reads the options with
 * ListRepositoryOptions and shows each list as "; "-joined text. Save reads the full options
 * again, overwrites only these four fields from the form and writes them back. For RepID 0, the
 * Apply buttons pass a getter/setter delegate pair and the edited value to
 * BatchApplyRepositorySetting0 and switch to the batch view. Its Finished event switches back. The
 * title is kept in ViewState so each view keeps its heading across postbacks.
 */
using System;
using System.Text;

using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using VaultLib; 
using VaultServiceAPILib;
using VaultWebLib;

namespace VaultService
{
	public class FileTypes : VaultPage
	{
		protected System.Web.UI.WebControls.MultiView MultiViewFileTypes;
		protected System.Web.UI.WebControls.View ViewFileTypes;
		protected System.Web.UI.WebControls.TextBox TextBoxMergeableFiles;
		/// <summary>
		/// The Apply cells are shown only for RepID 0: Page_Load sets them Visible there and
		/// nowhere sets them back to false.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlTableCell tdApplyMergeableFilesSetting;
		protected System.Web.UI.WebControls.Button ButtonApplyMergeableFilesSetting;
		protected System.Web.UI.WebControls.TextBox TextBoxFileExclusions;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdApplyFileExclusionsSetting;
		protected System.Web.UI.WebControls.Button ButtonApplyFileExclusionsSetting;
		protected System.Web.UI.WebControls.TextBox TextBoxFolderExclusions;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdApplyFolderExclusionsSetting;
		protected System.Web.UI.WebControls.Button ButtonApplyFolderExclusionsSetting;
		protected System.Web.UI.WebControls.DropDownList DropDownListEOLConversion;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdApplyEOLConversionSetting;
		protected System.Web.UI.WebControls.Button ButtonApplyEOLConversionSetting;
		protected System.Web.UI.WebControls.Button ButtonSave;
		protected System.Web.UI.HtmlControls.HtmlTableCell tdBlankColumnInRowSave;
		protected System.Web.UI.WebControls.View ViewBatchApplySetting;
		protected BatchApplyRepositorySetting BatchApplyRepositorySetting0;

        /// <summary>
        /// Page_Load copies the ViewState copy back onto Title on every request, so a title set
        /// once, on first load or on a view switch, survives later postbacks.
        /// </summary>
        private void SetTitle(string s)
        {
            ViewState["Title"] = s;
            this.Title = s;
        }

		protected void Page_Load(object sender, System.EventArgs e)
		{
            // A request without a usable repository id is sent to this page with RepID=default.
            // Passing true ends the response, so nothing below runs for it.
            if (Helpers.RequestedRepID(Request) == -1)
                Response.Redirect("FileTypes.aspx?RepID=default", true);

            // The permission check runs before any option is read or shown.
            Helpers.RequireRepositoryAdmin();

            if (ViewState["Title"] != null)
            {
                this.Title = ((string) ViewState["Title"]);
            }

            if (RepID == 0)
            {
                if(!IsPostBack)
                {
                    SetTitle( "File Types - Default Repository Settings");
                    ButtonSave.Text = "Save Default Repository Settings";
                }
				tdApplyMergeableFilesSetting.Visible = true;
				tdApplyFileExclusionsSetting.Visible = true;
				tdApplyFolderExclusionsSetting.Visible = true;
				tdApplyEOLConversionSetting.Visible = true;
				tdBlankColumnInRowSave.Visible=true;
            }
            else if(!IsPostBack)
            {
                SetTitle("File Types - "+Helpers.RepName(RepID));
            }
			// Runs on first load only. On postbacks the drop-down items and text boxes come back
			// from view state, so running this again would duplicate the items and overwrite the
			// user's edits.
			if (!Page.IsPostBack)
			{
				// Item values are integer codes as strings, listed in display order rather than
				// numeric order. EOLConversionObj.ToString maps the same codes to the same labels,
				// so the two must change together.
				DropDownListEOLConversion.Items.Add(new ListItem("None",1.ToString()));
				DropDownListEOLConversion.Items.Add(new ListItem("Native",2.ToString()));
				DropDownListEOLConversion.Items.Add(new ListItem("Windows (CRLF)",5.ToString()));
				DropDownListEOLConversion.Items.Add(new ListItem("Unix (LF)",4.ToString()));
				DropDownListEOLConversion.Items.Add(new ListItem("Mac (CR)",3.ToString()));
				VaultRepositoryOptions vro = new VaultRepositoryOptions();
				vro.RepID = RepID;
				int res = VaultAdminServiceAPI.ListRepositoryOptions(vro);
				if (res!=SoapExceptions.SOAP_error_ok)
				{
					// A failed read throws, so the page is never shown with empty option fields.
					throw new Exception("An error occurred loading Repository Options: "+Helpers.ErrorMessage(res));
				}
				TextBoxMergeableFiles.Text = ListToString(vro.MergeableFileExtensions);
				TextBoxFileExclusions.Text = ListToString(vro.FileExclusionList);
				TextBoxFolderExclusions.Text = ListToString(vro.FolderExclusionList);
				// Selects the item whose code equals DefaultEOL. If no code matches, the list
				// keeps its default selection.
				foreach(ListItem li in DropDownListEOLConversion.Items)
				{
					if (vro.DefaultEOL==int.Parse(li.Value))
					{
						DropDownListEOLConversion.SelectedIndex= DropDownListEOLConversion.Items.IndexOf(li);
						break;
					}
				}
			}
		}
		
		bool IsDefaultRepository
		{
			get
			{
				return RepID == 0;
			}
		}

		protected void ButtonSave_Click(object sender, System.EventArgs e)
		{
			VaultRepositoryOptions vro = new VaultRepositoryOptions();
			vro.RepID = RepID;
			// Reads the current options first, so that fields this page does not edit are written
			// back with their server values.
			int res = VaultAdminServiceAPI.ListRepositoryOptions(vro);
			if (res!=SoapExceptions.SOAP_error_ok)
			{
                ShowErrorMessage("An error occurred: "+Helpers.ErrorMessage(res));
				return;
			}
			// StringToList trims spaces and stray outer semicolons from the typed text before it
			// is stored.
			vro.MergeableFileExtensions = StringToList(TextBoxMergeableFiles.Text);
			vro.FileExclusionList = StringToList(TextBoxFileExclusions.Text);
			vro.FolderExclusionList = StringToList(TextBoxFolderExclusions.Text);
			vro.DefaultEOL = EOLConversion;
			res = VaultAdminServiceAPI.SetRepositoryOptions(vro);
			if (res!=SoapExceptions.SOAP_error_ok)
			{
                ShowErrorMessage("An error occurred: "+Helpers.ErrorMessage(res));
				return;
			}
            // The restart notice is shown only when a specific repository was saved, not the
            // default settings.
            if (RepID != 0)
            {
                ShowFeedbackMessage(FeedbackMessageType.Information, "The settings have been saved.  Clients may need to be restarted before changes are reflected on the client side.");
            }
            else
            {
                ShowFeedbackMessage(FeedbackMessageType.Information, "The settings have been saved.");
            }
        }

		protected void ButtonApplyMergeableFilesSetting_Click(object sender, System.EventArgs e)
		{
			// The value is taken from the text box now, so it can differ from what was last saved.
			// The delegates let the batch control read and write this one field on each repository
			// it updates.
			BatchApplyRepositorySetting0.Present("Mergeable Files", 
				new BatchApplyRepositorySetting.GetCurrentValueDelegate(GetMergeableFiles), 
				new BatchApplyRepositorySetting.SetNewValueDelegate(SetMergeableFiles), 
				new StringListObj(StringToList(TextBoxMergeableFiles.Text)));
			// Shows the second view of MultiViewFileTypes, where the batch control runs.
			// BatchApplyRepositorySetting0_Finished returns to index 0.
			MultiViewFileTypes.ActiveViewIndex = 1;
            SetTitle("Mergeable Files - Apply Setting");
		}

		private static string GetMergeableFiles(VaultLib.VaultRepositoryOptions vro)
		{
			// StringListObj sorts the array it receives in place, so this also reorders
			// vro.MergeableFileExtensions.
			return new StringListObj(vro.MergeableFileExtensions).ToString();
		}

		private static void SetMergeableFiles(VaultLib.VaultRepositoryOptions vro, object value)
		{
			// The value must be the StringListObj passed to Present above; any other type throws
			// InvalidCastException.
			vro.MergeableFileExtensions = ((StringListObj)value).List;
		}

		protected void ButtonApplyFileExclusionsSetting_Click(object sender, System.EventArgs e)
		{
			BatchApplyRepositorySetting0.Present("File Exclusions",
				new BatchApplyRepositorySetting.GetCurrentValueDelegate(GetFileExclusions), 
				new BatchApplyRepositorySetting.SetNewValueDelegate(SetFileExclusions),
				new StringListObj(StringToList(TextBoxFileExclusions.Text)));
			MultiViewFileTypes.ActiveViewIndex = 1;
            SetTitle("File Exclusions - Apply Setting");
		}

		private static string GetFileExclusions(VaultLib.VaultRepositoryOptions vro)
		{
			// As with mergeable files, this sorts vro.FileExclusionList in place and returns it ";
			// "-joined.
			return new StringListObj(vro.FileExclusionList).ToString();
		}

		private static void SetFileExclusions(VaultLib.VaultRepositoryOptions vro, object value)
		{
			vro.FileExclusionList = ((StringListObj)value).List;
		}

		protected void ButtonApplyFolderExclusionsSetting_Click(object sender, System.EventArgs e)
		{
			BatchApplyRepositorySetting0.Present("Folder Exclusions",
				new BatchApplyRepositorySetting.GetCurrentValueDelegate(GetFolderExclusions),
				new BatchApplyRepositorySetting.SetNewValueDelegate(SetFolderExclusions),
				new StringListObj(StringToList(TextBoxFolderExclusions.Text)));
			MultiViewFileTypes.ActiveViewIndex = 1;
            SetTitle("Folder Exclusions - Apply Setting");
		}

		private static string GetFolderExclusions(VaultLib.VaultRepositoryOptions vro)
		{
			// Sorts vro.FolderExclusionList in place and returns it "; "-joined.
			return new StringListObj(vro.FolderExclusionList).ToString();
		}

		private static void SetFolderExclusions(VaultLib.VaultRepositoryOptions vro, object value)
		{
			vro.FolderExclusionList = ((StringListObj)value).List;
		}

		protected void ButtonApplyEOLConversionSetting_Click(object sender, System.EventArgs e)
		{
			BatchApplyRepositorySetting0.Present("EOL Conversion",
				new BatchApplyRepositorySetting.GetCurrentValueDelegate(GetEOLConversion),
				new BatchApplyRepositorySetting.SetNewValueDelegate(SetEOLConversion),
				new EOLConversionObj(EOLConversion));
			MultiViewFileTypes.ActiveViewIndex = 1;
            SetTitle("EOL Conversion - Apply Setting");
		}

		private static string GetEOLConversion(VaultLib.VaultRepositoryOptions vro)
		{
			// Shows the repository's current EOL code as its drop-down label, or "(Unknown)".
			return new EOLConversionObj(vro.DefaultEOL).ToString();
		}

		private static void SetEOLConversion(VaultLib.VaultRepositoryOptions vro, object value)
		{
			vro.DefaultEOL = ((EOLConversionObj)value).Type;
		}

		protected void BatchApplyRepositorySetting0_Finished(BatchApplyRepositorySetting.ResultType resultType, string errorMessage)
		{
			// The Apply buttons appear only for RepID 0, so returning to the list view restores
			// the default-settings title. Result types other than Success and Error show no
			// message.
			MultiViewFileTypes.ActiveViewIndex = 0;
            SetTitle("File Types - Default Repository Settings");
			switch (resultType)
			{
				case BatchApplyRepositorySetting.ResultType.Success:
                    ShowFeedbackMessage(FeedbackMessageType.Information, "The setting was saved in the selected repositories. Clients may need to be restarted before the changes are reflected on the client side.");
					break;
				case BatchApplyRepositorySetting.ResultType.Error:
                    ShowErrorMessage("An error occurred while saving the setting in the selected repositories: " + errorMessage);
					break;
			}
		}

		[Serializable]
		private class EOLConversionObj
		{
			public int Type;
			public EOLConversionObj(int type)
			{
				Type = type;
			}
			public override string ToString()
			{
				switch (Type)
				{
					case 1:
						return "None";
					case 2:
						return "Native";
					case 5:
						return "Windows (CRLF)";
					case 4:
						return "Unix (LF)";
					case 3:
						return "Mac (CR)";
					default:
						return "(Unknown)";
				}
			}
		}

		private int EOLConversion
		{
			get
			{
				// Parses the selected item's value, for example "4" for "Unix (LF)", back into the
				// code stored in DefaultEOL.
				return int.Parse(DropDownListEOLConversion.SelectedItem.Value);
			}
		}

		[Serializable]
		private class StringListObj
		{
			public string[] List;
			public StringListObj(string[] list)
			{
				if (list != null)
				{
					List = list;
					Array.Sort(List);
				}
				else
				{
					List = new string[0];
				}
			}
			public override string ToString()
			{
				return ListToString(List);
			}
		}

		private static string ListToString(string[] a)
		{
			// Null and empty both give "". Otherwise, for example, {"a", "b"} gives "a; b".
			if (a == null || a.Length == 0) return "";
			System.Text.StringBuilder sb = new StringBuilder();
			bool first = true;
			foreach (string s in a)
			{
				if (first)
				{
					first = false;
				}
				else
				{
					sb.Append("; ");
				}
				sb.Append(s);
			}
			return sb.ToString();
		}
		private static string[] StringToList(string s)
		{
			// s must not be null. Example: " ;a; b ;;" becomes ";a; b ;;" after Trim, then "a; b "
			// after Trim(';'), splits into "a" and " b ", and is trimmed to {"a", "b"}. Inner
			// empty entries such as in "a;;b" are kept as "".
			s = s.Trim();
			s = s.Trim(';');
			if (s.Length <= 0) return (new string[0]);
			string[] to_split = s.Split(';');
			if (to_split == null || to_split.Length == 0) return (new string[0]);
			string[] r = new string[to_split.Length];
			for (int j = 0; j < to_split.Length; j++)
			{
				r[j] = to_split[j].Trim();
			}
			return r;
		}
	}
}
