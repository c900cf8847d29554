namespace GarroLix
{
	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using MantisLib;
	using AlleNo;

	/// <summary>
	///     Custom server control that is used to create the database 
	///     preferences tab interface.
	/// </summary>
	[DefaultProperty("SelectedTab"), ToolboxData("<{0}:PreferenceTabs runat=server></{0}:PreferenceTabs>")]
	public class PreferenceTabs : WebControl
	{
		private string _strSelectedTab;
		private string _strTitle;
		private Page _parentPage;
		
		[Bindable(true),
		Category("Appearance"),
		DefaultValue("")]
		public string SelectedTab 
		{
			get{ return _strSelectedTab; }
			set{ _strSelectedTab = value; }
		}

		/// <summary>
		///		This is a required field set from the page.
		///     We are trying to stay away from using Session on the server control.
		/// </summary>
		public Page ParentPage
		{
			get{return (_parentPage);}
			set{_parentPage=value;}
		}
		public string Title
		{
			get{return _strTitle;}
			set{_strTitle=value;}
		}
		
		public PreferenceTabs()
		{/*NOP*/}
		
		protected override void RenderChildren(HtmlTextWriter writer)
		{
			base.RenderChildren (writer);
		}

		protected override void CreateChildControls()
		{
			// Grab the project name and id, specifically to link tabs to property pages
			MantisProject mip = null;
			string sPID = string.Empty;
			mip = (MantisProject)Page.Session["CurrentProject"];
			string strOut = string.Empty;
			if (mip != null) {
				string strName = mip.Name;
				int id = mip.ID;
				sPID = id.ToString();
			}
			else
				sPID = Page.Request["pid"];

			// Create any links needed
			bool valid = true;
			string[] tabs = {"Display", "Manage Queries", "Email", "Password"};

			HtmlGenericControl ug=new HtmlGenericControl("UL");
			int count = 0;
			foreach (string tab in tabs)
			{
				HtmlGenericControl i = new HtmlGenericControl("LI");
				HyperLink hl = new HyperLink();
				hl.Text = tab;

				// No tab is chosen when SelectedTab was never set; the chosen tab gets the
				// "sidebar_on" id and a disabled link.
				if (null != _strSelectedTab && tab.ToLower() == _strSelectedTab.ToLower())
				{
					i.ID = "sidebar_on";
					i.Attributes.Add("class","sidebar_on");
					hl.Enabled = false;
				}

				switch (tab)
				{
					case "Display":
						hl.NavigateUrl  = Helpers.GenerateProjURL("DisplayPrefs.aspx", sPID);
						break;
					case "Email":
						hl.NavigateUrl  = Helpers.GenerateProjURL("EmailPrefs.aspx",sPID);
						break;
					case "Password":
						hl.NavigateUrl  = Helpers.GenerateProjURL("Password.aspx", sPID);
						break;
					case "Manage Queries":
						hl.NavigateUrl  = Helpers.GenerateProjURL("ManageQueries.aspx", sPID);
						break;
					default:
						break;
				}
				i.Controls.Add (hl);

				// The last tab gets the "border_no" class.
				if (count == tabs.Length-1)
					i.Attributes.Add("class","border_no");

				// valid is always true here, so every tab, Email included, is added.
				if (!valid)
				{
					if (hl.Text.ToLower() != "email")
						ug.Controls.Add(i);
				}
				else
					ug.Controls.Add(i);
				count++;
			}

			this.Controls.Add(ug);
		}
	}
}
