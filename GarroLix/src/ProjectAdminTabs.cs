/*
 * Builds the project administration tab strip as an unordered list of four links. Every link
 * carries the pid from the query string. The tab whose caption matches SelectedTab gets the id
 * sidebar_on, and the last tab gets the class border_no.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using MantisLib;
using AlleNo;

namespace GarroLix
{
	[DefaultProperty("SelectedTab"), ToolboxData("<{0}:ProjectAdminTabs runat=server></{0}:ProjectAdminTabs>")]
	public class ProjectAdminTabs : WebControl
	{
		private string _strSelectedTab;
		private string _strTitle;
		private Page _parentPage;


		#region Properties
		[Category("Appearance"), DefaultValue(""), Bindable(true)]
		public string SelectedTab
		{
			get { return _strSelectedTab; }
			set { _strSelectedTab = value; }
		}

		public string Title
		{
			get { return _strTitle; }
			set { _strTitle = value; }
		}

		public System.Web.UI.Page ParentPage
		{
			get{ return _parentPage; }
			set{ _parentPage = value; }
		}
		#endregion

		protected override void RenderChildren(HtmlTextWriter writer)
		{
			base.RenderChildren (writer);
		}

		protected override void CreateChildControls()
		{
			// Reads the current project from session state. A missing entry only leaves strTitle
			// empty.
			MantisProject prj = (MantisProject)Page.Session["CurrentProject"];
			string strTitle = String.Empty;
			string strPID = Page.Request.QueryString["pid"];

			if( null != prj )
			{
				strTitle = prj.Name;
			}

			// The order of this array sets the display order, and its last entry is the tab that
			// gets border_no. Each caption also has to match a case in the switch below, or its
			// link gets no URL.
			string[] strLinks ={"Groups","Project Access", "Milestones","Categories"};
			HtmlGenericControl objUL = new HtmlGenericControl("UL");

			int nCount = 0;
			foreach( string strProjTab in strLinks )
			{
				HtmlGenericControl objLI = new HtmlGenericControl("LI");
				// No tab is marked when SelectedTab was never set. The match is
				// case-insensitive against the tab captions.
				if( null != _strSelectedTab && strProjTab.ToLower() == _strSelectedTab.ToLower() )
				{
					// Marks the active tab by the element's ID, so at most one li carries this id
					// when the captions are distinct.
					objLI.ID = "sidebar_on";
				}

				HyperLink objLink = new HyperLink();
				objLink.Text = strProjTab;
				// The first two tabs point to pages relative to the current path, while Groups and
				// Project Access use absolute paths under /VaultService/Admin.
				switch( strProjTab )
				{
					case ("Milestones"):
						objLink.NavigateUrl = Helpers.GenerateProjURL("ListMilestones.aspx", strPID, null );
						break;
					case ("Categories"):
						objLink.NavigateUrl = Helpers.GenerateProjURL("ListCategories.aspx", strPID, null );
						break;
					case ("Groups"):
						objLink.NavigateUrl = Helpers.GenerateProjURL("/VaultService/Admin/Groups.aspx", strPID, null );
						break;
					case ("Project Access"):
						objLink.NavigateUrl = Helpers.GenerateProjURL("/VaultService/Admin/ProjectAccess.aspx", strPID, null );
						break;
					
				}
				objLI.Controls.Add( objLink );
				// True only for the last tab: with four captions, nCount reaches 3.
				if( nCount == strLinks.Length - 1 )
				{
					objLI.Attributes.Add("class", "border_no");
				}
				objUL.Controls.Add( objLI );
				nCount++;
			}
			
			Controls.Add( objUL );
		}
	}
}
