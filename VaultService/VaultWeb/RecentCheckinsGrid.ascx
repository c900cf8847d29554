<%@ Control Language="C#" Inherits="VaultService.VaultWeb.RecentCheckinsGrid" AutoEventWireup="false" %>
<asp:Label ID="LabelError" runat="server" Visible="false" />
<asp:DataList ID="DataList1" runat="server">
	<ItemTemplate>
		<div><%# ((VaultService.VaultWeb.RecentCheckinItem)Container.DataItem).TxInfo %></div>
		<asp:Repeater runat="server" DataSource='<%# ((VaultService.VaultWeb.RecentCheckinItem)Container.DataItem).Details %>'>
			<ItemTemplate>
				<div>
					<%# GetOperation(((VaultLib.VaultTxDetailHistoryItem)Container.DataItem).RequestType) %>
					<asp:HyperLink runat="server" NavigateUrl='<%# GetHistoryURL(Container.DataItem) %>' Text='<%# HttpUtility.HtmlEncode(GetPath(Container.DataItem)) %>' />
				</div>
			</ItemTemplate>
		</asp:Repeater>
	</ItemTemplate>
</asp:DataList>
