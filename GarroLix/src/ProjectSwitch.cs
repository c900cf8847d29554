/*
 * Provides a project drop-down that posts back when the choice changes and redirects to a page for
 * the newly chosen project. On first load, OnLoad preselects the session project, or else the pid
 * query value, but only if the list holds an item with that value. OnSelectedIndexChanged clears
 * the session project and chooses the target page from the current file name.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using MantisLib;

namespace GarroLix
{
	[DefaultProperty("Text"), 
		ToolboxData("<{0}:ProjectSwitch runat=server></{0}:ProjectSwitch>")]
	public class ProjectSwitch : ProjectDropDownList
	{
		string _strPid = string.Empty;
		int _nPID = -1;
        MantisProject _mp;

		[
		Bindable(true), 
		Category("Appearance"), 
		DefaultValue("")
		]
		public int PID
		{
			get{ return _nPID; }
			set{_nPID = value;}
		}

        public MantisProject Project
        {
            get { return _mp; }
            set { _mp = value; }
        }

		protected override void OnInit(EventArgs e)
		{
			base.OnInit (e);
		
		}

		protected override void OnLoad(EventArgs e)
		{
                //in session
                _mp = (MantisProject)Page.Session["CurrentProject"];

			// AutoPostBack is set on every load so that a change posts back and reaches
			// OnSelectedIndexChanged.
			AutoPostBack = true;
			this.CssClass = "projectswitch";
			base.OnLoad (e);

			if(!Page.IsPostBack)
			{
				if (_mp != null)
				{

					if (Items.FindByValue(_mp.ID.ToString()) != null)
						SelectedValue = _mp.ID.ToString();
				}
				else
				{
					string pid = Page.Request.QueryString["pid"];
					// A missing pid sets SelectedValue to null, while a pid that is not in the
					// list leaves the selection alone.
					if (pid == null || Items.FindByValue(pid) != null)
						SelectedValue = pid;
				}
			}
		}

		protected override void OnSelectedIndexChanged(EventArgs e) 
		{
			string strFullFile = Page.Request.Url.PathAndQuery;
			string strUrlPath = Page.Request.Path;
			string [] arrPaths = strUrlPath.Split ('/');
			string strFile = arrPaths [arrPaths.Length - 1];
            
            // With the session project cleared, OnLoad on the next request falls back to the pid
            // in the query string.
            Page.Session["CurrentProject"] = null;
			switch (strFile)
			{
                // Item pages redirect to the start page from ListTrackingStartPage; when that page
                // is Summaries.aspx in any case, sumtype=at-a-glance is added.
                case "ShowItem.aspx":
				case "Audit.aspx":
                case "ModifyItem.aspx":

                    string defaultPage = AlleNo.Helpers.ListTrackingStartPage(Page);
                    if (defaultPage.ToLower() == "Summaries.aspx".ToLower())
                    {
                        string strOnTaHo = AlleNo.Helpers.GenerateProjURL(defaultPage, SelectedValue, new string[] {"sumtype=at-a-glance"});
                        // Redirect with true ends the request, and every case redirects, so the
                        // base handler after the switch does not run.
                        Page.Response.Redirect(strOnTaHo, true);
                    }
                    else
                    {
                        Page.Response.Redirect(AlleNo.Helpers.GenerateProjURL(defaultPage, SelectedValue, null), true);
                    }
                    break;
				
				case "ListItems.aspx":
                case "BatchEdit.aspx":
					// List and batch pages go to QueryItems.aspx for the newly chosen project.
					Page.Response.Redirect(AlleNo.Helpers.GenerateProjURL("QueryItems.aspx", SelectedValue, null), true);
					break;

                case "ModifyGroup.aspx":
                    Page.Response.Redirect(AlleNo.Helpers.GenerateProjURL("/VaultService/Admin/Groups.aspx", SelectedValue, null), true);
                    break;
    

                case "Summaries.aspx":
                    {
                        Page.Response.Redirect(AlleNo.Helpers.GenerateProjURL(strFile, SelectedValue, new string[]{"sumtype=at-a-glance"}), true);
                        break;
                    }
			
                default:
					Page.Response.Redirect(AlleNo.Helpers.GenerateProjURL(strFile, SelectedValue, null), true);
					break;
			}

			base.OnSelectedIndexChanged (e);
		}

		protected override void CreateChildControls()
		{	
			base.CreateChildControls ();
		}
	}
}
