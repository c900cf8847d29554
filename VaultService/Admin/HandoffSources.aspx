<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Admin.HandoffSources" Title="Handoff Sources" %>
<asp:Content ID="ContentHandoffSources" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:LinkButton ID="LinkButtonAdd" runat="server" Text="Add a VSS Database" OnClick="AddButton_Click" />
	<asp:ObjectDataSource ID="ObjectDataSourceExternalSources" runat="server" TypeName="VaultWebLib.ExternalSource" SelectMethod="Select" SortParameterName="sortExpression" />
	<asp:GridView ID="GridViewSources" runat="server" DataSourceID="ObjectDataSourceExternalSources" AutoGenerateColumns="false" AllowSorting="true"
		OnSorted="GridViewSources_Sorted" OnRowCreated="GridViewSources_RowCreated">
		<Columns>
			<asp:BoundField DataField="Path" HeaderText="Database" SortExpression="Path" />
			<asp:BoundField DataField="ExternalTypeShort" HeaderText="Type" SortExpression="ExternalTypeShort" />
			<asp:BoundField DataField="ExternalUsername" HeaderText="User" SortExpression="ExternalUsername" />
			<asp:BoundField DataField="ImpersonatedUser" HeaderText="Run As" SortExpression="ImpersonatedUser" />
			<asp:TemplateField>
				<ItemTemplate>
					<asp:Label ID="LabelActions" runat="server" Text="Actions" />
					<asp:Panel ID="PanelActions" runat="server">
						<asp:LinkButton ID="LinkButtonEdit" runat="server" Text="Edit Settings" CommandArgument='<%# Eval("ID") %>' OnClick="EditSettings_Click" />
						<asp:LinkButton ID="LinkButtonImportAgain" runat="server" Text="Handoff" CommandArgument='<%# "Handoff.aspx?externalID=" + Eval("ID") %>' OnClick="LinkButtonImportAgain_Click" />
						<asp:HyperLink ID="HyperLinkUsers" runat="server" Text="Import User Names" NavigateUrl='<%# "ExternalUsers.aspx?externalID=" + Eval("ID") %>' />
					</asp:Panel>
					<ajax:DropDownExtender ID="DropDownExtenderEdit" runat="server" TargetControlID="LabelActions" DropDownControlID="PanelActions" />
				</ItemTemplate>
			</asp:TemplateField>
		</Columns>
	</asp:GridView>
	<asp:LinkButton ID="LinkButtonHidden" runat="server" />
	<asp:Panel ID="Panel2" runat="server">
		<asp:Label ID="errormessageLabel" runat="server" />
		<p>Path to srcsafe.ini: <asp:TextBox ID="TextBox1" runat="server" /></p>
		<p>VSS user: <asp:TextBox ID="TextBox2" runat="server" /> Password: <asp:TextBox ID="TextBox3" runat="server" TextMode="Password" /></p>
		<p><asp:Label ID="ImpersonateLabel" runat="server" Text="The database is opened as {0}, unless another account is given:" /></p>
		<p>Account: <asp:TextBox ID="TextBox4" runat="server" /> Password: <asp:TextBox ID="TextBox5" runat="server" TextMode="Password" /></p>
		<asp:Button ID="Button1" runat="server" Text="Create" OnClick="Button1_Click" />
		<asp:Button ID="Button2" runat="server" Text="Cancel" />
	</asp:Panel>
	<ajax:ModalPopupExtender ID="ModalPopupExtender1" runat="server" TargetControlID="LinkButtonHidden" PopupControlID="Panel2" CancelControlID="Button2" />
	<asp:LinkButton ID="LinkButtonHidden2" runat="server" />
	<asp:Panel ID="Panel1" runat="server">
		The VSS database was saved. Hand off a VSS folder from it now?
		<asp:Button ID="Button3" runat="server" Text="Yes" OnClick="Button3_Click" />
		<asp:Button ID="Button4" runat="server" Text="No" />
	</asp:Panel>
	<ajax:ModalPopupExtender ID="ModalPopupExtender2" runat="server" TargetControlID="LinkButtonHidden2" PopupControlID="Panel1" CancelControlID="Button4" />
</asp:Content>
