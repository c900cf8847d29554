<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Admin.UpgradeHistory" Title="Upgrade History" %>
<asp:Content ID="ContentUpgradeHistory" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<vwl:CustomCaption ID="cc1" runat="server" Text="Database Upgrade History" />
	<%-- the entries hold public fields, which bound columns can't read --%>
	<asp:GridView ID="GridViewUpgradeHistory" runat="server" AutoGenerateColumns="false">
		<Columns>
			<asp:TemplateField HeaderText="Product"><ItemTemplate><%# HttpUtility.HtmlEncode(((VaultLib.DatabaseUpgradeHistoryEntry)Container.DataItem).Database) %></ItemTemplate></asp:TemplateField>
			<asp:TemplateField HeaderText="Date"><ItemTemplate><%# ((VaultLib.DatabaseUpgradeHistoryEntry)Container.DataItem).Date %></ItemTemplate></asp:TemplateField>
			<asp:TemplateField HeaderText="User"><ItemTemplate><%# HttpUtility.HtmlEncode(((VaultLib.DatabaseUpgradeHistoryEntry)Container.DataItem).FromVersion) %></ItemTemplate></asp:TemplateField>
			<asp:TemplateField HeaderText="Seconds"><ItemTemplate><%# ((VaultLib.DatabaseUpgradeHistoryEntry)Container.DataItem).Build %></ItemTemplate></asp:TemplateField>
			<asp:TemplateField HeaderText="sgmaster"><ItemTemplate><%# HttpUtility.HtmlEncode(((VaultLib.DatabaseUpgradeHistoryEntry)Container.DataItem).ToVersion) %></ItemTemplate></asp:TemplateField>
			<asp:TemplateField HeaderText="sgvaultindex"><ItemTemplate><%# HttpUtility.HtmlEncode(((VaultLib.DatabaseUpgradeHistoryEntry)Container.DataItem).Comment) %></ItemTemplate></asp:TemplateField>
			<asp:TemplateField HeaderText="sgvault"><ItemTemplate><%# HttpUtility.HtmlEncode(((VaultLib.DatabaseUpgradeHistoryEntry)Container.DataItem).User) %></ItemTemplate></asp:TemplateField>
		</Columns>
	</asp:GridView>
</asp:Content>
