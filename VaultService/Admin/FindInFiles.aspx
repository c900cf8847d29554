<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Admin.FindInFilesPage" Title="Find in Files" AutoEventWireup="false" %>
<asp:Content ID="ContentFindInFiles" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<vwl:CustomCaption ID="_vwlCC" runat="server" />
	<asp:RadioButtonList ID="_rbFindInFilesStatus" runat="server">
		<asp:ListItem Text="On: index the repository and keep the index up to date" Value="2" />
		<asp:ListItem Text="Suspend: keep the index, but stop updating it" Value="6" Enabled="false" />
		<asp:ListItem Text="Off" Value="0" />
	</asp:RadioButtonList>
	<asp:CheckBox ID="_chkPurgeData" runat="server" Text="When turning Find in Files off, purge the repository's index data" />
	<p id="_htmlReindexWarning" runat="server">Turning Find in Files on again after a purge re-indexes the whole repository, which may take a while.</p>
	<p><asp:Label ID="_lblFindInFileStatusMsgHeader" runat="server" Text="Last status message: " /><asp:Label ID="_lblFindInFileStatusMsg" runat="server" /></p>
	<asp:Button ID="_btnSave" runat="server" Text="Save" OnClick="_btnSave_Click" />
</asp:Content>
