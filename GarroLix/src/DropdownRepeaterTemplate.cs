/*
 * Provides a repeater item template that renders each data item as a link button and raises
 * LinkClick when one is clicked. InstantiateIn builds the placeholder and button, Item_DataBinding
 * fills in the text and the item's ID, and lb_Click stores that ID in SelectedButtonValue before
 * raising the event.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using AlleNo;

namespace GarroLix
{
	internal class DropdownRepeaterTemplate : ITemplate
	{
		string _sbv;

		public  string SelectedButtonValue
		{
			get{return _sbv;}
		}

		public event EventHandler LinkClick;

		public void InstantiateIn(Control container)
		{

			PlaceHolder p = new PlaceHolder();
			LinkButton l = new LinkButton();
			l.CssClass = "ContextMenuItem";

			l.ID = "lbvalue";
			
			
			l.CausesValidation= false;
			l.Click += new EventHandler(lb_Click);
			p.Controls.Add(l);
			p.DataBinding += new EventHandler(Item_DataBinding);
			container.Controls.Add(p);
		}

		private void lb_Click(object sender, EventArgs e) 
		{
			LinkButton l = (LinkButton)sender;

			// Reads back the ID that Item_DataBinding wrote into the button's value attribute.
			_sbv = l.Attributes["value"];;

			OnLinkClick(e);
		}

		private void OnLinkClick(EventArgs e) 
		{
			if (LinkClick != null)
				LinkClick(this, e);
		}

		private static void Item_DataBinding(Object sender, EventArgs e)
		{
			PlaceHolder l = (PlaceHolder)sender;
			RepeaterItem container = (RepeaterItem) l.NamingContainer;
			// Every data item must expose an int ID; users show LoginHtml, milestones show
			// NameHtml, and any other item shows LabelHtml.
			int v = ((int) DataBinder.Eval(container.DataItem, "ID"));
			string strValue = string.Empty;

			if (container.DataItem is MantisLib.MantisUser)
			{
				strValue = ((string) DataBinder.Eval(container.DataItem, "LoginHtml"));
			}
			else if (container.DataItem is MantisLib.MantisMilestone)
			{
				strValue = ((string) DataBinder.Eval(container.DataItem, "NameHtml"));
			}
			else
			{
				strValue = ((string)DataBinder.Eval(container.DataItem, "LabelHtml"));
			}


			LinkButton f = (LinkButton)l.FindControl("lbvalue");
			f.Text = strValue;
			f.Attributes.Add("value", v.ToString());



		}
	}


}
