<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.RepositoryStats" Title="Repository Statistics" %>
<asp:Content ID="ContentRepositoryStats" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<vwl:CustomCaption ID="cc1" runat="server" />
	<asp:Label ID="LabelRevisions" runat="server" />
	<asp:Label ID="LabelFolders" runat="server" />
	<asp:Label ID="LabelFiles" runat="server" />
	<asp:Label ID="LabelTreeSize" runat="server" />
	<asp:Label ID="LabelDiskSpaceNeeded" runat="server" />
	<asp:Label ID="LabelDatabaseSize" runat="server" />
	<asp:MultiView ID="MultiViewRepository" runat="server" ActiveViewIndex="0"><asp:View ID="ViewRepository" runat="server" /></asp:MultiView>
</asp:Content>
