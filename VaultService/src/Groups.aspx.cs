/*
 * Lists groups in one of three scopes, chosen by which of RepID and PID is set: global, one
 * repository or one project. It requires the matching admin right first. A delete query parameter
 * turns the request into a confirmation step. The group is looked up and checked to belong to the
 * current scope, and its id is kept in PageState for ButtonOK_Click. Otherwise the page sets the
 * scope title and shows an extra column for global admins. On first load it applies the sort saved
 * by GridViewGroups_Sorted, or Name ascending.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using VaultLib; 
using VaultWebLib; 
using VaultServiceAPILib; 
using System.Management; 

namespace VaultService
{
	public class Groups : VaultWebLib.VaultPage
	{
		protected System.Web.UI.WebControls.MultiView MultiViewGroups;
		protected System.Web.UI.WebControls.View ViewGroups;
		protected VaultWebLib.CustomCaption cc1;
		protected System.Web.UI.WebControls.HyperLink HyperLinkAdd;
		protected System.Web.UI.WebControls.GridView GridViewGroups;
		protected System.Web.UI.WebControls.View ViewConfirmDelete;
		protected System.Web.UI.WebControls.Label LabelGroupName;
		protected System.Web.UI.WebControls.Button ButtonOK;
		protected System.Web.UI.WebControls.Button ButtonCancel;
		protected System.Web.UI.WebControls.View ViewMessage;
		protected System.Web.UI.WebControls.Label LabelMessage;
		protected System.Web.UI.WebControls.Button ButtonReturn;
		protected System.Web.UI.WebControls.ObjectDataSource ObjectDataSourceGroups;

		private enum PageTypes { Global, RepositorySpecific, ProjectSpecific };

		/// <summary>
		/// RepID is tested first. Page_Load redirects when both ids are set, so only one of them is
		/// ever used.
		/// </summary>
		private PageTypes PageType
		{
			get
			{
				if (RepID != -1)
				{
					return PageTypes.RepositorySpecific;
				}
				if (PID != -1)
				{
					return PageTypes.ProjectSpecific;
				}
				return PageTypes.Global;
			}
		}
		
		/// <summary>
		/// The deletion id stored in PageState.
		/// </summary>
		protected int DeletionID
		{
			get
			{
				// Unboxing throws if no deletion id was stored. It is set only on the confirmation
				// request, which is the page ButtonOK posts back from.
				return (int) PageState["DeletionID"];
			}
			set
			{
				PageState["DeletionID"] = value;
			}
		}

		#region Event handeling

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// A request naming both a repository and a project is sent to the global list.
			if (RepID != -1 && PID != -1)
			{
				Response.Redirect("Groups.aspx", true);
			}

            // For the global scope PIDOrRepID is "", so the link is "Group.aspx?&gid=new".
            HyperLinkAdd.NavigateUrl = GetAddURL();
            

			VaultGroupDetails vgd = null;
			
			int res;

			switch (PageType)
			{
				case PageTypes.Global:
					Helpers.RequireGlobalAdmin();
					break;
				case PageTypes.RepositorySpecific:
					Helpers.RequireRepositoryAdmin();
					break;
				case PageTypes.ProjectSpecific:
					Helpers.RequireProjectAdmin();
					break;
			}
			
			if (Request.Params["delete"] != null)
			{
				// A non-numeric delete value makes int.Parse throw.
				DeletionID = int.Parse(Request.Params["delete"]);
				res = VaultAdminServiceAPI.GetGroupDetails(DeletionID, out vgd);
				if (res!=SoapExceptions.SOAP_error_ok || vgd == null)
				{
					Title = "Error";
					LabelMessage.Text = "An error occurred getting Group Details: " + Helpers.ErrorMessage(res);
					MultiViewGroups.ActiveViewIndex = 2;
					return;
				}
				bool ok;
				switch (PageType)
				{
					// Global admins may delete any group. A repository or project page may delete
					// only a group whose owner type and owner id match its own scope.
					case PageTypes.Global:
						ok = true;
						break;
					case PageTypes.RepositorySpecific:
						ok = (vgd.OwnerType == 'R' && vgd.OwnerID == RepID);
						break;
					case PageTypes.ProjectSpecific:
						ok = (vgd.OwnerType == 'P' && vgd.OwnerID == PID);
						break;
					default:
						ok = false;
						break;
				}
				if (!ok)
				{
					Title = "Error";
					LabelMessage.Text = "This group cannot be deleted from this Repository or Project.";
					MultiViewGroups.ActiveViewIndex = 2;
					return;
				}
				Title = "Delete " + vgd.Name + "?";

				LabelGroupName.Text = vgd.Name;
				// Index 1 is the confirmation view and index 2 the message view used for errors.
				MultiViewGroups.ActiveViewIndex = 1;
				return;

			}

			switch (PageType)
			{
				case PageTypes.Global:
					Helpers.RequireGlobalAdmin();
					break;
				case PageTypes.RepositorySpecific:
					Title = "Groups - " + Helpers.RepName((int) RepID);
					break;
				case PageTypes.ProjectSpecific:
					Title = "Groups - " + Helpers.ProjectName((int) PID);
					break;
			}

			if (PageType==PageTypes.Global)
			{
				// The second-to-last grid column is shown only in the global scope.
				GridViewGroups.Columns[GridViewGroups.Columns.Count-2].Visible=true;
			}

			if (!IsPostBack)
			{
				// The sort saved in PageState is reused when present. Otherwise the list starts
				// sorted by Name, ascending.
				if (PageState["SortExpression"] == null)
				{
					GridViewGroups.Sort("Name", SortDirection.Ascending);
					
				}
				else
				{
					GridViewGroups.Sort((string)PageState["SortExpression"], (SortDirection)PageState["SortDirection"]);
				}
					


				
			}

		}

		


		protected void GridViewGroups_Sorted(object sender, EventArgs e)
		{
			PageState["SortExpression"] = GridViewGroups.SortExpression;
			PageState["SortDirection"] = GridViewGroups.SortDirection;
		}

		#endregion

		#region Data properties

		public string PIDOrRepID()
		{
			switch (PageType)
			{
				case PageTypes.RepositorySpecific:
					// Produces the scope part of the query string, for example "repid=3" or
					// "pid=7", and "" for global.
					return "repid=" + RepID; 
				case PageTypes.ProjectSpecific:
					return "pid="+PID;
				case PageTypes.Global:
					return "";
			}
			return "";
		}
		public string GetAddURL()
		{
			return "Group.aspx"+"?"+PIDOrRepID()+"&gid=new";
		}

		#endregion

		#region Button event handeling

		protected void ButtonOK_Click(object sender, System.EventArgs e)
		{
			// Uses the id stored when the confirmation view was shown. On success the redirect
			// keeps the current scope.
			int res = VaultAdminServiceAPI.DeleteGroup(DeletionID);
			if (res != SoapExceptions.SOAP_error_ok)
			{
				Title = "Error";
				LabelMessage.Text = "An error occurred deleting the group: " + Helpers.ErrorMessage(res);
				MultiViewGroups.ActiveViewIndex = 2;
				return;			
			}
			Response.Redirect("Groups.aspx" + "?" + PIDOrRepID());
		}

		protected void ButtonCancel_Click(object sender, System.EventArgs e)
		{
			Response.Redirect("Groups.aspx" + "?" + PIDOrRepID());
		}

		#endregion

	}
}
