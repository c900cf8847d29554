/*
 * Builds the project sidebar as a UL of tab links for the bug tracking pages. It finds the current
 * project in session or through the "pid" request value, and builds most link URLs with
 * AlleNo.Helpers.GenerateProjURL. CreateChildControls does the work: it caches the project and
 * four open/unresolved queries in session, adds one LI per TabNames entry, and hides Add and
 * External Add unless permissions or the project allow them. The Saved Queries and Summaries tabs
 * carry hidden dropdown lists that two HoverMenuExtenders show beneath their links. Those links
 * are found again through SavedQueryLink and SummaryLink.
 */
using System;

using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using AjaxControlToolkit;

namespace GarroLix
{
    [DefaultProperty("SelectedTab"),ToolboxData("<{0}:BugTrackingTabs runat=server></{0}:BugTrackingTabs>")]
    public class BugTrackingTabs : WebControl
    {
        /// <summary>
        /// Tab text to highlight. It is compared case-insensitively with each TabNames entry, so
        /// "recent items" matches "Recent Items". Null or empty highlights nothing.
        /// </summary>
        private string _strSelectedTab;
        private string _strTitle;
        private Page _parentPage;

        [Bindable(true),Category("Appearance"),DefaultValue("")]
        public string SelectedTab
        {
            get
            {
                return _strSelectedTab;
            }
            set
            {
                _strSelectedTab = value;
            }
        }

        public Page ParentPage
        {
            get
            {
                return _parentPage;
            }
            set
            {
                _parentPage = value;
            }
        }

        public string Title
        {
            get
            {
                return _strTitle;
            }
            set
            {
                _strTitle = value;
            }
        }

        /// <summary>
        /// Finds the dropdown by the fixed ID "ul_savedqueries" that CreateChildControls assigns,
        /// so the two strings must match.
        /// </summary>
        public HtmlGenericControl SavedQueryList
        {
            get
            {
                return (HtmlGenericControl)FindControl("ul_savedqueries");
            }
        }

        /// <summary>
        /// Found by the ID "savedquerylink" set on the Saved Queries tab link; the first hover
        /// extender targets it.
        /// </summary>
        public HyperLink SavedQueryLink
        {
            get
            {
                return (HyperLink)FindControl("savedquerylink");
            }
        }

        /// <summary>
        /// Found by the ID "summarylink" set on the Summaries tab link; the second hover extender
        /// targets it.
        /// </summary>
        public HyperLink SummaryLink
        {
            get
            {
                return (HyperLink)FindControl("summarylink");
            }
        }

        public BugTrackingTabs()
        {
        }

        /// <summary>
        /// This override and the two below only defer to the base class and add no behaviour.
        /// </summary>
        protected override void RenderChildren(HtmlTextWriter writer)
        {
            base.RenderChildren(writer);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            return base.OnBubbleEvent(source, args);
        }

        /// <summary>
        /// Reads Page.Session and Page.Request throughout, so it needs a live request behind the
        /// page.
        /// </summary>
        protected override void CreateChildControls()
        {
            MantisLib.UserPermissions userperms = default(MantisLib.UserPermissions);
            bool isexternal = false;
            MantisLib.MantisProject mp = null;
            String strProjectID = string.Empty;

            // A project cached in session wins over the request. Only when none is cached is "pid"
            // matched against the project list, and the match is then cached for later requests.
            mp = (MantisLib.MantisProject)Page.Session["CurrentProject"];
            strProjectID = Page.Request["pid"];

            if (mp == null)
            {
                // Any failure while listing projects is swallowed, leaving mp null so the code
                // goes on with the raw "pid" value.
                try
                {
                    MantisLib.MantisProjectColl mpc = null;
                    AlleNo.Helpers.ListProjects(Page, out mpc);

                    foreach (MantisLib.MantisProject mptmp in mpc)
                    {
                        // This is a string comparison, so "pid=07" does not match project 7.
                        if (mptmp.ID.ToString() == strProjectID)
                        {
                            mp = mptmp;
                            Page.Session["CurrentProject"] = mptmp;
                        }
                    }
                }
                catch
                {

                }
            }

            AlleNo.Helpers.ListUserPermissions(Page, out userperms);

            string str_projname = string.Empty;

            if (mp != null)
            {
                str_projname = mp.Name;
                // Once a project is known, its own ID replaces "pid": with project 7 in session
                // and pid=12, every URL below uses 7.
                strProjectID = mp.ID.ToString();

                isexternal = mp.AllowExternalSubmission;
            }


            // Order here is display order. The border_no logic below relies on External Add being
            // last and My Recent Items second to last.
            string[] TabNames = { "Recent Items", "Add", "Query", "Saved Queries", 
                                  "Summaries", "Open", "My Open", "My Recent Items", "External Add"};

            HtmlGenericControl ul = new HtmlGenericControl("UL");

            HtmlGenericControl ulsavedqueries = null;
            HtmlGenericControl ulsummaries = null;

            string str_view = string.Empty;
            // A view value of "1" makes the Open and My Open tabs use the open-item queries. Any
            // other value, including empty, makes them use the unresolved ones.
            AlleNo.Helpers.ListOpenInitView(Page, out str_view);
            // These four queries are stored in session under fixed keys; the Open and My Open tabs
            // pass those key names as "qg", so the keys and the tab URLs must stay in step.
            // Nothing is built if no project was found and "pid" is missing or not numeric.
            int projectIDValue;
            if (!Int32.TryParse(strProjectID, out projectIDValue))
                return;
            Page.Session["OpenItems"] = AlleNo.Helpers.OpenItemsQuery(Int32.Parse(strProjectID), 0);
            Page.Session["MyOpenItems"] = AlleNo.Helpers.MyOpenItemsQuery(Int32.Parse(strProjectID));
            Page.Session["UnresolvedItems"] = AlleNo.Helpers.UnresolvedItemsQuery(Int32.Parse(strProjectID), 0);
            Page.Session["MyUnresolvedItems"] = AlleNo.Helpers.MyUnresolvedItemsQuery(Int32.Parse(strProjectID));

            int i = 0;

            foreach (string strTabName in TabNames)
            {
                HtmlGenericControl li = new HtmlGenericControl("LI");
                HyperLink hlk = new HyperLink();
                hlk.Text = strTabName;

                // The matching tab's LI gets the sidebar_on ID and class, and its link is disabled
                // so the current tab is not a live link.
                if (_strSelectedTab != string.Empty && _strSelectedTab != null && strTabName.ToLower() == _strSelectedTab.ToLower())
                {
                    li.ID = "sidebar_on";
                    li.Attributes.Add("class", "sidebar_on");
                    hlk.Enabled = false;
                }

                switch (strTabName)
                {
                    case "Recent Items":
                        hlk.NavigateUrl = AlleNo.Helpers.GenerateProjURL(
                                    "Recent.aspx", strProjectID, null);
                        li.Controls.Add(hlk); break;
                    case "Add":
                        hlk.NavigateUrl = AlleNo.Helpers.GenerateProjURL(
                                    "AddItem.aspx", strProjectID, null);
                        li.Controls.Add(hlk); break;
                    case "My Recent Items":
                        hlk.NavigateUrl = AlleNo.Helpers.GenerateProjURL(
                                    "MyRecent.aspx", strProjectID, null);
                        li.Controls.Add(hlk); break;
                    case "Query":
                        hlk.NavigateUrl = AlleNo.Helpers.GenerateProjURL(
                                    "QueryItems.aspx", strProjectID, null);
                        li.Controls.Add(hlk); break;
                    case "Summaries":
                        // The Summaries link itself goes nowhere. Its dropdown holds one
                        // Summaries.aspx link per summary type, passed as sumtype, e.g.
                        // sumtype=assignee.
                        hlk.NavigateUrl = "#";

                        string[] li_items = { "at-a-glance", "status", "assignee", "priority", "reporter", "resolver", "time-estimate", "category", "platform" };

                        ulsummaries = new HtmlGenericControl("UL");
                        ulsummaries.ID = "ul_summaries";
                        // Hidden until the hover extender shows it under the summary link.
                        ulsummaries.Style.Add("display","none");
                        ulsummaries.Attributes.Add("class", "dropdownmenu");
                        ulsummaries.Attributes["runat"] = "server";

                        for (int j = 0; j < li_items.Length; j++)
                        {
                            string strSummaryTypeLabel = li_items[j];

                            HtmlGenericControl li_summaries = new HtmlGenericControl("LI");

                            HyperLink hlksummary = new HyperLink();
                            hlksummary.Text = strSummaryTypeLabel;
                            hlksummary.NavigateUrl = AlleNo.Helpers.GenerateProjURL("Summaries.aspx", strProjectID, "sumtype=" + strSummaryTypeLabel);
                            li_summaries.Controls.Add(hlksummary);

                            ulsummaries.Controls.Add(li_summaries);
                        }

                        li.Controls.Add(hlk);
                        li.Controls.Add(ulsummaries);
                        // SummaryLink and the second hover extender look up this ID.
                        hlk.ID = "summarylink";
                        break;
                    case "Open":
                        string strRedirect = "OpenItems";

                        if (str_view != "1")
                            strRedirect = "UnresolvedItems";

                        // Passes the session key name as qg, matching one of the keys filled
                        // above, plus grouped=true.
                        hlk.NavigateUrl = AlleNo.Helpers.GenerateProjURL(
                                    "OpenItems.aspx", strProjectID, "qg=" + strRedirect,"grouped=true");
                        
                        li.Controls.Add(hlk); break;
                    case "My Open":
                        string strRedirect2 = "MyOpenItems";

                        if (str_view != "1")
                            strRedirect2 = "MyUnresolvedItems";

                        hlk.NavigateUrl = AlleNo.Helpers.GenerateProjURL(
                            "MyOpenItems.aspx", strProjectID, "qg=" + strRedirect2,"grouped=true");
                        li.Controls.Add(hlk); break;
                    case "External Add":
                        hlk.NavigateUrl = AlleNo.Helpers.GenerateProjURL(
                                    "External/AddItemExternal.aspx", strProjectID, null);
                        // Opens in a new browser window.
                        hlk.Target = "_blank";
                        li.Controls.Add(hlk); break;
                    case "Saved Queries":
                        hlk.NavigateUrl = "#";
                        // Each saved query's filter is stored in session under a fresh Guid, and
                        // that Guid becomes the qg value in its ListItems.aspx link. So every
                        // build of this control adds new session entries.
                        MantisLib.SavedQueryColl sqs = new global::MantisLib.SavedQueryColl();
                        AlleNo.Helpers.ListSavedQueries(Page, ref sqs);

                        ulsavedqueries = new HtmlGenericControl("UL");
                        ulsavedqueries.ID = "ul_savedqueries";
                        ulsavedqueries.Style.Add("display", "none");
                        ulsavedqueries.Attributes.Add("class", "dropdownmenu");
                        ulsavedqueries.Attributes["runat"] = "server";
                        int k = 0;
                        foreach (MantisLib.SavedQuery sq in sqs)
                        {
                            Guid g = Guid.NewGuid();
                            Page.Session[g.ToString()] = sq.QueryFilter;
                            HtmlGenericControl li_savedquery = new HtmlGenericControl("LI");


                            HyperLink hlksavedquery = new HyperLink();
                            hlksavedquery.Text = sq.Name;
                            hlksavedquery.NavigateUrl = AlleNo.Helpers.GenerateProjURL("ListItems.aspx", strProjectID, "qg=" + g.ToString(), "qid=" + sq.QueryID.ToString());
                            li_savedquery.Controls.Add(hlksavedquery);

                            ulsavedqueries.Controls.Add(li_savedquery);

                            // Only the last item gets border_no; with three saved queries that is
                            // k == 2. An empty collection leaves the dropdown with no items.
                            if (k == sqs.Count - 1)
                            {
                                li_savedquery.Attributes.Add("class","border_no");
                            }
                            k++;
                        }
                        li.Controls.Add(hlk);
                        li.Controls.Add(ulsavedqueries);
                        // SavedQueryLink and the first hover extender look up this ID.
                        hlk.ID = "savedquerylink";
                        break;
                }
                // When External Add is shown it is the last tab and gets border_no. Otherwise My
                // Recent Items, index 7 of 9, is the last visible tab and gets it instead.
                if (isexternal)
                {
                    if (i == TabNames.Length - 1)
                        li.Attributes.Add("class", "border_no");
                }
                else
                {
                    if (i == TabNames.Length - 2)
                        li.Attributes.Add("class", "border_no");
                }

                // Add needs modify access to the project and External Add needs
                // AllowExternalSubmission; every other tab is added unconditionally.
                if (strTabName == "Add")
                {
                    if (userperms.HasModifyAccess(Int32.Parse(strProjectID)))
                        ul.Controls.Add(li);
                }
                else if (strTabName == "External Add")
                {
                    if (isexternal)
                        ul.Controls.Add(li);
                }
                else
                    ul.Controls.Add(li);

                i++;
            }

            // The ul must be in the control tree before the SavedQueryLink and SummaryLink lookups
            // below, which find the links by ID.
            Controls.Add(ul);

            // Both extenders depend on the Saved Queries and Summaries cases having set the link
            // IDs and created the lists. Since TabNames is fixed, those cases run on every build
            // that gets this far.
            HoverMenuExtender hoverExtender = new HoverMenuExtender();
            hoverExtender.PopupPosition = HoverMenuPopupPosition.Bottom;
            hoverExtender.TargetControlID = SavedQueryLink.ID;
            hoverExtender.PopupControlID = ulsavedqueries.ID;
            Controls.Add(hoverExtender);

            HoverMenuExtender hoverExtender2 = new HoverMenuExtender();
            hoverExtender2.PopupPosition = HoverMenuPopupPosition.Bottom;
            hoverExtender2.TargetControlID = SummaryLink.ID;
            hoverExtender2.PopupControlID = ulsummaries.ID;
            Controls.Add(hoverExtender2);
        }


    }
}
