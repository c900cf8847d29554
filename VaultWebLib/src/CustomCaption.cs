/*
 * Renders a caption bar: the Text sits in the first cell of a one-row table, and each visible
 * child control that is not a LiteralControl becomes a list item in a second cell, written in
 * reverse child order. Text lives in view state, so it survives postbacks.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace VaultWebLib
{
	[ DefaultProperty("Text"), ToolboxData("<{0}:CustomCaption runat=server></{0}:CustomCaption>") ]
	public class CustomCaption : Panel
	{

		[Bindable(true), Localizable(true), Category("Appearance"), DefaultValue("")]
		public string Text
		{
			get
			{
				// Unset view state yields an empty string rather than null.
				String s = (String)ViewState["Text"];
				return ((s == null) ? String.Empty : s);
			}
			set
			{
				ViewState["Text"] = value;
			}
		}


		protected override void RenderContents(HtmlTextWriter output)
		{
			// WriteFullBeginTag puts the whole string between angle brackets, so the attributes
			// ride inside the tag name, while WriteEndTag is given the bare name.
			output.WriteFullBeginTag("div class=\"listheader\" id=\"GridViewCaption\" runat=\"server\"");
			output.WriteFullBeginTag("table class=\"menucontainer\" cellspacing=\"0\" cellpadding=\"0\"");
			output.WriteFullBeginTag("tr");
			output.WriteFullBeginTag("td class=\"listcaption\"");
			output.WriteFullBeginTag("p");
			output.Write(this.Text);
			output.WriteEndTag("p");
			output.WriteEndTag("td");
			RenderChildren(output);
			output.WriteEndTag("tr");
			output.WriteEndTag("table");
			output.WriteEndTag("div");
		}
		protected override void RenderChildren(HtmlTextWriter output)
		{
			if (this.HasControls())
			{
				output.WriteFullBeginTag("td class=\"menu\"");
				output.WriteFullBeginTag("ul class=\"listmenu\" runat=\"server\" id=\"menuButtons\"");
				// Counts down, so children A, B, C render as C, B, A.
				for(int i=this.Controls.Count-1; i>=0; i--)
				{
					if (!(this.Controls[i] is LiteralControl) && (this.Controls[i].Visible))
					{

						output.WriteFullBeginTag("li");
						this.Controls[i].RenderControl(output);
						output.WriteEndTag("li");
					}
				}
				output.WriteEndTag("ul"); 
				output.WriteEndTag("td");
			}
		}
	}
}
