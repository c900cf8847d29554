namespace GarroLix
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.ComponentModel;

	/// <summary>
	/// Value repeater whose items are drop down links; raises LinkClick when one is clicked.
	/// </summary>
	[DefaultProperty("Text"), ToolboxData("<{0}:DropDownRepeater runat=server></{0}:DropDownRepeater>")]
	public class DropDownRepeater : ValueRepeater
	{
		public event EventHandler LinkClick;

		public DropDownRepeater()			//Constructor
		{
			// The template is created once per control, and its click is forwarded below.
			this.ItemTemplate = new DropdownRepeaterTemplate();
			((DropdownRepeaterTemplate)this.ItemTemplate).LinkClick += new EventHandler(StatusValueRepeater_LinkClick);
		}

		private void StatusValueRepeater_LinkClick(object sender, EventArgs e)
		{
			// Value is set before LinkClick is raised, so handlers read the clicked value.
			this.Value = ((DropdownRepeaterTemplate)this.ItemTemplate).SelectedButtonValue;
			
			//raise the repeaters own LinkClick event when the template does
			OnLinkClick(e);
		}

		//Method to raise the LinkClick event of own control.
		private void OnLinkClick(EventArgs e)
		{
			if (LinkClick != null)
			LinkClick(this, e);
		}
	}
}
