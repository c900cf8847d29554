<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Projects" Title="Projects" %>
<asp:Content ID="ContentProjects" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:HyperLink ID="HyperLinkAdd" runat="server" NavigateUrl="~/Project.aspx?pid=new" Enabled="false" Text="Add Project" />
	<asp:ObjectDataSource ID="ObjectDataSourceProjects" runat="server" TypeName="VaultWebLib.ProjectData" SelectMethod="Select" />
	<asp:GridView ID="GridViewProjects" runat="server" DataSourceID="ObjectDataSourceProjects" AutoGenerateColumns="false"
		OnRowCreated="GridViewProjects_RowCreated">
		<Columns>
			<asp:HyperLinkField DataTextField="Name" HeaderText="Name" DataNavigateUrlFields="ID" DataNavigateUrlFormatString="Project.aspx?pid={0}" />
			<asp:BoundField DataField="Description" HeaderText="Description" />
			<asp:CheckBoxField DataField="Active" HeaderText="Active" />
			<asp:TemplateField HeaderText="Delete" Visible="false">
				<ItemTemplate>
					<asp:LinkButton ID="LinkButtonDelete" runat="server" Text="Delete" CommandArgument='<%# Eval("ID") %>' CommandName='<%# Eval("Name") %>' OnCommand="LinkButtonDelete_Command" />
					<asp:Panel ID="PanelConfirmDelete" runat="server">
						Delete the project <%# Eval("Name") %> and all its items from this <asp:Label ID="LabelAppName" runat="server" /> server?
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
