<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Repositories" Title="Repositories" %>
<asp:Content ID="ContentRepositories" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:HyperLink ID="HyperLinkAdd" runat="server" NavigateUrl="~/Repository.aspx?repid=new" Enabled="false" Text="Add Repository" />
	<asp:ObjectDataSource ID="ObjectDataSourceRepositories" runat="server" TypeName="VaultWebLib.RepositoryData" SelectMethod="Select" />
	<asp:GridView ID="GridViewRepositories" runat="server" DataSourceID="ObjectDataSourceRepositories" AutoGenerateColumns="false"
		OnRowCreated="GridViewRepositories_RowCreated">
		<Columns>
			<asp:HyperLinkField DataTextField="Name" HeaderText="Name" DataNavigateUrlFields="ID" DataNavigateUrlFormatString="Repository.aspx?repid={0}" />
			<asp:TemplateField HeaderText="Delete" Visible="false">
				<ItemTemplate>
					<asp:LinkButton ID="LinkButtonDelete" runat="server" Text="Delete" />
					<asp:Panel ID="PanelConfirmDelete" runat="server">
						Delete the repository <%# Eval("Name") %> from this <asp:Label ID="LabelAppName" runat="server" /> server?
						<asp:Button ID="ButtonOK" runat="server" Text="OK" CommandArgument='<%# Eval("ID") %>' OnClick="ButtonOK_Click" />
						<asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_Click" />
					</asp:Panel>
					<ajax:ModalPopupExtender ID="ModalPopupExtenderDelete" runat="server" TargetControlID="LinkButtonDelete"
						PopupControlID="PanelConfirmDelete" CancelControlID="ButtonCancel" />
				</ItemTemplate>
			</asp:TemplateField>
		</Columns>
	</asp:GridView>
</asp:Content>
