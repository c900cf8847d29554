<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Users" Title="Users" %>
<asp:Content ID="ContentUsers" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<p>
		Licenses: <asp:Label ID="LabelTotalLicenses" runat="server" />
		<span id="spanTotalWebLicenses" runat="server">Web-only licenses: <asp:Label ID="LabelTotalWebLicenses" runat="server" /></span>
		Active users: <asp:Label ID="LabelNumActiveUsers" runat="server" />
		<span id="spanNumActiveWebUsers" runat="server">Active web-only users: <asp:Label ID="LabelNumActiveWebUsers" runat="server" /></span>
	</p>
	<vwl:HideInactiveUsersCheckbox ID="HideInactiveUsersCheckbox0" runat="server" />
	<asp:DropDownList ID="DropDownListGroupFilter" runat="server" AutoPostBack="true">
		<asp:ListItem Text="All users" Value="-1" />
	</asp:DropDownList>
	<asp:HyperLink ID="HLAdd" runat="server" NavigateUrl="~/User.aspx?add=1" Text="Add User" />
	<asp:HyperLink ID="HLCopy" runat="server" NavigateUrl="~/Admin/CopyRights.aspx" Text="Copy User Rights" />
	<asp:ObjectDataSource ID="ObjectDataSourceUsers" runat="server" TypeName="VaultWebLib.UserData" SelectMethod="Select" SortParameterName="sortExpression">
		<SelectParameters>
			<asp:ControlParameter Name="hideInactiveUsers" ControlID="HideInactiveUsersCheckbox0" PropertyName="Checked" Type="Boolean" />
			<asp:ControlParameter Name="groupFilterID" ControlID="DropDownListGroupFilter" PropertyName="SelectedValue" Type="String" />
		</SelectParameters>
	</asp:ObjectDataSource>
	<asp:GridView ID="GridViewUsers" runat="server" DataSourceID="ObjectDataSourceUsers" AutoGenerateColumns="false" AllowSorting="true"
		OnSorted="GridViewUsers_Sorted">
		<Columns>
			<asp:HyperLinkField DataTextField="Login" HeaderText="Login" SortExpression="Login" DataNavigateUrlFields="ID" DataNavigateUrlFormatString="User.aspx?uid={0}" />
			<asp:BoundField DataField="Name" HeaderText="Name" SortExpression="Name" />
			<asp:BoundField DataField="Email" HeaderText="E-mail" SortExpression="Email" />
			<asp:BoundField DataField="DefaultRights" HeaderText="Default Rights" SortExpression="DefaultRights" />
			<asp:BoundField DataField="Status" HeaderText="Status" SortExpression="Status" />
			<asp:HyperLinkField Text="Access Rights" DataNavigateUrlFields="ID" DataNavigateUrlFormatString="~/Admin/UserAccessRights.aspx?uid={0}" />
		</Columns>
	</asp:GridView>
</asp:Content>
