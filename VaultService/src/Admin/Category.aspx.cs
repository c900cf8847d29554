/*
 * Admin page for creating or editing one category of a project. Page_Load checks the project ID
 * and admin rights. On first load it reads the optional cid value: without it the form is blanked
 * for a new category, and with it the category is fetched from RemoteDragnetService so its label,
 * developer and resolver fill the form. ButtonSubmit_Click rebuilds a MantisCategory from the
 * form, calls AddCategory or ModifyCategory (again chosen by cid) and redirects to
 * Categories.aspx. Any failure switches the MultiView to the error text instead. The label as
 * first loaded is kept in PageState across postbacks.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using MantisLib;
using VaultWebLib;

namespace VaultService.Admin
{
    /// <summary>
    /// Summary description for Category.
    /// </summary>
    public class Category : VaultPage
    {
        protected MultiView MultiViewCategory;
        protected View ViewCategory;
        protected RegularExpressionValidator RegularExpressionValidatorName;
        protected HtmlTableRow trCategoryName;
        protected TextBox TextBoxCategoryName;
        protected RequiredFieldValidator RequiredFieldValidatorName;
        protected HtmlTableRow trDeveloper;
        protected DropDownList ddlDeveloper;
        protected HtmlTableRow trResolver;
        protected DropDownList ddlResolver;
        protected Button ButtonSubmit;
        protected View ErrorView;
        protected Label LabelError;
        protected Button ButtonReturn;

        /// <summary>
        /// Label the category had when the page first loaded, or empty for a new category. It is
        /// kept in PageState so it survives the saving postback, where it names the category in
        /// errors and tells a rename apart from a plain save.
        /// </summary>
        protected string ModifyOriginalName
        {
            get { return (string) PageState["ModifyOriginalName"]; }
            set { PageState["ModifyOriginalName"] = value; }
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Both -1 and -2 count as an invalid project. The error view is shown and the method
            // returns before the admin check or any loading.
            if (PID == -1 || PID == -2)
            {
                show_error("Error: Invalid Project ID");
                return;
            }

            // make sure requesting user is a WV global or project admin
            Helpers.RequireProjectAdmin();

            // The title is set only on first load, so on postbacks it is restored from the copy
            // SetTitle put in ViewState.
            if (ViewState["Title"] != null)
                Title = (string) ViewState["Title"];

            if (!IsPostBack)
            {
                // page loaded for the first time
                // populate list controls and set unsaved values to defaults (usually last saved value)

                string projName = Helpers.ProjectName(PID);
                MantisUser[] users;
                _getUserList(out users);
                int cat_id = _getCategoryId();
                // _getCategoryId yields -1 when cid is absent or not an integer, so any such
                // request opens the create form.
                if (cat_id == -1) // creating a new category
                {
                    ModifyOriginalName = "";
                    SetTitle("New Category - " + projName);
                    ButtonSubmit.Text = "Create";
                    TextBoxCategoryName.Text = "";
                    _populateDDL(ddlDeveloper, 0, users);
                    _populateDDL(ddlResolver, 0, users);
                }
                else
                {
                    // modifying an existing category
                    // get current settings
                    RemoteDragnetService rds = new RemoteDragnetService();
                    MantisCategory cat = null;
                    // A nonzero result means the lookup failed. The project name is HTML-encoded
                    // because the label shows the message as markup.
                    int resp = rds.GetCategory(PID, cat_id, out cat);
                    if (resp != 0)
                    {
                        show_error("Error: Invalid or Unknown Category ID for Project '" + HttpUtility.HtmlEncode(projName) + "'");
                        return;
                    }

                    ModifyOriginalName = cat.Label;
                    SetTitle(cat.Label + " - " + projName);
                    ButtonSubmit.Text = "Save";
                    TextBoxCategoryName.Text = cat.Label;
                    _populateDDL(ddlDeveloper, cat.DeveloperID, users);
                    _populateDDL(ddlResolver, cat.ResolverID, users);
                }

            }
        }

        protected void ButtonSubmit_Click(object sender, System.EventArgs e)
        {
            // The validators on the name field decide this; an invalid form posts back with
            // nothing saved.
            if (!Page.IsValid)
                return;

            // re-assemble all values from the form
            MantisCategory cat = new MantisCategory();
            cat.Label = TextBoxCategoryName.Text;
            // An empty or non-numeric selection becomes ID 0 instead of failing the save.
            try
            {
                cat.DeveloperID = int.Parse(ddlDeveloper.SelectedValue);
            }
            catch
            {
                cat.DeveloperID = 0;
            }
            try
            {
                cat.ResolverID = int.Parse(ddlResolver.SelectedValue);
            }
            catch
            {
                cat.ResolverID = 0;
            }

            // The project ID is read again from the request here, not taken from PID.
            cat.ProjectID = Helpers.RequestedPID();

            RemoteDragnetService rds = new RemoteDragnetService();


            int oldID = _getCategoryId();
            // The create-or-modify choice is made again from cid on each submit, so the query
            // string that opened the form decides the action.
            if (oldID == -1) // signals a new category
            {
                int resp = rds.AddCategory(cat.ProjectID, cat);
                if (resp != 0)
                {
                    show_error("An error occurred trying to create the category '" + HttpUtility.HtmlEncode(cat.Label) +
                               "'.<br /><br />Please verify that you have admin access to this project and that there are no existing categories with the same name.");
                    return;
                }

                // Passing true ends the response, so nothing after the redirect runs.
                Response.Redirect(string.Format("Categories.aspx?pid={0}", cat.ProjectID), true);
            }
            else
            {
                cat.ID = oldID;
                int resp = rds.ModifyCategory(cat.ProjectID, cat);
                if (resp != 0)
                {
                    string errormsg = "An error occurred trying to modify the category '" + HttpUtility.HtmlEncode(ModifyOriginalName) +
                                      "'.<br /><br />Please verify that you have admin access to this project.";
                    // The rename hint is added only when the label differs from the loaded one.
                    // For example, 'UI' edited to 'Web' gets the extra sentence, while 'UI' saved
                    // unchanged does not.
                    if (cat.Label != ModifyOriginalName)
                        errormsg += "  If you are renaming this category, verify that there are no existing categories with the new name.";

                    show_error(errormsg);
                    return;
                }

                Response.Redirect(string.Format("Categories.aspx?pid={0}", PID), true);
            }
        }

        protected void ButtonReturn_Click(object sender, System.EventArgs e)
        {
            Response.Redirect(string.Format("Categories.aspx?pid={0}", Helpers.RequestedPID()), true);
        }

        /// <summary>
        /// Stores the title in ViewState as well as setting it, because Page_Load sets it only on
        /// first load.
        /// </summary>
        private void SetTitle(string s)
        {
            ViewState["Title"] = s;
            Title = s;
        }

        protected void show_error(string msg)
        {
            LabelError.Text = msg;
            // Index 1 selects the MultiView's second view, so the form view is hidden while the
            // message shows.
            MultiViewCategory.ActiveViewIndex = 1;
        }

        /// <summary>
        /// Parses cid from the request parameters. Any failure (absent, empty, non-numeric or too
        /// large) returns -1, which callers read as a new category.
        /// </summary>
        private int _getCategoryId()
        {
            try
            {
                return Int32.Parse(Request.Params["cid"]);
            }
            catch
            {
                return -1;
            }
        }

        private int _getUserList(out MantisUser[] aMantisUsers)
        {
            RemoteDragnetService rds = new RemoteDragnetService();
            return rds.ListUsers(PID, out aMantisUsers);
        }

        /// <summary>
        /// An inactive user is listed only when it is the current assignee, so an existing
        /// assignment stays visible and selected. For example, with user 3 active, user 7 inactive
        /// and cur_id 7, both are listed and 7 is selected. SelectedValue then picks the item whose
        /// value equals cur_id.
        /// </summary>
        private void _populateDDL(System.Web.UI.WebControls.DropDownList ddl, int cur_id, MantisUser[] aMantisUsers)
        {
            foreach (MantisUser aUser in aMantisUsers)
            {
                if (aUser.Active || aUser.ID == cur_id)
                    ddl.Items.Add(new ListItem(aUser.Login, aUser.ID.ToString()));
            }
            ddl.SelectedValue = cur_id.ToString();
        }
    }
}
