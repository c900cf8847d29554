/*
 * A single-select ListBox of the user's saved queries, filled through
 * AlleNo.Helpers.ListSavedQueries and showing Name with QueryID as each value. On the first
 * request a "Select..." placeholder with ID -1 is added before binding. AutoPostBack makes each
 * change post back at once, and the change handler then drops the placeholder.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GarroLix
{
    [ToolboxData("<{0}:SavedQueryList runat=server></{0}:SavedQueryList>"),DefaultProperty("Text")]
    public class SavedQueryList : ListBox
    {
        private System.ComponentModel.IContainer components;

        MantisLib.SavedQueryColl _sqs;

        /// <summary>
        /// Only creates the components container; nothing is added to it in this class.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }


        public SavedQueryList()
        {
            ViewState["savedqueries"] = _sqs;
            DataTextField = "Name";
            DataValueField = "QueryID";
            SelectionMode = ListSelectionMode.Single;
            AutoPostBack = true;
            InitializeComponent();
        }

        protected override void OnInit(EventArgs e)
        {
            if (Rows == 1)
            {
                try
                {
                    string bName = Page.Request.Browser.Browser;
                    if (bName != null && bName.ToLower() == "ie")
                        CssClass = "listcontrol";
                    else
                        CssClass = "listcontrol_fixed";
                }
                catch
                {
                    CssClass = "listcontrol_fixed";
                }
            }
            else
                CssClass = "listcontrol";

            base.OnInit(e);
        }

        /// <summary>
        /// Once a real query is chosen, the -1 placeholder is removed, so later posts can only
        /// carry a real QueryID.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // remove the "Select..." from the datasource for database validation
            if (int.Parse(SelectedValue) != -1)
            {
                this.Items.Remove(this.Items.FindByValue((-1).ToString()));
            }

            base.OnSelectedIndexChanged(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Refills _sqs on every load. Binding happens only on the first request, so postbacks
            // keep the items and selection the ListBox already holds.
            AlleNo.Helpers.ListSavedQueries(Page, ref _sqs);

            if (!Page.IsPostBack)
            {
                _sqs.Add(new MantisLib.SavedQuery(-1, "Select..."));
                this.DataSource = _sqs;

                this.DataBind();
            }

            base.OnLoad(e);
        }
    }
}
