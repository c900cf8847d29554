<%@ Control Language="C#" Inherits="VaultService.VaultWeb.HistoryDetailsGrid" AutoEventWireup="false" %>
<vwl:CustomCaption ID="cc1" runat="server">
	<asp:Label ID="LabelError" runat="server" />
	<asp:DataGrid ID="DataGridHistoryItems" runat="server" AutoGenerateColumns="false" ShowFooter="true" OnItemDataBound="DataGridHistoryItems_ItemDataBound">
		<Columns>
			<asp:TemplateColumn HeaderText="Version">
				<ItemTemplate><asp:HyperLink runat="server" NavigateUrl='<%# GetFileURL(Container.DataItem) %>' Text='<%# ((VaultLib.VaultTxDetailHistoryItem)Container.DataItem).Version %>' /></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Action">
				<ItemTemplate><%# HttpUtility.HtmlEncode(PrintAction(Container.DataItem)) %></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Item">
				<ItemTemplate><%# HttpUtility.HtmlEncode(VaultService.VaultWeb.WebCommon.GetPathFromDetails((VaultLib.VaultTxDetailHistoryItem)Container.DataItem)) %></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn>
				<ItemTemplate>
					<asp:HyperLink runat="server" Text="Diff" NavigateUrl='<%# GetDiffURL(Container.DataItem) %>' Visible='<%# IsDiffVisible(Container.DataItem) %>' />
					<asp:HyperLink runat="server" Text="Blame" NavigateUrl='<%# GetBlameURL(Container.DataItem) %>' Visible='<%# IsBlameVisible(Container.DataItem) %>' />
				</ItemTemplate>
			</asp:TemplateColumn>
		</Columns>
	</asp:DataGrid>
</vwl:CustomCaption>
