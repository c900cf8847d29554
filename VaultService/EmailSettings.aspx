<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.EmailSettings" Title="E-mail Settings" %>
<asp:Content ID="ContentEmailSettings" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<p>SMTP server: <asp:TextBox ID="TextBoxSMTPServer" runat="server" /> Port: <asp:TextBox ID="TextBoxSMTPPort" runat="server" />
		<asp:CheckBox ID="CheckBoxUseSSL" runat="server" Text="Use SSL" /></p>
	<p>User: <asp:TextBox ID="TextBoxSMTPAuthUser" runat="server" /> Password: <asp:TextBox ID="TextBoxSMTPPassword" runat="server" TextMode="Password" /></p>
	<p>From address: <asp:TextBox ID="TextBoxFromAddress" runat="server" /></p>
	<p>Server URL: <asp:TextBox ID="TextBoxServerURL" runat="server" /></p>
	<p>Digest send time: <asp:TextBox ID="TextBoxDigestSendTime" runat="server" /></p>
	<asp:Button ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
	<asp:LinkButton ID="LinkButtonOpenTestEmail" runat="server" Text="Send a test e-mail" />
	<asp:Panel ID="PanelTestEmail" runat="server">
		Send to: <asp:TextBox ID="TestEmailAddress" runat="server" />
		<asp:Button ID="ButtonSendTestEmail" runat="server" Text="Send" OnClick="ButtonSendTestEmail_Click" />
		<asp:Button ID="ButtonCancelTestEmail" runat="server" Text="Cancel" />
	</asp:Panel>
	<ajax:ModalPopupExtender ID="PanelTestEmail_ModalPopupExtender" runat="server" TargetControlID="LinkButtonOpenTestEmail"
		PopupControlID="PanelTestEmail" CancelControlID="ButtonCancelTestEmail" />
	<ajax:AnimationExtender ID="AnimationExtender2" runat="server" TargetControlID="LinkButtonOpenTestEmail" />
</asp:Content>
