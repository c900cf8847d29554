<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.RepositoryStats" Title="Repository Statistics" %>
<asp:Content ID="ContentRepositoryStats" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<vwl:CustomCaption ID="cc1" runat="server" />
	<table>
		<tr><td>Revisions:</td><td><asp:Label ID="LabelRevisions" runat="server" /></td></tr>
		<tr><td>Folders:</td><td><asp:Label ID="LabelFolders" runat="server" /></td></tr>
		<tr><td>Files:</td><td><asp:Label ID="LabelFiles" runat="server" /></td></tr>
		<tr><td>Tree size:</td><td><asp:Label ID="LabelTreeSize" runat="server" /></td></tr>
		<tr><td>Disk space needed:</td><td><asp:Label ID="LabelDiskSpaceNeeded" runat="server" /></td></tr>
		<tr><td>Database size:</td><td><asp:Label ID="LabelDatabaseSize" runat="server" /></td></tr>
	</table>
	<asp:MultiView ID="MultiViewRepository" runat="server" ActiveViewIndex="0"><asp:View ID="ViewRepository" runat="server" /></asp:MultiView>
</asp:Content>
