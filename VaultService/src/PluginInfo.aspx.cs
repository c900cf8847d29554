/*
 * Adds or edits a system plugin registration, made up of a database origin, a web-service URL, a
 * name, an event mask and an active flag. Page_Load requires a global admin and reads the mode
 * from the query string. It then maps the event dropdown's items by their numeric values. On first
 * load in edit mode it fetches the plugin by origin, name and URL hash and fills the form. In add
 * mode it offers both origins and keeps only the event options for the chosen origin, and add-mode
 * postbacks repeat that trimming. ButtonSave_Click validates the URL and name, calls
 * AddSystemPlugin or EditSystemPlugin using the mode Page_Load stored, and redirects to
 * PluginConfiguration.aspx on success.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VaultServiceAPILib;
using VaultWebLib;
using VaultLib;
using System.Text.RegularExpressions;

namespace VaultService
{
    public partial class PluginInfo : VaultPage
    {
        #region members

        /// <summary>
        /// Query-string keys: mode selects add or edit, and src, id and name identify the plugin to
        /// edit.
        /// </summary>
        private const string QRY_MODE = "mode";
        private const string QRY_SRC = "src";
        private const string QRY_ID = "id";
        private const string QRY_NAME = "name";
        /// <summary>
        /// Not kept between requests: Page_Load sets it from the query string on every request,
        /// before any button handler runs, so ButtonSave_Click sees the same mode. Any value other
        /// than "a" or "e" makes both loading and saving skip their mode branches.
        /// </summary>
        private string _strMode = String.Empty;

        /// <summary>
        /// Event mask values must match the Value of the items in DropDownListEvents, because the
        /// lookup below is keyed on those values.
        /// </summary>
        private const ulong SCC_NOTIFY_EVENTS = 27UL;
        private const ulong SCC_CHGSET_EVENTS = 8UL;
        private const ulong WIT_NOTIFY_EVENTS = 16355UL;

        /// <summary>
        /// Used as the Text of options that add mode inserts when they are missing. The two
        /// notification descriptions are the same text, so those two options differ only by their
        /// Value.
        /// </summary>
        private const string SCC_CHGSET_EVENT_DES = "ChangeSet Events";
        private const string SCC_NOTIFY_EVENT_DES = "Notification Events";
        private const string WIT_NOTIFY_EVENT_DES = "Notification Events";

        #endregion
        #region page_events

        protected void Page_Load(object sender, EventArgs e)
        {
            // Checked first, before the query string is read or any plugin data is fetched.
            Helpers.RequireGlobalAdmin();
            ListItem li = null;

            // With no mode in the query string the page opens in add mode; "e" means edit.
            _strMode = Request.QueryString[QRY_MODE];
            if (String.IsNullOrEmpty(_strMode))
                _strMode = "a";

            // Maps each event option's numeric value to its item; any Value that is not a number
            // makes Convert.ToUInt64 throw.
            Dictionary<ulong, ListItem> dctEvents = new Dictionary<ulong, ListItem>();
            // Rebuilt on every request from the items the list holds at that moment. On postback,
            // options removed earlier are absent, which is what lets the add-mode code below put
            // them back.
            foreach (ListItem li2 in DropDownListEvents.Items)
            {
                // The indexer is used rather than Add, so two items with the same Value keep the
                // later one instead of throwing.
                dctEvents[Convert.ToUInt64(li2.Value)] = li2;
            }

            // The form is filled only on the first request; on postback the controls keep their
            // posted and view-state values.
            if (!IsPostBack)
            {
                LabelMessage.Text = String.Empty;
                divMessage.Visible = false;

                // Edit needs src, id and name in the query string; if any is missing the form is
                // left empty.
                if (_strMode == "e")
                {
                    string src = Request.QueryString[QRY_SRC];
                    string id = Request.QueryString[QRY_ID];
                    string nm = Request.QueryString[QRY_NAME];

                    if (!String.IsNullOrEmpty(src) && !String.IsNullOrEmpty(id) && !String.IsNullOrEmpty(nm))
                    {
                        // Any origin other than Vault is shown as Dragnet, and the origin list is
                        // locked to that single entry while editing.
                        VaultPluginDatabaseInfo.DatabaseOrigins eplDBOrigin = VaultPluginDatabaseInfo.GetDatabaseOrigin(src);
                        if (eplDBOrigin == VaultPluginDatabaseInfo.DatabaseOrigins.Vault)
                            li = new ListItem(VaultPluginDatabaseInfo.GetDatabaseOriginDes(VaultPluginDatabaseInfo.DatabaseOrigins.Vault), VaultPluginDatabaseInfo.DatabaseOrigins.Vault.ToString());
                        else
                            li = new ListItem(VaultPluginDatabaseInfo.GetDatabaseOriginDes(VaultPluginDatabaseInfo.DatabaseOrigins.Dragnet), VaultPluginDatabaseInfo.DatabaseOrigins.Dragnet.ToString());
                        
                        li.Selected = true;
                        DropDownListDatabaseOrigin.Items.Add(li);
                        // Disabled so an edit cannot move the plugin to the other origin.
                        DropDownListDatabaseOrigin.Enabled = false;

                        // id is the Base64 URL hash, HTML-decoded first; invalid Base64 throws
                        // FormatException.
                        byte[] bHash = Convert.FromBase64String(HttpUtility.HtmlDecode(id));
                        VaultPluginDatabaseInfo plInfo = null;
                        // The lookup uses the origin parsed from src, not the item shown in the
                        // list. A return of 0 means success; any other value leads to the error
                        // view below.
                        int iRetVal = VaultAdminServiceAPI.GetSystemPluginByNameAndHash(eplDBOrigin, HttpUtility.HtmlDecode(nm), bHash, out plInfo);
                        if(iRetVal == 0)
                        {
                            // The original hash and name go into hidden fields because
                            // EditSystemPlugin finds the plugin by them, even after the user
                            // changes the URL or name.
                            HiddenFieldURLHash.Value = plInfo.URLHashBase64;
                            // HiddenFieldName keeps the stored name, while TextBoxName holds the
                            // editable copy that may be changed before saving.
                            HiddenFieldName.Value = plInfo.Name;
                            TextBoxURL.Text = plInfo.URL;
                            TextBoxName.Text = plInfo.Name;
                            CheckBoxActive.Checked = plInfo.Active;
                            li = null;
                            // When the stored mask equals one of the options, that option is
                            // selected and the list locked. Otherwise the origin's default is
                            // selected and options from the other origin are removed.
                            if (dctEvents.TryGetValue(plInfo.RegisteredEventMask, out li))
                            {
                                // For example, a stored mask of 8 matches the option whose Value
                                // is "8". That option is selected and the list disabled, so the
                                // mask cannot be changed here.
                                li.Selected = true;
                                DropDownListEvents.Enabled = false;
                            }
                            else
                            {
                                // remove the opposite section
                                if (eplDBOrigin == VaultPluginDatabaseInfo.DatabaseOrigins.Vault)
                                {
                                    // select changeset events
                                    if (dctEvents.TryGetValue(SCC_CHGSET_EVENTS, out li))
                                        li.Selected = true;

                                    // remove the wit notification events
                                    if (dctEvents.TryGetValue(WIT_NOTIFY_EVENTS, out li))
                                        DropDownListEvents.Items.Remove(li);
                                }
                                else
                                {
                                    // select notifcation events
                                    if (dctEvents.TryGetValue(WIT_NOTIFY_EVENTS, out li))
                                        li.Selected = true;

                                    // remove the scc ChangeSet events
                                    if (dctEvents.TryGetValue(SCC_CHGSET_EVENTS, out li))
                                        DropDownListEvents.Items.Remove(li);

                                    // remove the scc Notification events
                                    if (dctEvents.TryGetValue(SCC_NOTIFY_EVENTS, out li))
                                        DropDownListEvents.Items.Remove(li);
                                }
                            }
                        }
                        else
                        {
                            LabelError.Text = "Could not retrieve the data for this plugin.  It cannot be edited.";
                            // Switches the MultiView to index 1 instead of the form, so there is
                            // nothing to save.
                            MultiViewPlugin.ActiveViewIndex = 1;
                        }
                    }
                }
                else if (_strMode == "a")
                {
                    // fill in the DB Origins
                    li = new ListItem(VaultPluginDatabaseInfo.GetDatabaseOriginDes(VaultPluginDatabaseInfo.DatabaseOrigins.Vault), VaultPluginDatabaseInfo.DatabaseOrigins.Vault.ToString());
                    // Both origins are offered in add mode, with Vault first.
                    DropDownListDatabaseOrigin.Items.Add(li);

                    li = new ListItem(VaultPluginDatabaseInfo.GetDatabaseOriginDes(VaultPluginDatabaseInfo.DatabaseOrigins.Dragnet), VaultPluginDatabaseInfo.DatabaseOrigins.Dragnet.ToString());
                    DropDownListDatabaseOrigin.Items.Add(li);

                    // select the appropriate events
                    VaultPluginDatabaseInfo.DatabaseOrigins eplDBOrigin = VaultPluginDatabaseInfo.GetDatabaseOrigin(DropDownListDatabaseOrigin.SelectedValue);
                    // No item has been marked selected, and a DropDownList then reports its first
                    // item, so Vault is the starting origin.
                    if (eplDBOrigin == VaultPluginDatabaseInfo.DatabaseOrigins.Vault)
                    {
                        // Options are added only when missing, so running this again never
                        // duplicates them; then the other origin's options are removed.
                        if (!dctEvents.TryGetValue(SCC_CHGSET_EVENTS, out li))
                            DropDownListEvents.Items.Add(new ListItem(SCC_CHGSET_EVENT_DES, SCC_CHGSET_EVENTS.ToString()));

                        if (!dctEvents.TryGetValue(SCC_NOTIFY_EVENTS, out li))
                            DropDownListEvents.Items.Add(new ListItem(SCC_NOTIFY_EVENT_DES, SCC_NOTIFY_EVENTS.ToString()));

                        if (dctEvents.TryGetValue(WIT_NOTIFY_EVENTS, out li))
                            DropDownListEvents.Items.Remove(li);
                    }
                    else
                    {
                        if (!dctEvents.TryGetValue(WIT_NOTIFY_EVENTS, out li))
                            DropDownListEvents.Items.Add(new ListItem(WIT_NOTIFY_EVENT_DES, WIT_NOTIFY_EVENTS.ToString()));

                        if (dctEvents.TryGetValue(SCC_CHGSET_EVENTS, out li))
                            DropDownListEvents.Items.Remove(li);

                        if (dctEvents.TryGetValue(SCC_NOTIFY_EVENTS, out li))
                            DropDownListEvents.Items.Remove(li);
                    }
                }
            }
            else
            {
                // Runs on every postback in add mode because a change of origin needs the event
                // options rebuilt.
                if (_strMode == "a")
                {
                    // On postback SelectedValue is the origin the user posted. For example, after
                    // switching from Dragnet to Vault the list holds only the option with Value
                    // 16355. Neither 8 nor 27 is in dctEvents, so both are added, and then 16355
                    // is removed.
                    VaultPluginDatabaseInfo.DatabaseOrigins eplDBOrigin = VaultPluginDatabaseInfo.GetDatabaseOrigin(DropDownListDatabaseOrigin.SelectedValue);
                    if (eplDBOrigin == VaultPluginDatabaseInfo.DatabaseOrigins.Vault)
                    {
                        if (!dctEvents.TryGetValue(SCC_CHGSET_EVENTS, out li))
                            DropDownListEvents.Items.Add(new ListItem(SCC_CHGSET_EVENT_DES, SCC_CHGSET_EVENTS.ToString()));

                        if (!dctEvents.TryGetValue(SCC_NOTIFY_EVENTS, out li))
                            DropDownListEvents.Items.Add(new ListItem(SCC_NOTIFY_EVENT_DES, SCC_NOTIFY_EVENTS.ToString()));

                        if (dctEvents.TryGetValue(WIT_NOTIFY_EVENTS, out li))
                            DropDownListEvents.Items.Remove(li);
                    }
                    else
                    {
                        // The reverse case: switching to Dragnet adds 16355 if it is missing and
                        // removes the 8 and 27 options that the Vault branch left.
                        if (!dctEvents.TryGetValue(WIT_NOTIFY_EVENTS, out li))
                            DropDownListEvents.Items.Add(new ListItem(WIT_NOTIFY_EVENT_DES, WIT_NOTIFY_EVENTS.ToString()));

                        if (dctEvents.TryGetValue(SCC_CHGSET_EVENTS, out li))
                            DropDownListEvents.Items.Remove(li);

                        if (dctEvents.TryGetValue(SCC_NOTIFY_EVENTS, out li))
                            DropDownListEvents.Items.Remove(li);
                    }
                }
            }
        }
        #endregion
        #region button_events

        /// <summary>
        /// Checks run in order: the URL first, then the name. The first failure sets the message
        /// and stops, so at most one message shows.
        /// </summary>
        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            bool isValid = true;
            Regex reg = null;
            bool complete = false;
            // The trimmed values are the ones validated and saved, so surrounding spaces never
            // reach the service.
            string url = TextBoxURL.Text.Trim();
            string name = TextBoxName.Text.Trim();

            if (url.Length == 0)
            {
                isValid = false;
                LabelMessage.Text = "Please provide a valid URL for the plugin";
                // The chained assignment makes both the wrapper div and the label visible.
                divMessage.Visible  = LabelMessage.Visible = true;
            }
            else
            {
                reg = new Regex(@"^http(s?)\:\/\/[0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*(\:[0-9]*)?\/([a-zA-Z0-9\-\.\,\'\/\\%\$#_]*)?\.asmx$");
                if (!reg.IsMatch(url))
                {
                    isValid = false;
                    LabelMessage.Text = string.Format("Please provide a valid URL for the plugin.  {0} is invalid", url);
                    divMessage.Visible = LabelMessage.Visible = true;
                }
            }

            if (isValid)
            {
                if (name.Length == 0)
                {
                    isValid = false;
                    LabelMessage.Text = "Please provide a valid name for the plugin";
                    divMessage.Visible = LabelMessage.Visible = true;
                }
                else
                {
                    // The name must contain at least one dot, e.g. "Acme.Notify".
                    reg = new Regex(@"^.*\..*$");
                    // "Notify" is rejected and "Acme.Notify" accepted; a name that is only "."
                    // also passes.
                    if (!reg.IsMatch(name))
                    {
                        isValid = false;
                        LabelMessage.Text = string.Format("Please provide a valid name for the plugin.  {0} is invalid", name);
                        divMessage.Visible = LabelMessage.Visible = true;
                    }
                }

                if (isValid)
                {
                    int rv = 0;
                    // Only "a" and "e" lead to a service call; with any other mode nothing is
                    // saved and no redirect happens.
                    if (_strMode == "a")
                    {
                        // The event mask sent is the numeric Value of the selected option.
                        rv = VaultAdminServiceAPI.AddSystemPlugin(VaultPluginDatabaseInfo.GetDatabaseOrigin(DropDownListDatabaseOrigin.SelectedValue), url, name, Convert.ToUInt64(DropDownListEvents.SelectedValue), CheckBoxActive.Checked);
                        // A nonzero code is turned into readable text by Helpers.ErrorMessage and
                        // shown on the page.
                        if (rv == 0)
                            complete = true;
                        else
                        {
                            LabelMessage.Text = string.Format("An error occurred adding the Plugin: {0}", Helpers.ErrorMessage(rv));
                            divMessage.Visible = LabelMessage.Visible = true;
                            isValid = false;
                        }
                    }
                    else if (_strMode == "e")
                    {
                        // The hash and name come from the hidden fields set on first load. They
                        // identify the stored plugin even after the URL or name text boxes are
                        // changed.
                        byte[] bHash = Convert.FromBase64String(HiddenFieldURLHash.Value);
                        string nm = HiddenFieldName.Value;
                        // Carries the new values: origin, trimmed URL and name, the numeric Value
                        // of the chosen event option and the active flag.
                        VaultPluginDatabaseInfo plInfo = new VaultPluginDatabaseInfo(VaultPluginDatabaseInfo.GetDatabaseOrigin(DropDownListDatabaseOrigin.SelectedValue), url, name, Convert.ToUInt64(DropDownListEvents.SelectedValue), CheckBoxActive.Checked);
                        // The first two arguments find the existing record; plInfo replaces its
                        // contents.
                        rv = VaultAdminServiceAPI.EditSystemPlugin(bHash, nm, plInfo);
                        if (rv == 0)
                            complete = true;
                        else
                        {
                            LabelMessage.Text = string.Format("An error occurred saving the Plugin info: {0}", Helpers.ErrorMessage(rv));
                            divMessage.Visible = LabelMessage.Visible = true;
                            isValid = false;
                        }
                    }

                    // Redirects only on success; on failure the page stays and shows the error.
                    if(complete)
                        Response.Redirect("PluginConfiguration.aspx", true);
                }
            }
        }

        /// <summary>
        /// Leaves without saving; any edits on the form are discarded.
        /// </summary>
        protected void ButtonCancel_Click(object sender, EventArgs e)
        {
            // Passing true ends the current response, so nothing after the redirect runs.
            Response.Redirect("PluginConfiguration.aspx", true);
        }

        /// <summary>
        /// Used from the error view, which offers no save, to go back to the plugin list.
        /// </summary>
        protected void ButtonReturn_Click(object sender, EventArgs e)
        {
            Response.Redirect("PluginConfiguration.aspx", true);
        }

        #endregion
    }
}
