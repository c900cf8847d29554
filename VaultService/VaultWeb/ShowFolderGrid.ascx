<%@ Control Language="C#" Inherits="VaultService.VaultWeb.ShowFolderGrid" AutoEventWireup="false" %>
<%@ Register TagPrefix="vs" TagName="HistoryGrid" Src="~/VaultWeb/HistoryGrid.ascx" %>
<vwl:CustomCaption ID="cc1" runat="server">
	<asp:Label ID="LabelError" runat="server" />
	<asp:DataGrid ID="DataGridFolders" runat="server" AutoGenerateColumns="false">
		<Columns>
			<asp:TemplateColumn HeaderText="Name">
				<ItemTemplate>
					<asp:LinkButton ID="LinkButtonFile" runat="server" OnClick="LinkButtonFile_Click" CommandArgument='<%# GetFile(((VaultServiceBase.VaultFSObject)Container.DataItem).Name) %>' Text='<%# HttpUtility.HtmlEncode(((VaultServiceBase.VaultFSObject)Container.DataItem).Name) %>' />
				</ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Size">
				<ItemTemplate><%# GetFileSize(Container.DataItem) %></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Version">
				<ItemTemplate><%# ((VaultServiceBase.VaultFSObject)Container.DataItem).Version %></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Modified">
				<ItemTemplate><%# ((VaultServiceBase.VaultFSObject)Container.DataItem).ModifiedDate %></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="History">
				<ItemTemplate><a href='<%# GetURL(Container.DataItem) %>'>History</a></ItemTemplate>
			</asp:TemplateColumn>
		</Columns>
	</asp:DataGrid>
	<asp:Panel ID="PanelHistory" runat="server" Visible="false">
		<vs:HistoryGrid ID="HistoryGrid1" runat="server" />
	</asp:Panel>
</vwl:CustomCaption>
