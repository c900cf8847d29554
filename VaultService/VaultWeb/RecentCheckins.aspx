<%@ Page Language="C#" MasterPageFile="~/VaultWeb/VaultWebMaster.master" Inherits="VaultService.VaultWeb.RecentCheckins" Title="Recent Checkins" AutoEventWireup="false" %>
<%@ Register TagPrefix="vs" TagName="RecentCheckinsGrid" Src="~/VaultWeb/RecentCheckinsGrid.ascx" %>
<asp:Content ID="ContentRecentCheckins" ContentPlaceHolderID="ContentPlaceHolderOnVaultWeb" runat="server">
	<vs:RecentCheckinsGrid ID="RecentCheckinsGrid1" runat="server" />
</asp:Content>
