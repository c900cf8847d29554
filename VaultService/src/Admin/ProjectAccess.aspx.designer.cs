namespace VaultService.Admin
{
	public partial class ProjectAccess
	{
		protected VaultWebLib.CustomCaption cc1;

		protected global::System.Web.UI.HtmlControls.HtmlTableRow trDefaultAccess;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divGroupsAndUsers;

		protected VaultWebLib.CustomCaption cc2;

		protected VaultWebLib.GridViewToujours GridViewGroups;

		protected VaultWebLib.CustomCaption cc3;

		protected VaultWebLib.HideInactiveUsersCheckbox HideInactiveUsersCheckbox0;

		protected global::System.Web.UI.WebControls.GridView GridViewUsers;

		protected global::System.Web.UI.WebControls.ObjectDataSource ObjectDataSourceGroups;

		protected global::System.Web.UI.WebControls.ObjectDataSource ObjectDataSourceUsers;
	}
}
