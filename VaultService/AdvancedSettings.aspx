<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.AdvancedSettings" Title="Advanced Settings" %>
<asp:Content ID="ContentAdvancedSettings" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:MultiView ID="MultiViewAdvancedSettings" runat="server" ActiveViewIndex="0">
		<asp:View ID="ViewAdvancedSettings" runat="server">
			<table>
				<tr><td>Working directory:</td><td><asp:TextBox ID="TextBoxWorkingDirectory" runat="server" /></td></tr>
				<tr><td>Session timeout (minutes):</td><td><asp:TextBox ID="TextBoxSessionTimeout" runat="server" /></td></tr>
				<tr><td>IIS file upload limit (KB):</td><td><asp:TextBox ID="TextBoxIISFileUploadLimit" runat="server" /></td></tr>
				<tr><td>Login delay threshold (failed logins):</td><td><asp:TextBox ID="TextBoxLoginDelayThreshold" runat="server" /></td></tr>
				<tr><td>Login delay timeout (seconds):</td><td><asp:TextBox ID="TextBoxLoginDelayTimeout" runat="server" /></td></tr>
				<tr><td>Active Directory domains (separated by ;):</td><td><asp:TextBox ID="TextBoxActiveDirectoryDomains" runat="server" /></td></tr>
				<tr><td>Database buffer size (KB):</td><td><asp:TextBox ID="TextBoxDatabaseBufferSize" runat="server" /></td></tr>
			</table>
			<asp:Button ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
		</asp:View>
		<asp:View ID="ViewSessionsWarning" runat="server">
			Saving these settings may end the users' sessions. Press OK to save them, or Cancel.
			<asp:Button ID="ButtonOK" runat="server" Text="OK" OnClick="ButtonOK_Click" />
			<asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_Click" />
		</asp:View>
	</asp:MultiView>
</asp:Content>
