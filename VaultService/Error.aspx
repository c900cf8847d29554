<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Error" Title="Error" %>
<asp:Content ID="ContentError" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:Label ID="LabelErrorMessage" runat="server" />
</asp:Content>
