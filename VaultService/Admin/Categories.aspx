<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Admin.Categories" Title="Categories" %>
<asp:Content ID="ContentCategories" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:HyperLink ID="HyperLinkAdd" runat="server" Enabled="false" Text="Add Category" />
	<asp:ObjectDataSource ID="ObjectDataSourceCategories" runat="server" TypeName="VaultWebLib.CategoryData" SelectMethod="Select" />
	<vwl:GridViewToujours ID="GridViewCategories" runat="server" DataSourceID="ObjectDataSourceCategories" AutoGenerateColumns="false"
		OnRowCreated="GridViewCategories_RowCreated">
		<Columns>
			<asp:HyperLinkField DataTextField="Name" HeaderText="Category" DataNavigateUrlFields="PID,ID" DataNavigateUrlFormatString="Category.aspx?pid={0}&amp;cid={1}" />
			<asp:BoundField DataField="DeveloperName" HeaderText="Default Assignee" />
			<asp:BoundField DataField="ResolverName" HeaderText="Default Resolver" />
			<asp:TemplateField HeaderText="Delete" Visible="false">
				<ItemTemplate>
					<asp:LinkButton ID="LinkButtonDelete" runat="server" Text="Delete" />
					<asp:Panel ID="PanelConfirmDelete" runat="server">
						Delete the category <%# Eval("Name") %>?
						<asp:Button ID="ButtonDelete_OK" runat="server" Text="OK" CommandArgument='<%# Eval("ID") %>' OnClick="ButtonDelete_OK_Click" />
						<asp:Button ID="ButtonDelete_Cancel" runat="server" Text="Cancel" />
					</asp:Panel>
					<ajax:ModalPopupExtender ID="LinkButtonDelete_ModalPopupExtender" runat="server" TargetControlID="LinkButtonDelete"
						PopupControlID="PanelConfirmDelete" CancelControlID="ButtonDelete_Cancel" />
				</ItemTemplate>
			</asp:TemplateField>
		</Columns>
	</vwl:GridViewToujours>
</asp:Content>
