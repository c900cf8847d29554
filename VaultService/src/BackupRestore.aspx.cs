/*
 * Global-admin page that lists backups in a grid bound through an ObjectDataSource, creates new
 * backups and restores the database from a chosen one. A backup starts from a modal dialog: its OK
 * handler checks and completes the file name, calls VaultAdminServiceAPI.CreateBackup and rebinds
 * the grid. A restore goes through a per-row modal dialog that asks for an SA password. The row
 * command, or the dialog found open, sets RestoreName, and ButtonOK2_Click passes that name with
 * the password to VaultAdminServiceAPI.Restore. A nonzero result from either call is shown as an
 * error message.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using AjaxControlToolkit;
using VaultLib;
using VaultServiceAPILib;
using VaultWebLib;

namespace VaultService
{
    /// <summary>
    /// Summary description for BackupRestore.
    /// </summary>
    public class BackupRestore : VaultPage
    {
        private const int LastPageIndex = 3;

        protected TextBox TextBoxBackupFileName;
        protected TextBox TextBoxDescription;
        protected Button ButtonBackup;
        protected Panel PanelBackupInteractive;
        protected Label LabelBackupWarning;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected Panel message;
        protected Button ButtonBackupOK;
        protected Button ButtonCancelBackup;
        protected AnimationExtender AnimationExtender1;
        protected ModalPopupExtender ModalPopupExtenderBackup;
        protected GridView GridViewBackups;
        protected Panel Panel2;
        protected TextBox TextBoxSAPassword;
        protected Button ButtonOK2;
        protected Button ButtonCancel2;
        protected AnimationExtender AnimationExtender2;
        protected ObjectDataSource ObjectDataSourceBackups;

        /// <summary>
        /// File name of the backup to restore, held in PageState between the postback that opens a
        /// row's dialog and the one that confirms it.
        /// </summary>
        protected string RestoreName
        {
            get { return (string) PageState["RestoreName"]; }
            set { PageState["RestoreName"] = value; }
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Registers client functions for the markup. One hides an element by ID; the other two
            // show and hide the 'updateProgressDiv' element while an update runs.
            var sb = new System.Text.StringBuilder();
            sb.Append("\r\n<script type='text/javascript' language='javascript'>\r\n    function hideBox(comp1)\r\n     {\r\n        \r\n        var p = $get(comp1);\r\n      \r\n        p.style.display = 'none';\r\n\r\n     }\r\n    function onUpdating(){\r\n        // get the update progress div\r\n        var updateProgressDiv = $get('updateProgressDiv'); \r\n\r\n        \r\n        // make it visible        \r\n        updateProgressDiv.style.display = '';\t    \r\n        \r\n           \r\n    }\r\n\r\n    function onUpdated() {\r\n        // get the update progress div\r\n        var updateProgressDiv = $get('updateProgressDiv'); \r\n        // make it invisible\r\n        updateProgressDiv.style.display = 'none';\r\n\r\n\r\n    }\r\n</script>");
            Page.ClientScript.RegisterStartupScript(GetType(), "Updating", sb.ToString());

            // make sure requesting user is a WV global admin
            Helpers.RequireGlobalAdmin();

            // set the target to the OK button
            AnimationExtender2.TargetControlID = ButtonOK2.UniqueID;
        }

        /// <summary>
        /// Saves the grid's sort in PageState after each sort.
        /// </summary>
        protected void GridViewBackups_Sorted(object sender, EventArgs e)
        {
            PageState["SortExpression"] = GridViewBackups.SortExpression;
            PageState["SortDirection"] = GridViewBackups.SortDirection;
        }

        protected void ButtonOK2_Click(object sender, EventArgs e)
        {
            // The restore link opens the dialog on the client (it is its extender's target), so no row command names
            // the backup: it is the one of the row whose dialog was left open.
            foreach (GridViewRow row in GridViewBackups.Rows)
                if (((ModalPopupExtender)row.FindControl("LinkButtonRestore_ModalPopupExtender")).IsShown)
                    RestoreName = ((LinkButton)row.FindControl("LinkButtonRestore")).CommandArgument;
            // If no row's dialog is found open, RestoreName keeps whatever an earlier row command
            // stored.
            var restore = new VaultRestore();
            restore.FileName = RestoreName;
            restore.SAPassword = TextBoxSAPassword.Text;

            int result = VaultAdminServiceAPI.Restore(restore);
            if (result == 0)
            {
                // Selects the data again and rebinds, so the grid lists the backups as they are
                // after the restore.
                ObjectDataSourceBackups.Select();
                GridViewBackups.DataBind();
            }
            else
                ShowErrorMessage("Unable to restore the database: " + Helpers.ErrorMessage(result));
            // the dialog closes with this post back (the rows' dialogs, bound anew or not)
            foreach (GridViewRow row in GridViewBackups.Rows)
                ((ModalPopupExtender)row.FindControl("LinkButtonRestore_ModalPopupExtender")).Hide();
        }

        protected void TextBoxBackupFileName_TextChanged(object sender, System.EventArgs e)
        {
            // Enables the backup button only while the page's validators pass.
            if (Page.IsValid)
                ButtonBackup.Enabled = true;
            else
                ButtonBackup.Enabled = false;
        }

        protected void ButtonBackupOK_Click(object sender, System.EventArgs e)
        {
            // OK posts the page back while the dialog is open: close it, so the page does not come back with it
            ModalPopupExtenderBackup.Hide();
            string fileName = TextBoxBackupFileName.Text.Trim();

            // A name that is empty after trimming fails.
            bool OK = fileName != String.Empty;

            // Rejects characters that file names cannot hold. The untrimmed text is checked, while
            // the trimmed name is the one used. For example, 'nightly' passes, but 'a/b' or 'c:x'
            // fail, and the handler then returns without any message.
            foreach (char c in TextBoxBackupFileName.Text)
            {
                OK &= c != '/' && c != '\\' && c != ':' && c != '*' && c != '?' && c != '\"' && c != '<' && c != '>' &&
                      c != '|';
            }

            if (!OK)
                return;

            // Appends the extension unless it is already there: 'nightly' becomes
            // 'nightly.sgvbak', and 'nightly.sgvbak' is kept. The check is case-sensitive, so
            // 'x.SGVBAK' becomes 'x.SGVBAK.sgvbak'.
            if (!fileName.EndsWith(".sgvbak"))
                fileName += ".sgvbak";

            var backup = new VaultBackup();
            backup.FileName = fileName;
            backup.Description = TextBoxDescription.Text;

            int result = VaultAdminServiceAPI.CreateBackup(backup.FileName, backup.Description);
            if (result == 0)
            {
                ObjectDataSourceBackups.Select();
                GridViewBackups.DataBind();
            }
            else
                ShowErrorMessage("Unable to back up the database: " + Helpers.ErrorMessage(result));
        }

        protected void GridViewBackups_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // The argument is the backup's file name sent by the restore link; 'as string' gives
            // null for any other argument type.
            RestoreName = e.CommandArgument as string;
            // Under Mono a Select command's argument must be the row's index, so the restore link
            // sends its own command, which selects its row here.
            GridViewBackups.SelectedIndex = ((GridViewRow)((Control)e.CommandSource).NamingContainer).RowIndex;
            // Calls the selection handler directly, so the row's dialog opens on this same
            // postback.
            GridViewBackups_SelectedIndexChanged(GridViewBackups, EventArgs.Empty);
        }


        protected void GridViewBackups_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Opens the restore dialog of the selected row only when it is a data row that holds
            // the extender.
            var row = ((GridView) sender).SelectedRow;

            if (row.RowType == DataControlRowType.DataRow)
            {
                var mpe = row.FindControl("LinkButtonRestore_ModalPopupExtender") as ModalPopupExtender;
                if (mpe != null)
                    mpe.Show();
            }
        }
    }
}
