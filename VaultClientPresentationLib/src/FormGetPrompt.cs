using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Asks what happens to a modified local file that a get or an unshelve would replace:
	/// overwrite it (Merge None) or keep it (Merge SkipFileIfModified). For an unshelve the
	/// shelveset and its item are named.
	/// </summary>
	public class FormGetPrompt : FormDialogBase_Fixed
	{
		/// <summary>The keys of the input and output tables.</summary>
		public enum Properties
		{
			/// <summary>Input: the GUI client instance (GUIClientInstance).</summary>
			GCI,
			/// <summary>Input: the prompt is for an unshelve (bool).</summary>
			IsUnshelve,
			/// <summary>Input: the current choice; output: the user's (MergeType).</summary>
			Merge,
			/// <summary>Input: the file's working folder (WorkingFolder).</summary>
			WF,
			/// <summary>Input: the repository file (VaultClientFile).</summary>
			File,
			/// <summary>Input: the new version's local copy (string; may be empty).</summary>
			NewFilename,
			/// <summary>Input: the modified local file (string).</summary>
			OrigFilename,
			/// <summary>Input: the shelveset (ShelvesetDetails).</summary>
			ShelvesetDetails,
			/// <summary>Input: the shelved item (ShelvesetItem).</summary>
			ShelvesetItem
		}

		private Label labelMessage;
		private RadioButton radioOverwrite;
		private RadioButton radioKeep;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>
		/// The prompt for the inputs in inputParams.
		/// </summary>
		public FormGetPrompt(Hashtable inputParams)
		{
			labelMessage = new Label();
			radioOverwrite = new RadioButton();
			radioKeep = new RadioButton();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			labelMessage.SetBounds(12, 12, 420, 60);
			radioOverwrite.SetBounds(12, 78, 420, 20);
			radioKeep.SetBounds(12, 102, 420, 20);
			buttonOK.SetBounds(276, 134, 75, 23);
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonCancel.SetBounds(357, 134, 75, 23);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(444, 169);
			Controls.AddRange(new Control[] { labelMessage, radioOverwrite, radioKeep, buttonOK, buttonCancel });
			ResumeLayout(false);

			if (inputParams == null)
			{
				inputParams = new Hashtable();
			}
			bool bUnshelve = (bool)(inputParams[Properties.IsUnshelve] ?? false);
			string strOrig = (string)(inputParams[Properties.OrigFilename] ?? string.Empty);
			ShelvesetDetails details = inputParams[Properties.ShelvesetDetails] as ShelvesetDetails;
			Text = bUnshelve ? "Unshelve" : "Get";
			labelMessage.Text = strOrig + " has been modified." + Environment.NewLine
				+ (bUnshelve ? "The shelved version" + ((details != null) ? " from " + details.Name : string.Empty) : "The version from the repository")
				+ " would replace it.";
			radioOverwrite.Text = bUnshelve ? "Overwrite it with the shelved version" : "Overwrite it";
			radioKeep.Text = "Keep the local file";
			MergeType merge = (MergeType)(inputParams[Properties.Merge] ?? MergeType.None);
			radioKeep.Checked = (merge == MergeType.SkipFileIfModified);
			radioOverwrite.Checked = !radioKeep.Checked;
		}

		/// <summary>
		/// Merge: None to overwrite, SkipFileIfModified to keep the local file.
		/// </summary>
		public override Hashtable GetDialogOutput()
		{
			Hashtable results = new Hashtable();
			results[Properties.Merge] = radioOverwrite.Checked ? MergeType.None : MergeType.SkipFileIfModified;
			return results;
		}
	}
}
