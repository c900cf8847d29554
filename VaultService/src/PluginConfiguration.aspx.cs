/*
 * Code-behind for an admin page that deletes a system plugin. Every request first requires a
 * global admin and prefixes the title with the product name. A first load with mode=d shows the
 * delete-confirmation view. The Delete button reads the plugin's source, id and name from the
 * query string and asks the admin service API to remove the plugin. Success and Cancel both
 * redirect to the bare page, which opens on the plugin list view.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.Services;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Management;
using System.Web.SessionState;

using VaultLib;
using VaultWebLib;
using VaultServiceBase;
using VaultServiceAPILib;

namespace VaultService
{
    public partial class PluginConfiguration : VaultWebLib.VaultPage
    {
        private const string QRY_MODE = "mode";
        private const string QRY_SRC = "src";
        private const string QRY_ID = "id";
        private const string QRY_NAME = "name";

        /// <summary>
        /// Maps a query-parameter name to its canonical key, ignoring case. Only "mode" and "src"
        /// are recognised. Null, empty or any other input gives an empty string, e.g. "MODE" gives
        /// "mode" and "id" gives "".
        /// </summary>
        private static string GetQryParamKey(string s)
        {
            string k = string.Empty;

            if (string.IsNullOrEmpty(s) == false)
            {
                if (string.Compare(QRY_MODE, s, true) == 0) k = QRY_MODE;
                else if (string.Compare(QRY_SRC, s, true) == 0) k = QRY_SRC;
            }

            return k;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Title = string.Format("{0} {1}", Brander.ProductName, Page.Title);

            Helpers.RequireGlobalAdmin();

            // Only the first GET picks the view, so on postbacks the button handlers decide it.
            if (!this.IsPostBack)
            {
                string mode = Request.QueryString[QRY_MODE];
                if (mode != null)
                {
                    // The match against "d" is case-sensitive. Index 1 is ViewConfirmDelete,
                    // because ViewListPlugins is declared first in the MultiView.
                    if(mode == "d")
                    {
                        Title = "Delete Plugin";
                        MultiViewPlugins.ActiveViewIndex = 1;
                        return;
                    }
                }
                
            }
        }


        protected void ButtonDelete_Click(object sender, EventArgs e)
        {
            int status = 1;
            string src = Request.QueryString[QRY_SRC];
            string idStr = Request.QueryString[QRY_ID];
            string name = Request.QueryString[QRY_NAME];

            // If any of src, id or name is missing or empty, the handler does nothing: no removal,
            // no redirect and no message.
            if (!string.IsNullOrEmpty(src) && !string.IsNullOrEmpty(idStr) && !string.IsNullOrEmpty(name))
            {
                // The id is HTML-decoded and then Base64-decoded into raw bytes. The source string
                // is turned into a database origin before the call.
                byte[] id = Convert.FromBase64String(HttpUtility.HtmlDecode(idStr));
                status =
                    VaultAdminServiceAPI.RemoveSystemPlugin(VaultPluginDatabaseInfo.GetDatabaseOrigin(src), id, HttpUtility.HtmlDecode(name));
                    
                if (status == 0)
                {
                    // The redirect drops the query string, so the reloaded page shows the list
                    // view.
                    Response.Redirect("PluginConfiguration.aspx", true);
                }
                else
                {
                    MultiViewPlugins.ActiveViewIndex = 0;
                    ShowErrorMessage("An error occured deleting the Plugin: " + Helpers.ErrorMessage(status));
                }
            }
        }

        protected void ButtonCancel_Click(object sender, EventArgs e)
        {
            Response.Redirect("PluginConfiguration.aspx", true);
        }
    }
}
