<%@ Page Language="C#" MasterPageFile="~/VaultWeb/VaultWebMaster.master" Inherits="VaultService.VaultWeb.VaultHistory" Title="History" AutoEventWireup="false" %>
<%@ Register TagPrefix="vs" TagName="HistoryGrid" Src="~/VaultWeb/HistoryGrid.ascx" %>
<asp:Content ID="ContentHistory" ContentPlaceHolderID="ContentPlaceHolderOnVaultWeb" runat="server">
	<vs:HistoryGrid ID="HistoryGrid1" runat="server" />
</asp:Content>
