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
	/// This custom control inherits from System.Web.UI.WebControls.ListBox and
	/// provides an easy way to populate itself with Mantis Platforms.
	/// This is an improvement over the WebMantisLib version because:
	///		- it creates its own data binding structures in the View State of the UI to save calls to web service.
	///		- it displays itself in a size appropriate for the client browser (IE, Mozilla, Netscape, etc).
	/// </summary>
	[DefaultProperty("Text"), ToolboxData("<{0}:PlatformListBox runat=server></{0}:PlatformListBox>")]
	public class PlatformListBox : ListBox
	{

		/// <summary>
		/// Default text for this control.
		/// </summary>
		private string _strDefaultText = "Unknown";
		[Bindable(true),
		Category("Appearance"),
		DefaultValue("")]
		public string DefaultText 
		{
			get{ return _strDefaultText; }
			set{ _strDefaultText = value; }
		}

		/// <summary>
		/// _bSelectDefault is a boolean value used to set which item is selected.
		/// This value is used once the Platforms have been populated.
		/// In this case, checking _bSelectDefault tells the control whether to select the
		/// "Unknown" item.
		/// </summary>
		private MantisPlatformColl mps = new MantisPlatformColl();
		private bool _bSelectDefault = false;
		public bool SelectDefault
		{
			get {return _bSelectDefault;}
			set { _bSelectDefault = value;}
		}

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

				// An item whose Value is not an integer makes int.Parse throw here; a list with
				// nothing selected gives an empty array, not null.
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
		public PlatformListBox() 
		{
			// Rows stays 1 unless the page sets it, and OnInit picks the CSS class from this
			// value.
			Rows = 1;
			//Need to accessible for rebinding
			ViewState["platforms"] = mps;
			DataTextField = "Label";
			DataValueField = "ID";
		}
		protected override void OnInit(EventArgs e) 
		{
			if (Rows == 1)
			{
				try
				{
					// Only a browser reported as "ie" gets the plain class; every other browser,
					// and any exception while reading the browser, gets the fixed one.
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
			// The platforms are fetched on every load, postbacks included, but the items are bound
			// only on the first request and come back from view state afterwards.
			Helpers.ListPlatforms(Page, out mps);

			//Data Bind during the first render
			if (!Page.IsPostBack)
			{
				// Sorted before binding so the items appear in the collection's sort order.
				mps.Sort();
				DataSource = mps; 
				try
				{
					DataBind();
				}
				catch
				{
					// Binding failed: put an empty entry at the top of the list and select it.
					if (!_bIsQuery)
					{
						// Not added for queries, because the query branch below inserts its own
						// "(Ignore)" entry at the top.
						ListItem li0 = new ListItem("", 
							((int)MantisEnums.MantisDrop.Platform.Ignore).ToString());
						Items.Insert(0, li0);
						li0.Selected = true;
					}
				}

				if (_bSelectDefault)
				{
					foreach (ListItem item in this.Items)
					{
						// Matches on the displayed text, so every item labelled "Unknown" is
						// selected, not only the first.
						if (item.Text == "Unknown")
							item.Selected = true;
					}
				}

				if (_bIsQuery)
				{
					// For queries, put an '(Ignore)' entry at the top of the list and select it.
					ListItem li0 = new ListItem("(Ignore)", 
						((int)MantisEnums.MantisDrop.Platform.Ignore).ToString());
					// Inserted after the "Unknown" step; with both set a single-select list keeps
					// only "(Ignore)" selected, a multi-select list keeps both.
					Items.Insert(0, li0);
					if (SelectionMode == ListSelectionMode.Single)
					{
						ClearSelection();
					}
					li0.Selected = true;
				}
			}
			base.OnLoad (e);
		}
		#endregion

	}
}
