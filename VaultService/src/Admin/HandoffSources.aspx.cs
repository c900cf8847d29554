/*
 * Manages external VSS sources, shown in a grid, through one modal popup that serves both to add a
 * source and to edit its path, credentials and impersonation account. AddButton_Click and
 * EditSettings_Click prepare the popup and record in PageState whether a source is being edited
 * and which ID it has. Button1_Click reads those keys, tests the connection with TestSource, and
 * saves through the service API. After a new source is saved, a second popup offers Button3, which
 * redirects to the import page for the saved ID. The grid's sort order is kept in PageState across
 * requests.
 */
using System;
using System.Drawing;
using System.Security.Principal;
using System.Web.UI;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using VaultLib;
using VaultServiceAPILib;
using VaultWebLib;

namespace VaultService.Admin
{
    public class HandoffSources : VaultPage
    {
        protected Panel Panel2;
        protected Label errormessageLabel;
        protected TextBox TextBox1;
        protected TextBox TextBox2;
        protected TextBox TextBox3;
        protected Label ImpersonateLabel;
        protected TextBox TextBox4;
        protected TextBox TextBox5;
        protected Button Button1;
        protected Button Button2;
        protected ModalPopupExtender ModalPopupExtender1;
        protected LinkButton LinkButtonHidden;
        protected LinkButton LinkButtonHidden2;
        protected Panel Panel1;
        protected Button Button3;
        protected Button Button4;
        protected ModalPopupExtender ModalPopupExtender2;
        protected ObjectDataSource ObjectDataSourceExternalSources;
        protected LinkButton LinkButtonAdd;
        protected GridView GridViewSources;

        protected void Page_Load(object sender, EventArgs e)
        {
            Helpers.RequireGlobalAdmin();
            Page.Title = "Handoff Sources";
            if (!IsPostBack)
            {
				// On the first request the grid is sorted by Path ascending, unless
				// GridViewSources_Sorted saved a sort, which is replayed here.
				if (PageState["SortExpression"] == null)
					GridViewSources.Sort("Path", SortDirection.Ascending);
				else
					GridViewSources.Sort((string)PageState["SortExpression"], (SortDirection)PageState["SortDirection"]);
                

                // The label's markup text serves as a format string, and the Windows identity the
                // request runs under fills its placeholder.
                ImpersonateLabel.Text = string.Format(ImpersonateLabel.Text, GetCurrentImpersonatedUser());
                // An addNew query parameter opens the add popup at once; only Editing is set here,
                // so LastAdded and EditingID are not reset as they are in AddButton_Click.
                if (Request.QueryString["addNew"] != null)
                {
                    PageState["Editing"] = false;
                    ModalPopupExtender1.Show();
                }
            }
        }

		protected void GridViewSources_Sorted(object sender, EventArgs e)
		{
			PageState["SortExpression"] = GridViewSources.SortExpression;
			PageState["SortDirection"] = GridViewSources.SortDirection;
			
		}

        protected void LinkButtonImportAgain_Click(object sender, EventArgs e)
        {
            LinkButton lb = (LinkButton)sender;
            // Redirects to whatever URL the clicked link carries in its CommandArgument.
            Response.Redirect(lb.CommandArgument);
        }

        protected void AddButton_Click(object sender, EventArgs e)
        {
            // LastAdded and EditingID start at 0, meaning nothing has been saved and nothing is
            // being edited, until Button1_Click or EditSettings_Click set them.
            PageState["LastAdded"] = 0;
            PageState["EditingID"] = 0;
            PageState["Editing"] = false;
            Button1.Text = "Create";
            TextBox1.Text = string.Empty;
            TextBox2.Text = string.Empty;
            TextBox3.Text = string.Empty;
            TextBox4.Text = string.Empty;
            TextBox5.Text = string.Empty;
            ShowErrorMessage("");
            errormessageLabel.Style["display"] = "none";
            ModalPopupExtender1.Show();
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            ShowErrorMessage("");
            errormessageLabel.Style["display"] = "none";
            VaultExternalSource newExternalSource = null;
            // PageState["Editing"] is only set by Page_Load with addNew, AddButton_Click or
            // EditSettings_Click, so Button1 relies on one of them having run first.
            if (!((bool)PageState["Editing"]))
                newExternalSource = new VaultExternalSource();
            else
            {
                VaultExternalSource[] eSources = null;
                // For an edit, the stored source is fetched again by ID, so any of its fields that
                // the form does not cover keep their values when it is saved.
                VaultServiceAPI.ListExternalSources(out eSources);
                foreach (VaultExternalSource es in eSources)
                {
                    if (es.ExternalID == ((int)PageState["EditingID"]))
                    {
                        newExternalSource = es;
                        break;
                    }
                }
            }


            newExternalSource.ExternalType = 1; // VSS type
            newExternalSource.Username = TextBox2.Text;
            newExternalSource.Password = TextBox3.Text;
            newExternalSource.Path = TextBox1.Text;
            newExternalSource.ImpersonatedUser = TextBox4.Text;
            newExternalSource.ImpersonatedPassword = TextBox5.Text;
            // Nothing is saved unless the connection test passes; on failure TestSource has
            // already filled the error label, and the popup reopens with the typed values.
            if (TestSource(newExternalSource))
            {
                int error = VaultServiceAPI.AddOrEditExternalSource(ref newExternalSource);
                if (error != 0)
                {
                    errormessageLabel.Style["display"] = "block";
                    errormessageLabel.Text = VaultServiceAPISystem.GetErrorString(error);
                    ModalPopupExtender1.Show();
                    return;
                }
                else
                {
                    TextBox1.Text = string.Empty;
                    TextBox2.Text = string.Empty;
                    TextBox3.Text = string.Empty;
                    TextBox4.Text = string.Empty;
                    TextBox5.Text = string.Empty;
                    // The source is passed by ref, and the ExternalID read from it after the call
                    // is kept for Button3_Click's redirect.
                    PageState["LastAdded"] = newExternalSource.ExternalID;
                    GridViewSources.DataBind();
                    // After an edit with no addNew parameter, the method ends with the popup
                    // closed and the grid rebound.
                    if (Request.QueryString["addNew"] != null || (!((bool)PageState["Editing"])))
                    {
                        ModalPopupExtender2.Show(); //ask if they want to import a vss project
                        return;
                    }
                }
            }
            else
            {
                ModalPopupExtender1.Show();
            }
        }

        private bool TestSource(VaultExternalSource vaultExternalSource)
        {
            VSSOperations vss = new VSSOperations();
            // Impersonation is turned on only when an impersonation user is given; its password is
            // passed on as entered.
            if ((vaultExternalSource.ImpersonatedUser != null) && (vaultExternalSource.ImpersonatedUser != string.Empty))
            {
                vss.ImpersonationUser = vaultExternalSource.ImpersonatedUser;
                vss.ImpersonatedPassword = vaultExternalSource.ImpersonatedPassword;
                vss.DoImpersonation = true;
            }
            bool testConnection = false;
            string info = string.Empty;
            try
            {
                testConnection = vss.TestConnection(vaultExternalSource, ref info);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                info = "Error with the Impersonation: " + ex.Message;
                testConnection = false;
            }
            catch (Exception ex)
            {
                info = "Exception connecting to VSS: " + ex.Message;
                testConnection = false;
            }
            if (!testConnection)
            {
                errormessageLabel.Style["display"] = "block";
                // ToUpper makes this match case-insensitive; when the identifier appears, a note
                // saying VSS is missing on the request's host is put before the message.
                if (info.ToUpper().Contains("783CD4E4-9D54-11CF-B8EE-00608CC9A71F"))
                    info = "VSS is not installed on the " + Request.Url.Host + " machine.  " + info;
                errormessageLabel.Text = info;
            }
            return testConnection;
        }

        protected void EditSettings_Click(object sender, EventArgs e)
        {

            LinkButton CurLB = (LinkButton)sender;
            // The CommandArgument carries the source's ExternalID as an integer string.
            int eid = int.Parse(CurLB.CommandArgument);
            VaultExternalSource[] eSources = null;
            VaultServiceAPI.ListExternalSources(out eSources);
            foreach (VaultExternalSource es in eSources)
            {
                if (es.ExternalID == eid)
                {
                    TextBox1.Text = es.Path;
                    TextBox2.Text = es.Username;
                    TextBox3.Text = es.Password;
                    TextBox4.Text = es.ImpersonatedUser;
                    TextBox5.Text = es.ImpersonatedPassword;
                    PageState["EditingID"] = es.ExternalID;
                    PageState["Editing"] = true;
                    break;
                }
            }
            Button1.Text = "Save";
            ModalPopupExtender1.Show();
        }

        protected void Button3_Click(object sender, EventArgs e)
        {
            // Uses the ID stored by the last successful save, which is 0 after AddButton_Click
            // until a save succeeds.
            Response.Redirect("Handoff.aspx?externalID=" + ((int)PageState["LastAdded"]));
        }

        protected string GetCurrentImpersonatedUser()
        {
            return WindowsIdentity.GetCurrent().Name;
        }

        protected void GridViewSources_RowCreated(object sender, GridViewRowEventArgs e)
        {
            // For browsers other than IE and Opera, each data row's drop-down extender gets
            // transparent highlight and arrow colours and a blank arrow image; any error is
            // swallowed so the row is still created.
            if (!Request.Browser.IsBrowser("IE") && (!Request.Browser.IsBrowser("opera")))
                if (e.Row.RowType == DataControlRowType.DataRow)
                {
                    try
                    {
                        DropDownExtender de = e.Row.FindControl("DropDownExtenderEdit") as DropDownExtender;
                        if (de != null)
                        {
                            de.HighlightBorderColor = Color.Transparent;
                            de.DropArrowBackColor = Color.Transparent;
                            de.DropArrowImageUrl = "../Style/Images/blankarrow.png";
                        }
                    }
                    catch { }
                }
        }
    }
}
