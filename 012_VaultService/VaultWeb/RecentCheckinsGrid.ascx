<%@ Control Language="C#" Inherits="VaultService.VaultWeb.RecentCheckinsGrid" AutoEventWireup="false" %>
<asp:Label ID="LabelError" runat="server" Visible="false" />
<asp:DataList ID="DataList1" runat="server">
	<ItemTemplate>
		<div>
			<b><%# HttpUtility.HtmlEncode(((VaultService.VaultWeb.RecentCheckinItem)Container.DataItem).TxInfo) %></b>
			<%# ((VaultService.VaultWeb.RecentCheckinItem)Container.DataItem).TxDate %>
			<%# HttpUtility.HtmlEncode(((VaultService.VaultWeb.RecentCheckinItem)Container.DataItem).User) %>
		</div>
		<div><%# HttpUtility.HtmlEncode(((VaultService.VaultWeb.RecentCheckinItem)Container.DataItem).Comment) %></div>
		<asp:Repeater runat="server" DataSource='<%# ((VaultService.VaultWeb.RecentCheckinItem)Container.DataItem).Details %>'>
			<ItemTemplate>
				<div>
					<%# GetOperation(((VaultLib.VaultTxDetailHistoryItem)Container.DataItem).RequestType) %>
					<a href='<%# GetHistoryURL(Container.DataItem) %>'><%# HttpUtility.HtmlEncode(GetPath(Container.DataItem)) %></a>
				</div>
			</ItemTemplate>
		</asp:Repeater>
	</ItemTemplate>
</asp:DataList>
