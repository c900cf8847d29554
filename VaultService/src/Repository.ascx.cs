/*
 * Wraps a repository tree and its data source as a user control. The chosen repository ID lives in
 * session state and is shared by every page in the session. Changing it rebinds the data source
 * and resets the tree to a single "$" root node that loads its children on demand. Other
 * properties pass straight through to the tree. The tree's selection event is re-raised as
 * NotifySelectionChanged for the hosting page.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using VaultServiceBase;

namespace VaultService
{
	public partial class WebRepository : System.Web.UI.UserControl
	{
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        [Localizable(true)]
        public int RepID
        {
            get
            {
                object repID = this.Page.Session["RepID"];
                if (repID != null)
                {
                    // The session value is cast to int, and -1 is returned when no repository has
                    // been chosen in this session.
                    return (int)repID;
                }
                return -1;
            }
            set
            {
                // Setting the same ID again does nothing, so the tree keeps its expanded nodes and
                // selection.
                if (RepID != value)
                {
                    this.Page.Session["RepID"] = value;
                    RepositoryDataSource1.RepID = value;
                    RepositoryTree1.Nodes.Clear();
                    TreeNode rootNode = new TreeNode("$");
                    rootNode.PopulateOnDemand = true;
                    RepositoryTree1.Nodes.Add(rootNode);
                }
            }
        }

        [Bindable(true)]
        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue("false")]
        [Localizable(true)]
        public bool VSSMode
        {
            get
            {
                object vssMode = this.ViewState["VSSMode"];
                return (vssMode != null) && (bool)vssMode;
            }
            set
            {
                // The tree is put into VSS mode whatever value is assigned. Its external ID is
                // read from the query string, so "externalID" must be present or int.Parse throws.
                RepositoryTree1.VSSMode = true;
                RepositoryTree1.ExternalID = GetExternalID();
                this.ViewState["VSSMode"] = value;
            }
        }

        [Bindable(true)]
        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue("false")]
        [Localizable(true)]
        public bool CheckPermissions
        {
            get
            {
                return RepositoryTree1.CheckPermissions;
            }
            set
            {
                RepositoryTree1.CheckPermissions = value;
            }
        }

        public string SelectedPath
        {
            get
            {
                return RepositoryTree1.SelectedPath;
            }
            set
            {
                RepositoryTree1.SelectedPath = value;
            }
        }

        public VaultRepository CurrentRepository
        {
            get
            {
                return RepositoryTree1.Repository;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                if (!this.Page.IsPostBack)
                {
                    // The data source is assigned only on the first load of the page.
                    RepositoryTree1.DataSource = RepositoryDataSource1;
                }
                // The handler is attached again on every load, because event subscriptions do not
                // carry over between requests.
                RepositoryTree1.SelectedNodeChanged += new EventHandler(RepositoryTree1_SelectedNodeChanged);
            }
        }

        private void RepositoryTree1_SelectedNodeChanged(object sender, EventArgs e)
        {
            if (NotifySelectionChanged != null)
            {
                NotifySelectionChanged(sender, e);
            }
        }

        public int GetRepID()
        {
            if ((Request.QueryString["repID"] != null) && (Request.QueryString["repID"] != string.Empty))
            {
                // A non-empty "repID" query value overrides the session value through the RepID
                // setter, which also resets the tree if the ID changed.
                RepID = int.Parse(Request.QueryString["repID"]);
            }
            return RepID;
        }

        public int GetExternalID()
        {
            return int.Parse(Request.QueryString["externalID"]);
        }
	}
}
