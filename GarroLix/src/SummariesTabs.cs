/*
 * Renders the summaries tab bar: a fixed At-A-Glance tab followed by one tab per summary column
 * key, in alphabetical order. CreateChildControls reads the selected tab from the sumtype query
 * value each time it runs, so it overwrites any SelectedTab set before. It marks the matching tab
 * regardless of case and links every tab to Summaries.aspx with its own sumtype. The project ID
 * comes from the session project or the pid request value.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using MantisLib;
using AlleNo;
using System.Web.UI.HtmlControls;


namespace GarroLix
{
    [
        ToolboxData("<{0}:SummariesTabs runat=server></{0}:SummariesTabs>"),
        DefaultProperty("SelectedTab")
    ]
    public class SummariesTabs : WebControl
    {
        private string _strSelectedTab;
        private string _strTitle;

        private Page _parentPage;
        ArrayList tabs;


        [
        DefaultValue(""),
        Bindable(true),
        Category("Appearance")
        ]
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

        public SummariesTabs()
        {
            
        }

        protected override void CreateChildControls()
        {

            Hashtable hash = MantisItemBase.GetSummaryColumnHash();

            if (hash != null)
            {
                // The summary column hash's keys become tab names; a null hash leaves only
                // At-A-Glance.
                tabs = new ArrayList( hash.Keys);
                tabs.Sort();
            }
            else
            {
                tabs = new ArrayList();
            }

            MantisProject mp = null;
            string sPID = string.Empty;

            //project
            mp = (MantisProject)Page.Session["CurrentProject"];

            _strSelectedTab = Page.Request.QueryString["sumtype"];
            // A missing sumtype becomes an empty string, so the ToLower comparisons below never
            // meet null and no tab is marked.
            if (_strSelectedTab == null)
            {
                _strSelectedTab = string.Empty;
            }

            string strProject = string.Empty;

            if (mp != null)
            {
                strProject = mp.Name;
                sPID = mp.ID.ToString();
            }
            else
            {
                sPID = Page.Request["pid"];
            }


            HtmlGenericControl ul = new HtmlGenericControl("UL");
            ul.Attributes.Add("class", "summaries_ul");

            //li at a glance
            HtmlGenericControl li = new HtmlGenericControl("li");
            HyperLink hl = new HyperLink();
            hl.Text = "At-A-Glance";
            // At-A-Glance gets no TabIndex, which is why the column tabs start at 2.
            hl.NavigateUrl = AlleNo.Helpers.GenerateProjURL("Summaries.aspx", sPID, new string[] { "sumtype=at-a-glance" });

            if (_strSelectedTab.ToLower() == "at-a-glance")
            {
                hl.CssClass = "summaries_on_a";
                li.Attributes.Add("class", "summaries_li on");
            }
            else
            {
                li.Attributes.Add("class", "summaries_li");
            }
            li.Controls.Add(hl);
            ul.Controls.Add(li);

            short tabindex = 2;
            foreach (string v in tabs)
            {
                li = new HtmlGenericControl("li");
                hl = new HyperLink();
                hl.TabIndex = tabindex++;
                // The match ignores case, so sumtype=priority marks a tab named Priority.
                if (_strSelectedTab.ToLower() == v.ToLower())
                {
                    hl.CssClass = "summaries_on_a";
                    li.Attributes.Add("class", "summaries_li on");
                }
                else
                {
                    li.Attributes.Add("class", "summaries_li");
                }
                hl.Text = v;
                // Each link carries the tab's own key as sumtype, and that key becomes the
                // selected tab on the next request.
                hl.NavigateUrl = Helpers.GenerateProjURL("Summaries.aspx", sPID, new string[] { "sumtype=" + v });
                li.Controls.Add(hl);
                ul.Controls.Add(li);
            }

            Controls.Add(ul);
        }
    }
}
