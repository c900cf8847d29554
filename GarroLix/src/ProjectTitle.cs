/*
 * Renders a project switch followed by a title line built from the session's current project and
 * MoreText. All of this is built in CreateChildControls.
 */
namespace GarroLix
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.ComponentModel;
	using MantisLib;
	using AlleNo;

	/// <summary>
	///		Shows the current project's title with a project switch.
	/// </summary>
	[DefaultProperty("MoreText"), ToolboxData("<{0}:ProjectTitle runat=server></{0}:ProjectTitle>")]
	public class ProjectTitle : UserControl
	{
		private string _moretext = string.Empty;
		[Bindable(true),
		Category("Appearance"),
		DefaultValue("")]
		public string MoreText 
		{
			get{ return _moretext; }
			set{ _moretext = value; }
		}

		private string _strPid = string.Empty;
		private int _nPID = -1;
		public int PID
		{
			get{return _nPID;}
			set{_nPID=value;}
		}

		private MantisProject _mp;
		public MantisProject Project{
			get{ return _mp;}
			set{ _mp=value;}
		}
		protected override void OnLoad(EventArgs e) 
		{
			base.OnLoad (e);
		}
		protected override void CreateChildControls() 
		{
			ProjectSwitch pswitch = new ProjectSwitch();
			// When the session holds a project, its ID overrides any PID set from the page.
			// Otherwise PID keeps its set value, or -1.
			_mp = (MantisProject)Page.Session["CurrentProject"];
			if (_mp != null)
			{
				_nPID = _mp.ID;
			}
			pswitch.PID=_nPID;
			this.Controls.Add(pswitch);

			Literal myLit = new Literal();
			// With no project, the projtitle span holds only spaces, and the page span still shows
			// " /" followed by MoreText.
			myLit.Text = "<span id=projtitle>&nbsp;&nbsp;" + 
				((_mp != null)?_mp.NameHtml:"") + 
				"</span><span id=projpage> /" +
				_moretext + "</span>";
			this.Controls.Add(myLit); 
			
			base.CreateChildControls ();
		}
	}
}
