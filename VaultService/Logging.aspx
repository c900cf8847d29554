<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Logging" Title="Logging" %>
<asp:Content ID="ContentLogging" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:MultiView ID="MultiViewLogging" runat="server" ActiveViewIndex="0">
		<asp:View ID="MultiViewLoggingView0" runat="server">
			<table>
				<tr><td>Path to log file:</td><td><asp:TextBox ID="TextBoxPathToLogFile" runat="server" /></td></tr>
				<tr><td>Log level:</td><td><asp:DropDownList ID="DropDownListLogLevel" runat="server"><asp:ListItem Text="Normal" Value="Normal" /><asp:ListItem Text="Debug" Value="Debug" /></asp:DropDownList></td></tr>
				<tr><td>Archive log:</td><td><asp:DropDownList ID="DropDownListArchivePeriod" runat="server" OnSelectedIndexChanged="DropDownListArchivePeriod_SelectedIndexChanged" AutoPostBack="true"><asp:ListItem Text="Never" Value="Never" /><asp:ListItem Text="Daily" Value="Daily" /><asp:ListItem Text="Weekly" Value="Weekly" /><asp:ListItem Text="Monthly" Value="Monthly" /></asp:DropDownList></td></tr>
				<tr><td colspan="2"><asp:CheckBox ID="CheckBoxUseReverseDNS" runat="server" Text="Use reverse DNS lookup" /></td></tr>
				<tr><td colspan="2"><asp:CheckBox ID="CheckBoxOverwriteOnStartup" runat="server" Text="Overwrite log on startup" /></td></tr>
			</table>
			<asp:Button ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
		</asp:View>
		<asp:View ID="MultiViewLoggingView1" runat="server">
			Saving these settings may end the users' sessions. Press OK to save them, or Cancel.
			<asp:Button ID="ButtonOK" runat="server" Text="OK" OnClick="ButtonOK_Click" />
			<asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_Click" />
		</asp:View>
	</asp:MultiView>
</asp:Content>
