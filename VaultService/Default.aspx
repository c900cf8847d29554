<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Default" Title="Server Home" %>
<asp:Content ID="ContentDefault" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<div id="RejectDiv" runat="server" visible="false">
		You do not have administrative rights on this server. <a href="VaultWeb/Login.aspx">Log in</a> as an administrator.
	</div>
</asp:Content>
