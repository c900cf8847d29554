namespace GarroLix
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Collections;
	using System.ComponentModel;
	using MantisLib;
	using AlleNo;

		/// <summary>
		/// List box that populates itself with the Mantis status values.
		/// </summary>
		[DefaultProperty("Text"), ToolboxData("<{0}:StatusListBox runat=server></{0}:StatusListBox>")]
		public class StatusListBox : ListBox
	{

// ============User Controlled Properties===========
        [Bindable(true),
        Category("Appearance"),
        DefaultValue("")]
        public string Text
        {
			get{ return text; }
			set{ text = value; }
		}

		private string text;

		// Required property that pulls all the selected values of this control
		public int[] SelectedValues
		{
			get
			{
				// Remember to include a SelectedValues property whenever
				// your building a user control that will be used
				// in a DRAGNET query. Otherwise, that control will
				// not be included in the search.
				ArrayList al = new ArrayList();
				// An item whose Value is not an integer makes int.Parse throw; nothing selected
				// gives an empty array rather than null.
				foreach (ListItem i in Items)
					if (i.Selected)
						al.Add(int.Parse(i.Value));

				/* check if 'Any' has been selected, if so, 
				return null rather than an empty array */
				if ((al.Count == 1) && (int) al[0] == -1)
					return null;

				if (al != null)
					// Return all selected values as an array of integers
					return (int[])al.ToArray(typeof(int));
				else
					return null;
			}
		}

		private bool _bIsQuery = false;
		public bool IsQuery
		{
			get {return _bIsQuery;}
			set { _bIsQuery = value;}
		}

		#region Constructor, Init, Load
		
		MantisStatusColl ms = new MantisStatusColl();
		public StatusListBox() 
		{
			Rows = 1;
			// This stores the collection before OnLoad fills it, under the key "statuses".
			ViewState["statuses"] = ms;
			DataTextField = "Label";
			DataValueField = "ID";
		}
		protected override void OnInit(EventArgs e) 
		{
			if (Rows == 1)
			{
				try
				{
					// Only "ie" gets the plain class; other browsers, or an exception while
					// reading the browser, get the fixed one.
					string strBrowser = Page.Request.Browser.Browser;
					if ((strBrowser != null) && (strBrowser.ToLower() == "ie"))
						CssClass = "listcontrol";
					else
						CssClass = "listcontrol_fixed";
				}
				catch
				{  
					//Netscape will throw this exception, and needs the fixed version anyway
					CssClass = "listcontrol_fixed";
				}
			}
			else
			{
				CssClass = "listcontrol";
			}
			base.OnInit(e);
		}
		protected override void OnLoad(EventArgs e) 
		{
			// Fetched on every load, but bound only on the first request; postbacks rely on the
			// items kept in view state.
			Helpers.ListItemStatusValues(Page, out ms);
			//Data Bind during the first render
			if (!Page.IsPostBack)
			{
				// The cast fails at run time unless the collection is an ArrayList.
				DataSource = new System.Collections.ArrayList(ms); 
				try
				{
					DataBind();
				}
				catch
				{
					// Binding failed: put an empty entry at the top of the list and select it.
					if (!_bIsQuery)
					{
						// Skipped for queries, which insert "(Ignore)" below instead.
						ListItem li0 = new ListItem("",
							((int)MantisEnums.MantisDrop.Status.Ignore).ToString());
						Items.Insert(0, li0);
						li0.Selected = true;
					}
				}

				if (_bIsQuery)
				{
					// For queries, put an '(Ignore)' entry at the top of the list and select it.
					ListItem li0 = new ListItem("(Ignore)", 
						((int)MantisEnums.MantisDrop.Status.Ignore).ToString());
					// Both entries use the Ignore value, so a caller reads this selection from
					// that value.
					Items.Insert(0, li0);
					li0.Selected = true;
				}
			}
			
			base.OnLoad (e);
		}
		#endregion

	}
}
