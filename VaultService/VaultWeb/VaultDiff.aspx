<%@ Page Language="C#" MasterPageFile="~/VaultWeb/VaultWebMaster.master" Inherits="VaultService.VaultWeb.VaultDiff" Title="Show Differences" AutoEventWireup="false" %>
<%@ Register TagPrefix="vs" TagName="FileDiff" Src="~/VaultWeb/FileDiff.ascx" %>
<asp:Content ID="ContentDiff" ContentPlaceHolderID="ContentPlaceHolderOnVaultWeb" runat="server">
	<vs:FileDiff ID="FileDiff1" runat="server" />
</asp:Content>
