using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using VaultLib;
using VaultServiceAPILib;

namespace VaultWebLib
{
	public enum FeedbackMessageType
	{
		Error,
		Warning,
		Success,
		// the names the admin and web client pages use for the same three kinds
		ERROR = Error,
		ErrorMessage = Error,
		WARNING = Warning,
		AttentionMessage = Warning,
		SUCCESS = Success,
		SuccessfulOperationMessage = Success,
		Information = Success
	}
}

namespace VaultWebLib.DragnetService
{
	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void AddCategoryCompletedEventHandler(object sender, AddCategoryCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void AddCheckinCommentsCompletedEventHandler(object sender, AddCheckinCommentsCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void AddItem2CompletedEventHandler(object sender, AddItem2CompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void AddItemCommentCompletedEventHandler(object sender, AddItemCommentCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void AddItemCompletedEventHandler(object sender, AddItemCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void AddItemExternalCompletedEventHandler(object sender, AddItemExternalCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void AddMilestoneCompletedEventHandler(object sender, AddMilestoneCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void AddProjectCompletedEventHandler(object sender, AddProjectCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void BatchModifyItemsCompletedEventHandler(object sender, BatchModifyItemsCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void CheckLoggedInCompletedEventHandler(object sender, CheckLoggedInCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void DeleteCategoryCompletedEventHandler(object sender, DeleteCategoryCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void DeleteItemCommentCompletedEventHandler(object sender, DeleteItemCommentCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void DeleteMilestoneCompletedEventHandler(object sender, DeleteMilestoneCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void DeleteProjectCompletedEventHandler(object sender, DeleteProjectCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void DeleteQueryCompletedEventHandler(object sender, DeleteQueryCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void GetCategoryCompletedEventHandler(object sender, GetCategoryCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void GetLoggedInUserIDCompletedEventHandler(object sender, GetLoggedInUserIDCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void GetMilestoneCompletedEventHandler(object sender, GetMilestoneCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void GetOpenItemTagsCompletedEventHandler(object sender, GetOpenItemTagsCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void GetProjectCompletedEventHandler(object sender, GetProjectCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void GetSavedQueryCompletedEventHandler(object sender, GetSavedQueryCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void IsItemIDValidCompletedEventHandler(object sender, IsItemIDValidCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListAtAGlanceCompletedEventHandler(object sender, ListAtAGlanceCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListAttachmentInfoCompletedEventHandler(object sender, ListAttachmentInfoCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListCategoriesCompletedEventHandler(object sender, ListCategoriesCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListCustomLabelsCompletedEventHandler(object sender, ListCustomLabelsCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListGroupsCompletedEventHandler(object sender, ListGroupsCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListItemAuditCompletedEventHandler(object sender, ListItemAuditCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListItemForEditCompletedEventHandler(object sender, ListItemForEditCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListItemFullDetailsCompletedEventHandler(object sender, ListItemFullDetailsCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListMilestonesCompletedEventHandler(object sender, ListMilestonesCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListMyOpenItemsCompletedEventHandler(object sender, ListMyOpenItemsCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListOpenItemsCompletedEventHandler(object sender, ListOpenItemsCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListPlatformsCompletedEventHandler(object sender, ListPlatformsCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListPrioritiesCompletedEventHandler(object sender, ListPrioritiesCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListProjectsCompletedEventHandler(object sender, ListProjectsCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListSavedQueriesCompletedEventHandler(object sender, ListSavedQueriesCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListStatusValuesCompletedEventHandler(object sender, ListStatusValuesCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListSummariesCompletedEventHandler(object sender, ListSummariesCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListTimeLogTypesCompletedEventHandler(object sender, ListTimeLogTypesCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListTimeUnitsAndTimeLogTypesCompletedEventHandler(object sender, ListTimeUnitsAndTimeLogTypesCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListTimeUnitsCompletedEventHandler(object sender, ListTimeUnitsCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListTypesCompletedEventHandler(object sender, ListTypesCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ListUsersCompletedEventHandler(object sender, ListUsersCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void LoginPlainTextCompletedEventHandler(object sender, LoginPlainTextCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void LogoutCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ModifyCategoryCompletedEventHandler(object sender, ModifyCategoryCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ModifyItem2CompletedEventHandler(object sender, ModifyItem2CompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ModifyItemCommentCompletedEventHandler(object sender, ModifyItemCommentCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ModifyItemCompletedEventHandler(object sender, ModifyItemCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ModifyItemFromSCCCompletedEventHandler(object sender, ModifyItemFromSCCCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ModifyMilestoneCompletedEventHandler(object sender, ModifyMilestoneCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ModifyProjectCompletedEventHandler(object sender, ModifyProjectCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void ModifyQueryCompletedEventHandler(object sender, ModifyQueryCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void QueryItemsCompletedEventHandler(object sender, QueryItemsCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void RunSavedQueryCompletedEventHandler(object sender, RunSavedQueryCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void SaveQueryCompletedEventHandler(object sender, SaveQueryCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCode("wsdl", "4.0.30319.1")]
	public delegate void UpdateItemsFromSCCCompletedEventHandler(object sender, UpdateItemsFromSCCCompletedEventArgs e);
}
