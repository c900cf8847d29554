<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.PluginConfiguration" Title="Plugins" %>
<%@ Import Namespace="VaultLib" %>
<asp:Content ID="ContentPluginConfiguration" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:MultiView ID="MultiViewPlugins" runat="server" ActiveViewIndex="0">
		<asp:View ID="ViewListPlugins" runat="server">
			<vwl:CustomCaption ID="ccTop" runat="server" Text="Plugins">
				<asp:HyperLink ID="HyperLinkAddPlugin" runat="server" NavigateUrl="~/PluginInfo.aspx" Text="Add Plugin" />
			</vwl:CustomCaption>
			<asp:ObjectDataSource ID="_dsPlugins" runat="server" TypeName="VaultWebLib.VaultPluginDatabaseInfoDataSource" SelectMethod="SelectVaultPluginDatabaseInfo" />
			<vwl:GridViewToujours ID="GridViewPlugins" runat="server" DataSourceID="_dsPlugins" AutoGenerateColumns="false" EmptyDataText="No plugins.">
				<Columns>
					<asp:TemplateField HeaderText="Name"><ItemTemplate><%# Server.HtmlEncode(((VaultPluginDatabaseInfo)Container.DataItem).Name) %></ItemTemplate></asp:TemplateField>
					<asp:TemplateField HeaderText="URL"><ItemTemplate><%# Server.HtmlEncode(((VaultPluginDatabaseInfo)Container.DataItem).URL) %></ItemTemplate></asp:TemplateField>
					<asp:TemplateField HeaderText="Database"><ItemTemplate><%# VaultPluginDatabaseInfo.GetDatabaseOriginDes(((VaultPluginDatabaseInfo)Container.DataItem).DatabaseOrigin) %></ItemTemplate></asp:TemplateField>
					<asp:TemplateField HeaderText="Active"><ItemTemplate><%# ((VaultPluginDatabaseInfo)Container.DataItem).Active %></ItemTemplate></asp:TemplateField>
					<asp:TemplateField>
						<ItemTemplate>
							<asp:HyperLink ID="HyperLinkEdit" runat="server" Text="Edit" NavigateUrl='<%# "~/PluginInfo.aspx?mode=e&src=" + ((VaultPluginDatabaseInfo)Container.DataItem).DatabaseOrigin
								+ "&id=" + Server.UrlEncode(((VaultPluginDatabaseInfo)Container.DataItem).URLHashBase64) + "&name=" + Server.UrlEncode(((VaultPluginDatabaseInfo)Container.DataItem).Name) %>' />
							<asp:HyperLink ID="HyperLinkDelete" runat="server" Text="Delete" NavigateUrl='<%# "~/PluginConfiguration.aspx?mode=d&src=" + ((VaultPluginDatabaseInfo)Container.DataItem).DatabaseOrigin
								+ "&id=" + Server.UrlEncode(((VaultPluginDatabaseInfo)Container.DataItem).URLHashBase64) + "&name=" + Server.UrlEncode(((VaultPluginDatabaseInfo)Container.DataItem).Name) %>' />
						</ItemTemplate>
					</asp:TemplateField>
				</Columns>
			</vwl:GridViewToujours>
			<asp:Label ID="LabelWarning" runat="server" />
		</asp:View>
		<asp:View ID="ViewConfirmDelete" runat="server">
			Delete the plugin <%= Server.HtmlEncode(Request.QueryString["name"] ?? "") %>?
			<asp:Button ID="ButtonDelete" runat="server" Text="Delete" OnClick="ButtonDelete_Click" />
			<asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_Click" />
		</asp:View>
	</asp:MultiView>
</asp:Content>
