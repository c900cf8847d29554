<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.User" Title="User" %>
<asp:Content ID="ContentUser" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<vwl:CustomCaption ID="cc1" runat="server" Text="User Details" />
	<table>
		<tr><td>Full name:</td><td><asp:TextBox ID="TextBoxFullName" runat="server" /></td></tr>
		<tr><td>E-mail:</td><td><asp:TextBox ID="TextBoxEmail" runat="server" /></td></tr>
		<tr><td>Login:</td><td><asp:TextBox ID="TextBoxLogin" runat="server" /></td></tr>
		<tr><td>Status:</td><td><asp:DropDownList ID="DropDownListStatus" runat="server"><asp:ListItem Text="Active" Value="0" /><asp:ListItem Text="Inactive" Value="1" /></asp:DropDownList></td></tr>
		<tr><td>Authentication:</td><td><asp:DropDownList ID="DropDownListADDomain" runat="server"><asp:ListItem Text="(Vault authentication)" /><asp:ListItem Text="(Windows, no domain)" /></asp:DropDownList></td></tr>
	</table>
	<div id="UserTypeDiv" runat="server">User type:
		<asp:DropDownList ID="DropDownListUserType" runat="server"><asp:ListItem Text="Full client user" Value="0" /><asp:ListItem Text="Web-only user" Value="1" /><asp:ListItem Text="External user" Value="2" /></asp:DropDownList></div>
	<div id="divPasswordFields" runat="server">
		<table>
			<tr><td>Password:</td><td><asp:TextBox ID="TextBoxPassword1" runat="server" TextMode="Password" /></td></tr>
			<tr><td>Confirm password:</td><td><asp:TextBox ID="TextBoxPassword2" runat="server" TextMode="Password" /></td></tr>
		</table>
	</div>
	<asp:Button ID="ButtonTogglePasswordVisibility" runat="server" Text="Change Password" OnClick="ButtonTogglePasswordVisibility_Click" />
	<vwl:CustomCaption ID="cc2" runat="server" Text="Rights and Groups" />
	<table>
		<tr><td>Default rights:</td><td><asp:DropDownList ID="DropDownListDefaultSCCRights" runat="server"><asp:ListItem Text="No access" Value="0" /><asp:ListItem Text="Read" Value="1" /><asp:ListItem Text="Check out" Value="3" /><asp:ListItem Text="Check in" Value="7" /></asp:DropDownList></td></tr>
		<tr><td>Groups:</td><td>
			<asp:ListBox ID="ListBoxUnassigned" runat="server"></asp:ListBox>
			<asp:Button ID="ButtonArrowRight" runat="server" Text="&gt;" OnClick="ButtonArrowRight_Click" />
			<asp:Button ID="ButtonArrowLeft" runat="server" Text="&lt;" OnClick="ButtonArrowLeft_Click" />
			<asp:ListBox ID="ListBoxAssigned" runat="server"></asp:ListBox></td></tr>
	</table>
	<vwl:CustomCaption ID="cc3" runat="server" Text="Licenses" />
	<table><tr><td>Licenses available: <asp:Label ID="LabelFullLicenses" runat="server" /></td>
		<td id="trWebOnly" runat="server">Web-only licenses available: <asp:Label ID="LabelWebLicenses" runat="server" /></td></tr></table>
	<asp:Button ID="ButtonSubmit" runat="server" Text="Submit" OnClick="ButtonSubmit_Click" />
	<asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_OnClick" />
</asp:Content>
