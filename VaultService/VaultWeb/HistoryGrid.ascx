<%@ Control Language="C#" Inherits="VaultService.VaultWeb.HistoryGrid" AutoEventWireup="false" %>
<vwl:CustomCaption ID="cc1" runat="server">
	<asp:Label ID="LabelError" runat="server" />
	<asp:DataGrid ID="DataGridHistoryItems" runat="server" AutoGenerateColumns="false">
		<Columns>
			<asp:TemplateColumn HeaderText="Version">
				<ItemTemplate><asp:HyperLink runat="server" NavigateUrl='<%# GetFileURL(Container.DataItem) %>' Text='<%# ((VaultLib.VaultHistoryItem)Container.DataItem).Version %>' /></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Date">
				<ItemTemplate><%# ((VaultLib.VaultHistoryItem)Container.DataItem).TxDate %></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="User">
				<ItemTemplate><%# HttpUtility.HtmlEncode(((VaultLib.VaultHistoryItem)Container.DataItem).UserLogin) %></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Action">
				<ItemTemplate><%# PrintAction(Container.DataItem) %></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Comment">
				<ItemTemplate><%# HttpUtility.HtmlEncode(((VaultLib.VaultHistoryItem)Container.DataItem).Comment) %></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn>
				<ItemTemplate>
					<asp:HyperLink runat="server" Text="Diff" NavigateUrl='<%# GetDiffURL(Container.DataItem) %>' Visible='<%# IsDiffVisible(Container.DataItem) %>' />
					<asp:HyperLink runat="server" Text="Blame" NavigateUrl='<%# GetBlameURL(Container.DataItem) %>' Visible='<%# IsBlameVisible(((VaultLib.VaultHistoryItem)Container.DataItem).Type) %>' />
					<asp:HyperLink runat="server" Text="Details" NavigateUrl='<%# GetTransactionDetailUrl(Container.DataItem) %>' Visible='<%# IsDetailsVisible(Container.DataItem) %>' />
				</ItemTemplate>
			</asp:TemplateColumn>
		</Columns>
	</asp:DataGrid>
</vwl:CustomCaption>
