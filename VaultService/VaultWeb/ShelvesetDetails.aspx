<%@ Page Language="C#" MasterPageFile="~/VaultWeb/VaultWebMaster.master" Inherits="VaultService.VaultWeb.ShelvesetDetails" Title="Shelveset Details" %>
<asp:Content ID="ContentShelveset" ContentPlaceHolderID="ContentPlaceHolderOnVaultWeb" runat="server">
	<vwl:CustomCaption ID="cc1" runat="server">
		<asp:GridView ID="GridViewShelvesetItems" runat="server" AutoGenerateColumns="false" ShowFooter="true" OnRowDataBound="RowDataBound">
			<Columns>
				<asp:TemplateField HeaderText="Name">
					<ItemTemplate><%# HttpUtility.HtmlEncode(((VaultLib.ShelvesetItem)Container.DataItem).Name) %></ItemTemplate>
				</asp:TemplateField>
				<asp:TemplateField HeaderText="Path">
					<ItemTemplate><%# HttpUtility.HtmlEncode(((VaultLib.ShelvesetItem)Container.DataItem).RepositoryPath) %></ItemTemplate>
				</asp:TemplateField>
				<asp:TemplateField HeaderText="Modified">
					<ItemTemplate><%# ((VaultLib.ShelvesetItem)Container.DataItem).ModifiedDate %></ItemTemplate>
				</asp:TemplateField>
				<asp:TemplateField HeaderText="Details">
					<ItemTemplate><%# WriteDiffLink(((VaultLib.ShelvesetItem)Container.DataItem).SSItemID, ((VaultLib.ShelvesetItem)Container.DataItem).Type != VaultLib.ShelvesetItemType.Modified, HttpUtility.HtmlEncode(((VaultLib.ShelvesetItem)Container.DataItem).Details)) %></ItemTemplate>
				</asp:TemplateField>
				<asp:TemplateField HeaderText="Comment">
					<ItemTemplate><%# HttpUtility.HtmlEncode(((VaultLib.ShelvesetItem)Container.DataItem).Comment) %></ItemTemplate>
				</asp:TemplateField>
			</Columns>
		</asp:GridView>
	</vwl:CustomCaption>
</asp:Content>
