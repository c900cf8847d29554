<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.User" Title="User" %>
<asp:Content ID="ContentUser" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<vwl:CustomCaption ID="cc1" runat="server" />
	<asp:TextBox ID="TextBoxFullName" runat="server" />
	<asp:TextBox ID="TextBoxEmail" runat="server" />
	<asp:TextBox ID="TextBoxLogin" runat="server" />
	<asp:DropDownList ID="DropDownListStatus" runat="server"><asp:ListItem Text="Active" Value="0" /><asp:ListItem Text="Inactive" Value="1" /></asp:DropDownList>
	<asp:DropDownList ID="DropDownListADDomain" runat="server"><asp:ListItem Text="(Vault authentication)" Value="" /><asp:ListItem Text="(Windows, no domain)" Value="" /></asp:DropDownList>
	<div id="UserTypeDiv" runat="server"></div>
	<asp:DropDownList ID="DropDownListUserType" runat="server"><asp:ListItem Text="Full client user" Value="0" /><asp:ListItem Text="Web-only user" Value="1" /><asp:ListItem Text="External user" Value="2" /></asp:DropDownList>
	<div id="divPasswordFields" runat="server"></div>
	<asp:TextBox ID="TextBoxPassword1" runat="server" />
	<asp:TextBox ID="TextBoxPassword2" runat="server" />
	<asp:Button ID="ButtonTogglePasswordVisibility" runat="server" Text="TogglePasswordVisibility" OnClick="ButtonTogglePasswordVisibility_Click" />
	<vwl:CustomCaption ID="cc2" runat="server" />
	<asp:DropDownList ID="DropDownListDefaultSCCRights" runat="server"><asp:ListItem Text="No access" Value="0" /><asp:ListItem Text="Read" Value="1" /><asp:ListItem Text="Check out" Value="3" /><asp:ListItem Text="Check in" Value="7" /></asp:DropDownList>
	<asp:ListBox ID="ListBoxUnassigned" runat="server"></asp:ListBox>
	<asp:Button ID="ButtonArrowRight" runat="server" Text="ArrowRight" OnClick="ButtonArrowRight_Click" />
	<asp:Button ID="ButtonArrowLeft" runat="server" Text="ArrowLeft" OnClick="ButtonArrowLeft_Click" />
	<asp:ListBox ID="ListBoxAssigned" runat="server"></asp:ListBox>
	<vwl:CustomCaption ID="cc3" runat="server" />
	<asp:Label ID="LabelFullLicenses" runat="server" />
	<table><tr><td id="trWebOnly" runat="server"></td></tr></table>
	<asp:Label ID="LabelWebLicenses" runat="server" />
	<asp:Button ID="ButtonSubmit" runat="server" Text="Submit" OnClick="ButtonSubmit_Click" />
	<asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_OnClick" />
</asp:Content>
