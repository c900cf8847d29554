<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.AdvancedSettings" Title="Advanced Settings" %>
<asp:Content ID="ContentAdvancedSettings" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:TextBox ID="TextBoxWorkingDirectory" runat="server" />
	<asp:TextBox ID="TextBoxSessionTimeout" runat="server" />
	<asp:TextBox ID="TextBoxIISFileUploadLimit" runat="server" />
	<asp:TextBox ID="TextBoxLoginDelayThreshold" runat="server" />
	<asp:TextBox ID="TextBoxLoginDelayTimeout" runat="server" />
	<asp:TextBox ID="TextBoxActiveDirectoryDomains" runat="server" />
	<asp:TextBox ID="TextBoxDatabaseBufferSize" runat="server" />
	<asp:Button ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
	<asp:Button ID="ButtonOK" runat="server" Text="OK" OnClick="ButtonOK_Click" />
	<asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_Click" />
	<asp:MultiView ID="MultiViewAdvancedSettings" runat="server" ActiveViewIndex="0"><asp:View ID="ViewAdvancedSettings" runat="server" /><asp:View ID="ViewSessionsWarning" runat="server">Saving these settings may end the users' sessions. Press OK to save them, or Cancel.</asp:View></asp:MultiView>
</asp:Content>
