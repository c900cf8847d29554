/*
 * Shows a drop-down of the three status meanings, listed as Open, Pending and Closed, each with
 * its StatusMeaning number as the item value. SelectedType and IsVisible are write-only setters
 * meant for markup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using MantisLib;

namespace GarroLix
{
    [
    DefaultProperty("Text"),
    ToolboxData("<{0}:StatusMeaningList runat=server></{0}:StatusMeaningList>")
    ]
    public class StatusMeaningList : DropDownList
    {

        public StatusMeaningList()
            : base()
        {
            ListItem open = new ListItem("Closed", ((int)StatusMeaning.Closed).ToString());
            ListItem nonopen = new ListItem("Open", ((int)StatusMeaning.Open).ToString());
            ListItem resolved = new ListItem("Pending", ((int)StatusMeaning.Pending).ToString());
            // Each item's index comes from this order, not from the enum values.
            this.Items.AddRange(new ListItem[] { nonopen, resolved, open });
        }

        [
        Bindable(true),
        Category("Appearance"),
        DefaultValue("2")
        ]
        public int SelectedType
        {
            set{this.SelectedValue = value.ToString();}
        }

        [
        Bindable(true),
        Category("Appearance"),
        DefaultValue("true")
        ]
        public bool IsVisible
        {
            set { this.Visible = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            if(!this.Page.IsPostBack)
            {
                // The enum's numeric value is used as a list position, so which item is chosen
                // depends on where that number falls in the order Open, Pending, Closed; on first
                // load this replaces any SelectedType set earlier.
                this.SelectedIndex = (int)StatusMeaning.Open;
            }

            base.OnLoad (e);
        }
    }
}
