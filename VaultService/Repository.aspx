<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Repository" Title="Repository" %>
<%@ Register TagPrefix="vs" TagName="BatchApplyRepositorySetting" Src="~/BatchApplyRepositorySetting.ascx" %>
<%@ Register TagPrefix="vs" TagName="BatchApplyFindInFiles" Src="~/UserControls/BatchApplyFindInFiles.ascx" %>
<asp:Content ID="ContentRepository" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:MultiView ID="MultiViewRepository" runat="server" ActiveViewIndex="0">
		<asp:View ID="ViewRepository" runat="server">
			<asp:Panel ID="Panel1" runat="server">
				<vwl:CustomCaption ID="cc1" runat="server" Text="Repository settings" />
				<table>
					<tr id="trRepositoryName" runat="server"><td>Name:</td><td><asp:TextBox ID="TextBoxRepositoryName" runat="server" /></td></tr>
					<tr><td colspan="2"><asp:CheckBox ID="CheckBoxRequireExclusiveLocks" runat="server" Text="Require exclusive locks" /></td>
						<td id="tdApplyExclusiveLocksSetting" runat="server" visible="false"><asp:Button ID="ButtonApplyExclusiveLocksSetting" runat="server" Text="Apply to Repositories" OnClick="ButtonApplyExclusiveLocksSetting_Click" /></td></tr>
					<tr><td colspan="2"><asp:CheckBox ID="CheckBoxRequireCheckInComments" runat="server" Text="Require check in comments" /></td>
						<td id="tdApplyRequireCheckInCommentsSetting" runat="server" visible="false"><asp:Button ID="ButtonApplyRequireCheckInCommentsSetting" runat="server" Text="Apply to Repositories" OnClick="ButtonApplyRequireCheckInCommentsSetting_Click" /></td></tr>
					<tr id="trFindInFiles" runat="server"><td colspan="2"><asp:CheckBox ID="CheckBoxFindInFiles" runat="server" Text="Enable find in files" /></td>
						<td id="tdApplyFindInFilesSetting" runat="server" visible="false"><asp:Button ID="ButtonApplyFindInFilesSetting" runat="server" Text="Apply to Repositories" OnClick="ButtonApplyFindInFilesSetting_Click" /></td></tr>
					<tr id="trBugTrackingApplication" runat="server"><td>Work item tracking:</td>
						<td><asp:DropDownList ID="DropDownListBugTrackingApplication" runat="server" AutoPostBack="true">
							<asp:ListItem Text="None" Value="0" /><asp:ListItem Text="FogBugz" Value="1" /></asp:DropDownList>
							URL: <asp:TextBox ID="TextBoxBugTrackingIntegrationURL" runat="server" /></td>
						<td id="tdApplyBugTrackingApplicationSettings" runat="server" visible="false"><asp:Button ID="ButtonApplyBugTrackingApplicationSetting" runat="server" Text="Apply to Repositories" OnClick="ButtonApplyBugTrackingApplicationSetting_Click" /></td></tr>
					<tr id="trFogBugzTrialID" runat="server"><td>FogBugz trial ID:</td><td><asp:TextBox ID="TextBoxFogBugzTrialID" runat="server" /></td>
						<td id="tdApplyFogBugzTrialIDSetting" runat="server" visible="false"><asp:Button ID="ButtonApplyFogBugzTrialIDSetting" runat="server" Text="Apply to Repositories" OnClick="ButtonApplyFogBugzTrialIDSetting_Click" /></td></tr>
					<tr><td colspan="2"><asp:CheckBox ID="CheckBoxRequireBugIDForCheckins" runat="server" Text="Require a work item for check ins" /></td>
						<td id="tdApplyRequireBugIDForCheckinsSetting" runat="server" visible="false"><asp:Button ID="ButtonApplyRequireBugIDForCheckinsSetting" runat="server" Text="Apply to Repositories" OnClick="ButtonApplyRequireBugIDForCheckinsSetting_Click" /></td></tr>
					<tr id="trEnableFolderSecurity" runat="server"><td colspan="2"><asp:CheckBox ID="CheckBoxEnableFolderSecurity" runat="server" Text="Enable folder security" /></td></tr>
					<tr><td colspan="2"><asp:Button ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" /></td>
						<td id="tdBlankColumnInRowSave" runat="server" visible="false"></td></tr>
				</table>
			</asp:Panel>
		</asp:View>
		<asp:View ID="ViewBatchApplySetting" runat="server">
			<vs:BatchApplyRepositorySetting ID="BatchApplyRepositorySetting" runat="server" OnFinished="BatchApplyRepositorySetting_Finished" />
		</asp:View>
		<asp:View ID="ViewErrorAddingRepository" runat="server">
			<asp:Label ID="LabelErrorAddingRepositoryMessage" runat="server" />
			<asp:Button ID="ButtonOK" runat="server" Text="OK" OnClick="ButtonOK_Click" />
		</asp:View>
		<asp:View ID="ViewFindInFiles" runat="server">
			<vs:BatchApplyFindInFiles ID="_baFindInFiles" runat="server" OnFindInFilesButton_Click="ApplyFindInFilesSettingButtonClick" />
		</asp:View>
	</asp:MultiView>
</asp:Content>
