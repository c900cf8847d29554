/*
 * Builds the cross-project navigation as a list of tab links, plus a saved-queries dropdown that
 * appears on hover. CreateChildControls first stores four prebuilt queries in session. It then
 * walks a fixed list of tab names and adds one list item per tab to a single UL. During that loop
 * the saved-queries dropdown is filled into the ul2 field. After the list is in the control tree,
 * a HoverMenuExtender ties that dropdown to its tab link, which it finds by ID. OnInit hooks an
 * empty Page_Load handler to the Load event.
 */
using System;

using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using AjaxControlToolkit;

namespace GarroLix
{
    [DefaultProperty("Text"),ToolboxData("<{0}:ServerHomeMenu runat=server></{0}:ServerHomeMenu>")]
    public class ServerHomeMenu : WebControl
    {
        /// <summary>
        /// Each tab name is compared to this value without regard to case, so the empty default
        /// leaves every tab enabled.
        /// </summary>
        private string _strSelectedTab = string.Empty;
        /// <summary>
        /// Kept as a field rather than a local so the extender built after the loop can read the
        /// dropdown's ID.
        /// </summary>
        HtmlGenericControl ul2 = new HtmlGenericControl("UL");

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

        /// <summary>
        /// Looks up by ID the dropdown that CreateChildControls names "ul_savedqueries".
        /// </summary>
        public HtmlGenericControl SavedQueryList
        {
            get
            {
                return (HtmlGenericControl)FindControl("ul_savedqueries");
            }
        }

        /// <summary>
        /// Looks up by ID the Saved Queries tab link, which CreateChildControls names
        /// "savedquerylink"; the extender setup reads its ID through this property.
        /// </summary>
        public HyperLink SavedQueryLink
        {
            get
            {
                return (HyperLink)FindControl("savedquerylink");
            }
        }

        private void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Builds the cross-project home tabs. Project ID 0 is used throughout for all projects,
        /// and the queries go into session under the "...All" keys that the Open and My Open tabs
        /// pass as "qg".
        /// </summary>
        protected override void CreateChildControls()
        {
            //get Userperms
            MantisLib.UserPermissions userperms = default(MantisLib.UserPermissions);
            // The permissions are read only for isadmin, which is checked only in the "Database"
            // branch.
            AlleNo.Helpers.ListUserPermissions(Page, out userperms);

            string str_view = string.Empty;
            AlleNo.Helpers.ListOpenInitView(Page, out str_view);
            // All four queries use project 0 and are stored again each time the controls are
            // built, replacing the previous session values.
            Page.Session["OpenItemsAll"] = AlleNo.Helpers.OpenItemsQuery(0, 0);
            Page.Session["MyOpenItemsAll"] = AlleNo.Helpers.MyOpenItemsQuery(0);
            Page.Session["UnresolvedItemsAll"] = AlleNo.Helpers.UnresolvedItemsQuery(0, 0);
            Page.Session["MyUnresolvedItemsAll"] = AlleNo.Helpers.MyUnresolvedItemsQuery(0);



            bool isadmin = userperms.HasAdminRights;

            // Tab order is the render order, and border_no goes to whichever tab sits at index
            // Length - 1, which is "My Open" at index 4 (5 minus 1). "Saved Queries" never gets
            // that class from this rule.
            string[] TabNames = { "Projects", "Query Projects", "Saved Queries", 
                                  "Open","My Open"};

            HtmlGenericControl ul = new HtmlGenericControl("UL");

            int i = 0;
            foreach (string strTabName in TabNames)
            {
                HyperLink hlk;
                hlk = new HyperLink();
                hlk.Text = strTabName;
                HtmlGenericControl li = new HtmlGenericControl("LI");
                // _strSelectedTab defaults to empty, so ToLower is never called on null unless
                // SelectedTab is set to null.
                if (strTabName.ToLower() == _strSelectedTab.ToLower())
                {
                    // The selected tab is marked only by this ID and a disabled link; no class is
                    // added to it.
                    li.ID = "sidebar_on";
                    hlk.Enabled = false;
                }

                switch (strTabName)
                {
                    case "Projects":
                        hlk.NavigateUrl = "Default.aspx";
                        li.Controls.Add(hlk);

                        // "Projects" sits at index 0, so it gets border_no only if it is the sole
                        // tab.
                        if (i == TabNames.Length - 1)
                            li.Attributes.Add("class","border_no");
                        ul.Controls.Add(li);
                        break;
                    // "Database" is not in TabNames, so this branch never runs as the list stands.
                    case "Database":
                        if (isadmin)
                        {
                            hlk.NavigateUrl = "ListDatabaseOpts.aspx";

                            li.Controls.Add(hlk);

                            if (i == TabNames.Length - 1)
                                li.Attributes.Add("class", "border_no");
                            ul.Controls.Add(li);
                        }
                        break;
                    case "Query Projects":
                        hlk.NavigateUrl = "QueryAllProjects.aspx";

                        li.Controls.Add(hlk);

                        if (i == TabNames.Length - 1)
                            li.Attributes.Add("class", "border_no");
                        ul.Controls.Add(li);
                        break;
                    case "Saved Queries":

                        // li_savedqueries is built but never added; the dropdown list goes
                        // directly under the tab item.
                        HtmlGenericControl li_savedqueries = new HtmlGenericControl("div");
                        hlk.NavigateUrl = "#";
                        MantisLib.SavedQueryColl sqs = new global::MantisLib.SavedQueryColl();
                        AlleNo.Helpers.ListSavedQueries(Page, ref sqs);

                        ul2.Attributes.Add("class", "dropdownmenu");
                        ul2.ID = "ul_savedqueries";
                        ul2.Style.Add("display", "none");

                        // k counts saved queries so the last one can be found by comparing with
                        // sqs.Count - 1.
                        int k = 0;
                        // Each filter is stored in session under a new GUID that the link passes
                        // as "qg", so ListItemsAllProjects.aspx reads it from session.
                        foreach (MantisLib.SavedQuery sq in sqs)
                        {
                            Guid g = Guid.NewGuid();
                            Page.Session[g.ToString()] = sq.QueryFilter;
                            HtmlGenericControl li_savedquery = new HtmlGenericControl("LI");


                            HyperLink hlksavedquery = new HyperLink();
                            hlksavedquery.Text = sq.Name;
                            hlksavedquery.NavigateUrl = AlleNo.Helpers.GenerateProjURL("ListItemsAllProjects.aspx", "0", "qg=" + g.ToString(), "qid=" + sq.QueryID.ToString());
                            li_savedquery.Controls.Add(hlksavedquery);

                            ul2.Controls.Add(li_savedquery);

                            // When the collection is empty no entry is marked, and the dropdown is
                            // left with no items.
                            if (k == sqs.Count - 1)
                            {
                                li_savedquery.Attributes.Add("class","border_no");
                            }
                            k++;
                        }
                        li.Controls.Add(hlk);
                        li.Controls.Add(ul2);
                        // This ID is what SavedQueryLink looks up later, so it must match the
                        // string in that property.
                        hlk.ID = "savedquerylink";
                        ul.Controls.Add(li);
                        break;
                    
                        
                    case "Open":
                        string strRedirect = "OpenItemsAll";

                        // Any view setting other than "1" shows unresolved rather than open items.
                        if (str_view != "1")
                            strRedirect = "UnresolvedItemsAll";

                        // GenerateURL is given no project ID here; the query key alone selects the
                        // cross-project query held in session.
                        hlk.NavigateUrl = AlleNo.Helpers.GenerateURL("OpenItemsAllProjects.aspx", "qg=" + strRedirect);

                        li.Controls.Add(hlk);

                        if (i == TabNames.Length - 1)
                            li.Attributes.Add("class", "border_no");
                        ul.Controls.Add(li);
                        break;

                    case "My Open":
                        string str_strMyOpenQuery = "MyOpenItemsAll";
                        if (str_view != "1")
                        {
                            str_strMyOpenQuery = "MyUnresolvedItemsAll";
                        }
                        hlk.NavigateUrl = AlleNo.Helpers.GenerateURL("MyOpenItemsAllProjects.aspx",
                            "qg=" + str_strMyOpenQuery);


                        li.Controls.Add(hlk);

                        if (i == TabNames.Length - 1)
                            li.Attributes.Add("class", "border_no");
                        ul.Controls.Add(li);
                        break;
                }
                i++;
            }
            Controls.Add(ul);

            // ul2 is a field and is always filled because "Saved Queries" is always in TabNames,
            // so the extender always has a popup to target.
            HoverMenuExtender hoverExtender = new HoverMenuExtender();
            hoverExtender.PopupPosition = HoverMenuPopupPosition.Bottom;
            // SavedQueryLink finds the link by the ID set in the Saved Queries branch, so this
            // line depends on that tab having been built.
            hoverExtender.TargetControlID = SavedQueryLink.ID;
            hoverExtender.PopupControlID = ul2.ID;
            Controls.Add(hoverExtender);
        }

        protected override void OnInit(EventArgs e)
        {
            // The Load handler is attached before base.OnInit runs, so it is in place for this
            // request's Load phase, although Page_Load does nothing.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);

        }
    }
}
