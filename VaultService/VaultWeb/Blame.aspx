<%@ Page Language="C#" MasterPageFile="~/VaultWeb/VaultWebMaster.master" Inherits="VaultService.VaultWeb.Blame" Title="Blame" AutoEventWireup="false" %>
<%@ Register TagPrefix="vs" TagName="BlameControl" Src="~/VaultWeb/BlameControl.ascx" %>
<asp:Content ID="ContentBlame" ContentPlaceHolderID="ContentPlaceHolderOnVaultWeb" runat="server">
	<vs:BlameControl ID="BlameControl1" runat="server" />
</asp:Content>
