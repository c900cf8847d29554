<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.BackupRestore" Title="Backup/Restore" %>
<asp:Content ID="ContentBackupRestore" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<div id="updateProgressDiv" style="display:none">Working...</div>
	<asp:Panel ID="PanelBackupInteractive" runat="server">
		Backup name: <asp:TextBox ID="TextBoxBackupFileName" runat="server" AutoPostBack="true" CausesValidation="true" OnTextChanged="TextBoxBackupFileName_TextChanged" />
		<asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="TextBoxBackupFileName"
			ValidationExpression="[A-Za-z0-9 ._\-]+" ErrorMessage="Backup names may hold only letters, digits, spaces, periods, underscores and dashes." />
		Description: <asp:TextBox ID="TextBoxDescription" runat="server" />
		<asp:Button ID="ButtonBackup" runat="server" Text="Back Up" Enabled="false" />
	</asp:Panel>
	<asp:Panel ID="message" runat="server" style="display:none">
		<asp:Label ID="LabelBackupWarning" runat="server" Text="Users cannot work with the server while the backup runs. Back up now?" />
		<asp:Button ID="ButtonBackupOK" runat="server" Text="OK" OnClick="ButtonBackupOK_Click" />
		<asp:Button ID="ButtonCancelBackup" runat="server" Text="Cancel" />
	</asp:Panel>
	<ajax:ModalPopupExtender ID="ModalPopupExtenderBackup" runat="server" TargetControlID="ButtonBackup" PopupControlID="message" CancelControlID="ButtonCancelBackup" />
	<ajax:AnimationExtender ID="AnimationExtender1" runat="server" TargetControlID="ButtonBackupOK">
		<Animations><OnClick><ScriptAction Script="onUpdating();" /></OnClick></Animations>
	</ajax:AnimationExtender>
	<asp:ObjectDataSource ID="ObjectDataSourceBackups" runat="server" TypeName="VaultWebLib.BackupData" SelectMethod="Select" SortParameterName="sortExpression" />
	<asp:GridView ID="GridViewBackups" runat="server" DataSourceID="ObjectDataSourceBackups" AutoGenerateColumns="false" AllowSorting="true"
		OnSorted="GridViewBackups_Sorted" OnRowCommand="GridViewBackups_RowCommand" OnSelectedIndexChanged="GridViewBackups_SelectedIndexChanged">
		<Columns>
			<asp:BoundField DataField="FileName" HeaderText="Name" SortExpression="FileName" />
			<asp:BoundField DataField="Description" HeaderText="Description" SortExpression="Description" />
			<asp:BoundField DataField="Date" HeaderText="Date" SortExpression="Date" />
			<asp:TemplateField>
				<ItemTemplate>
					<asp:LinkButton ID="LinkButtonRestore" runat="server" Text="Restore" CommandName="Restore" CommandArgument='<%# Eval("FileName") %>' />
					<ajax:ModalPopupExtender ID="LinkButtonRestore_ModalPopupExtender" runat="server" TargetControlID="LinkButtonRestore"
						PopupControlID="Panel2" CancelControlID="ButtonCancel2" />
				</ItemTemplate>
			</asp:TemplateField>
		</Columns>
	</asp:GridView>
	<asp:Panel ID="Panel2" runat="server" style="display:none">
		Restoring replaces the server's databases with the backup. Database administrator password:
		<asp:TextBox ID="TextBoxSAPassword" runat="server" TextMode="Password" />
		<asp:Button ID="ButtonOK2" runat="server" Text="Restore" OnClick="ButtonOK2_Click" />
		<asp:Button ID="ButtonCancel2" runat="server" Text="Cancel" />
	</asp:Panel>
	<ajax:AnimationExtender ID="AnimationExtender2" runat="server" TargetControlID="ButtonOK2">
		<Animations><OnClick><ScriptAction Script="onUpdating();" /></OnClick></Animations>
	</ajax:AnimationExtender>
</asp:Content>
