<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Admin.CopyRights" Title="Copy Rights" %>
<asp:Content ID="ContentCopyRights" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:MultiView ID="MultiViewCopyRights" runat="server" ActiveViewIndex="0">
		<asp:View ID="ViewCopyRights" runat="server">
			<ul><li>Repository and folder rights</li><li id="liItemTrackingProjectAccess" runat="server">Item tracking project access</li></ul>
			From: <asp:DropDownList ID="DropDownListFrom" runat="server"><asp:ListItem Text="(choose a user)" Value="" /></asp:DropDownList>
			To: <asp:DropDownList ID="DropDownListTo" runat="server"><asp:ListItem Text="(choose a user)" Value="" /></asp:DropDownList>
			<asp:Button ID="ButtonOK" runat="server" Text="OK" OnClick="ButtonOK_Click" />
			<asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_Click" />
		</asp:View>
		<asp:View ID="ViewConfirmCopyRights" runat="server">
			Copy the rights of <asp:Label ID="LabelFrom" runat="server" /> to <asp:Label ID="LabelTo" runat="server" />?
			<asp:Button ID="ButtonOK2" runat="server" Text="OK" OnClick="ButtonOK2_Click" />
			<asp:Button ID="ButtonCancel2" runat="server" Text="Cancel" OnClick="ButtonCancel2_Click" />
		</asp:View>
	</asp:MultiView>
</asp:Content>
