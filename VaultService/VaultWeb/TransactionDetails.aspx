<%@ Page Language="C#" MasterPageFile="~/VaultWeb/VaultWebMaster.master" Inherits="VaultService.VaultWeb.VaultTransactionDetails" Title="Transaction details" AutoEventWireup="false" %>
<%@ Register TagPrefix="vs" TagName="HistoryDetailsGrid" Src="~/VaultWeb/HistoryDetailsGrid.ascx" %>
<asp:Content ID="ContentTransactionDetails" ContentPlaceHolderID="ContentPlaceHolderOnVaultWeb" runat="server">
	<vs:HistoryDetailsGrid ID="HistoryDetailsGrid1" runat="server" />
</asp:Content>
