<%@ Page Language="C#" MasterPageFile="~/SiteMaster.master" Inherits="VaultService.VaultWeb.Login" Title="Log In" ValidateRequest="false" %>
<asp:Content ID="ContentLogin" ContentPlaceHolderID="SectionMaster" runat="server">
	<vwl:CustomCaption ID="cc1" runat="server" />
		<p>Server: <asp:Label ID="LabelServer" runat="server" /></p>
		<p><asp:Label ID="LabelMessage" runat="server" /></p>
		<p>User name: <asp:TextBox ID="TextBoxLogin" runat="server" /></p>
		<p>Password: <asp:TextBox ID="TextBoxPassword" runat="server" TextMode="Password" /></p>
		<p><asp:CheckBox ID="CheckBox1" runat="server" Text="Remember me" /></p>
		<p>
			<asp:Button ID="ButtonLogin" runat="server" Text="Log In" OnClick="ButtonLogin_Click" />
			<asp:Button ID="ButtonLoginUsingAD" runat="server" Text="Log In with Windows account" OnClick="ButtonLoginUsingAD_Click" />
		</p>
		<asp:HyperLink ID="HyperLink1" runat="server" />
</asp:Content>
