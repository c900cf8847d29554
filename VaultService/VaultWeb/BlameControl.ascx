<%@ Control Language="C#" Inherits="VaultService.VaultWeb.BlameControl" AutoEventWireup="false" %>
<vwl:CustomCaption ID="cc1" runat="server">
	<asp:Label ID="LabelError" runat="server" />
	<asp:DataGrid ID="DataGridSummary" runat="server" AutoGenerateColumns="false">
		<Columns>
			<asp:TemplateColumn HeaderText="Version">
				<ItemTemplate><%# ((VaultLib.VaultBlameNode)Container.DataItem).OriginatingVersion %></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="User">
				<ItemTemplate><%# HttpUtility.HtmlEncode(((VaultLib.VaultBlameNode)Container.DataItem).UserName) %></ItemTemplate>
			</asp:TemplateColumn>
		</Columns>
	</asp:DataGrid>
	<asp:DataGrid ID="DataGridBlame" runat="server" AutoGenerateColumns="false">
		<Columns>
			<asp:BoundColumn DataField="Version" HeaderText="Version" />
			<asp:TemplateColumn HeaderText="Lines">
				<ItemTemplate><pre><%# Eval("Lines") %></pre></ItemTemplate>
			</asp:TemplateColumn>
			<asp:TemplateColumn HeaderText="Text">
				<ItemTemplate><pre><%# Eval("Chunk") %></pre></ItemTemplate>
			</asp:TemplateColumn>
		</Columns>
	</asp:DataGrid>
</vwl:CustomCaption>
