<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Admin.ExternalUsers" Title="Import User Names" %>
<asp:Content ID="ContentExternalUsers" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<p><asp:Label ID="Intro" runat="server" Text="Choose the user names to import from{0} into {1}. Users that already exist are not listed." /></p>
	<vwl:CustomCaption ID="cc1" runat="server" Text="User Names">
		<asp:LinkButton ID="LinkButtonSelectAll" runat="server" Text="Select All" OnClick="LinkButtonSelectAll_Click" />
		<asp:LinkButton ID="LinkButtonSelectNone" runat="server" Text="Select None" OnClick="LinkButtonSelectNone_Click" />
	</vwl:CustomCaption>
	<asp:ObjectDataSource ID="ObjectDataSourceExternalUsers" runat="server" TypeName="VaultService.Admin.ExternalUser" SelectMethod="Select" SortParameterName="sortExpression">
		<SelectParameters>
			<asp:QueryStringParameter Name="externalID" QueryStringField="externalID" Type="Int32" />
		</SelectParameters>
	</asp:ObjectDataSource>
	<asp:GridView ID="GridViewUsers" runat="server" DataSourceID="ObjectDataSourceExternalUsers" AutoGenerateColumns="false" AllowSorting="true"
		OnSorted="GridViewSources_Sorted">
		<Columns>
			<asp:TemplateField><ItemTemplate><asp:CheckBox ID="CheckBoxSelectItem" runat="server" /></ItemTemplate></asp:TemplateField>
			<asp:BoundField DataField="UserName" HeaderText="{0} User Name" SortExpression="UserName" />
		</Columns>
	</asp:GridView>
	<asp:Button ID="ImportUsersButton" runat="server" Text="Import" OnClick="ImportUsersButton_Click" />
	<asp:LinkButton ID="LinkButtonHidden" runat="server" />
	<asp:Panel ID="Panel1" runat="server">
		Password for the imported users: <asp:TextBox ID="TextBoxNewPassword" runat="server" TextMode="Password" />
		<asp:Button ID="Button3" runat="server" Text="OK" OnClick="Button3_Click" />
		<asp:Button ID="Button4" runat="server" Text="Cancel" />
	</asp:Panel>
	<ajax:ModalPopupExtender ID="ModalPopupExtender2" runat="server" TargetControlID="LinkButtonHidden" PopupControlID="Panel1" CancelControlID="Button4" />
</asp:Content>
