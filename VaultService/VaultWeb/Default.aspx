<%@ Page Language="C#" MasterPageFile="~/VaultWeb/VaultWebMaster.master" Inherits="VaultService.VaultWeb.ShowFolder" Title="Browse Repository" AutoEventWireup="false" %>
<%@ Register TagPrefix="vs" TagName="RepExplorer" Src="~/UserControls/RepExplorer.ascx" %>
<%@ Register TagPrefix="vs" TagName="UpGoButton" Src="~/UserControls/UpGoButton.ascx" %>
<%@ Register TagPrefix="vs" TagName="WebMenu" Src="~/VaultWeb/WebMenu.ascx" %>
<%@ Register TagPrefix="vs" TagName="ShowFolderGrid" Src="~/VaultWeb/ShowFolderGrid.ascx" %>
<asp:Content ID="ContentShowFolder" ContentPlaceHolderID="ContentPlaceHolderOnVaultWeb" runat="server">
	<asp:Label ID="LabelError" runat="server" Visible="false" />
	<vs:UpGoButton ID="UpGoButton1" runat="server" />
	<vs:WebMenu ID="WebMenu1" runat="server" />
	<vs:RepExplorer ID="RepExplorer2" runat="server" Visible="false" />
	<asp:Button ID="ButtonDo" runat="server" Text="OK" Visible="false" />
	<vs:ShowFolderGrid ID="ShowFolderGrid1" runat="server" />
</asp:Content>
