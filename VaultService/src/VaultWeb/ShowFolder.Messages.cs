namespace VaultService.VaultWeb {
	using VaultWebLib;

	public partial class ShowFolder {
		/// <summary>
		/// The master page's repository tree.
		/// </summary>
		protected WebRepository WebRepository1 {
			get { return ((VaultWebMaster)Master).WebRepository1; }
		}

		/// <summary>
		/// Shows a message of the given type in the master page's message area.
		/// </summary>
		private void ShowFeedbackMessage(string strMessage, FeedbackMessageType type) {
			ShowFeedbackMessage(type, strMessage);
		}

		/// <summary>
		/// Tells the user why a VaultServerUtils operation failed; nothing for success.
		/// </summary>
		private void ShowErrorIfNotSuccess(int nResult) {
			ShowErrorIfNotSuccess(nResult, false);
		}

		/// <summary>
		/// Tells the user why a VaultServerUtils operation failed; nothing for success. With
		/// bOnPage the message goes to the page's own error label (it stays when the master's
		/// message area is not drawn, as before a download), else to the message area.
		/// </summary>
		private void ShowErrorIfNotSuccess(int nResult, bool bOnPage) {
			string strMessage;
			switch (nResult) {
				case VaultServerResult.Success:
					return;
				case VaultServerResult.HasLocks:
					strMessage = Resources.Errors.HasLocks;
					break;
				case VaultServerResult.Conflict:
					strMessage = Resources.Errors.Conflict;
					break;
				default:
					strMessage = Resources.Errors.OperationFailed;
					break;
			}
			if (bOnPage) {
				LabelError.Text = strMessage;
				LabelError.Enabled = true;
				LabelError.Visible = true;
			} else {
				ShowErrorMessage(strMessage);
			}
		}
	}
}
