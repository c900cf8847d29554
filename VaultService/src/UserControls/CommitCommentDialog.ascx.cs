namespace VaultService.UserControls {
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	/// <summary>
	/// The dialog in which VaultWeb's menu asks for the comment of a change it commits; Comment is
	/// the text entered.
	/// </summary>
	public partial class CommitCommentDialog : UserControl {
		protected TextBox TextBoxComment;

		/// <summary>The comment entered.</summary>
		public string Comment {
			get { return TextBoxComment.Text; }
			set { TextBoxComment.Text = value; }
		}
	}
}
