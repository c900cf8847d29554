/*
 * Builds a two-tab bar of links for the current project and marks the selected tab. OnInit takes
 * the tab number from the selectedtab query value, or from Helpers.ListOpenInitView when that
 * value is absent. CreateChildControls emits a UL of LI elements, each linking back to the same
 * page with selectedtab, qg and any grouped value. The project ID comes from the session project
 * or, failing that, the pid request value, and the tab labels come from the session status list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using MantisLib;
using AlleNo;

namespace GarroLix
{
	[
		ToolboxData("<{0}:OpenTabs runat=server></{0}:OpenTabs>"), 
		DefaultProperty("SelectedTab")
	]
	public class OpenTabs : Panel
	{
		
		private string _strSelectedTab = string.Empty;
		private string _strTitle;

		private string _parentPage;

        [
		Category("Appearance"), 
		DefaultValue(""),
		Bindable(true)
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

		public string ParentPage 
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
			get{return _strTitle;}
			set{_strTitle = value;}
		}

		protected override void OnInit(EventArgs e)
		{

			// A non-empty selectedtab in the query wins over the stored initial view.
			if(Page.Request.QueryString["selectedtab"] != null && Page.Request.QueryString["selectedtab"] != "")
			{
				_strSelectedTab = Page.Request.QueryString["selectedtab"];
			}
			else
			{
				AlleNo.Helpers.ListOpenInitView(Page, out _strSelectedTab);
			}
					
			base.OnInit (e);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
		}

        protected override void CreateChildControls()
        {

            HtmlGenericControl ul = new HtmlGenericControl("UL");
            ul.Attributes.Add("class", "summaries_ul");

            MantisProject mp = (MantisProject)Page.Session["CurrentProject"];

            string strProject = string.Empty;
            // Both branches below overwrite this -1; with no session project and no pid value,
            // sPID ends up null.
            string sPID = "-1";


            if (mp != null)
            {
                strProject = mp.Name;
                sPID = mp.ID.ToString();
            }
            else
            {
                sPID = Page.Request["pid"];
            }
            MantisStatusColl mStats = (MantisStatusColl)Page.Session["statuses"];

            // When the session holds no status list, Helpers loads one; Find is then called on
            // that result.
            if (mStats == null)
            {
                AlleNo.Helpers.ListItemStatusValues(Page, out mStats);
            }

            MantisStatus mOpen = mStats.Find(2);

            MantisStatus mClosed = mStats.Find(3);


            // Uses the labels of the statuses returned by Find(2) and Find(3), falling back to
            // fixed text when either one is missing.
            string[] tabs =
			{
				mOpen != null? mOpen.Label : "Open", 
				mClosed != null? mClosed.Label:"Completed"
			};

            //1 based
            short tabindex = 1;

            foreach (string t in tabs)
            {
                HtmlGenericControl li = new HtmlGenericControl("li");
                HyperLink hl = new HyperLink();
                hl.TabIndex = tabindex;

                // _strSelectedTab must parse as an integer or int.Parse throws; e.g. "2" gives the
                // second tab the "on" class.
                if (int.Parse(_strSelectedTab) == hl.TabIndex)
                {
                    li.Attributes.Add("class", "summaries_li on");
                }
                else
                {
                    li.Attributes.Add("class", "summaries_li");
                }
                hl.Text = t;
                string sUrlPath = Page.Request.Url.LocalPath;
                string[] arrPaths = sUrlPath.Split('/');
                // The last path segment is the page file name, e.g. /x/ListItems.aspx gives
                // ListItems.aspx, so each tab links back to the same page.
                string sFile = arrPaths[arrPaths.Length - 1];
                ArrayList additionalQueryParameters = new ArrayList();
                string sQG = string.Empty;
                //open query id
                string sQueryID = Page.Request.QueryString["qg"];
                // A qg value starting with "my", in any case, maps the tabs to MyOpenItems and
                // MyUnresolvedItems, and any other value maps them to OpenItems and
                // UnresolvedItems; with no qg the parameter is sent empty.
                if (sQueryID != null)
                {
                    if (sQueryID.StartsWith("my", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (hl.TabIndex == 1)
                        {
                            sQG = "MyOpenItems";
                        }
                        else
                        {
                            sQG = "MyUnresolvedItems";
                        }
                    }
                    else
                    {
                        if (hl.TabIndex == 1)
                        {
                            sQG = "OpenItems";
                        }
                        else
                        {
                            sQG = "UnresolvedItems";
                        }
                    }
                }

                additionalQueryParameters.Add("selectedtab=" + tabindex);
                additionalQueryParameters.Add("qg=" + sQG);

                // grouped is carried into the links only when it is present and non-empty.
                if (Page.Request.QueryString["grouped"] != null && Page.Request.QueryString["grouped"] != string.Empty)
                {
                    additionalQueryParameters.Add("grouped=" + Page.Request.QueryString["grouped"]);
                }





                hl.NavigateUrl = Helpers.GenerateProjURL(sFile, sPID, (string[])additionalQueryParameters.ToArray(typeof(string)));
                li.Controls.Add(hl);
                ul.Controls.Add(li);

                ++tabindex;
            }


            Controls.Add(ul);
        }
	}
}
