<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.FileTypes" Title="File Types" %>
<%@ Register TagPrefix="vs" TagName="BatchApplyRepositorySetting" Src="~/BatchApplyRepositorySetting.ascx" %>
<asp:Content ID="ContentFileTypes" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:MultiView ID="MultiViewFileTypes" runat="server" ActiveViewIndex="0">
		<asp:View ID="ViewFileTypes" runat="server">
			<table>
				<tr><td>Mergeable files:</td><td><asp:TextBox ID="TextBoxMergeableFiles" runat="server" TextMode="MultiLine" /></td>
					<td id="tdApplyMergeableFilesSetting" runat="server" visible="false"><asp:Button ID="ButtonApplyMergeableFilesSetting" runat="server" Text="Apply to Repositories" OnClick="ButtonApplyMergeableFilesSetting_Click" /></td></tr>
				<tr><td>File exclusions:</td><td><asp:TextBox ID="TextBoxFileExclusions" runat="server" TextMode="MultiLine" /></td>
					<td id="tdApplyFileExclusionsSetting" runat="server" visible="false"><asp:Button ID="ButtonApplyFileExclusionsSetting" runat="server" Text="Apply to Repositories" OnClick="ButtonApplyFileExclusionsSetting_Click" /></td></tr>
				<tr><td>Folder exclusions:</td><td><asp:TextBox ID="TextBoxFolderExclusions" runat="server" TextMode="MultiLine" /></td>
					<td id="tdApplyFolderExclusionsSetting" runat="server" visible="false"><asp:Button ID="ButtonApplyFolderExclusionsSetting" runat="server" Text="Apply to Repositories" OnClick="ButtonApplyFolderExclusionsSetting_Click" /></td></tr>
				<tr><td>End of line conversion:</td><td><asp:DropDownList ID="DropDownListEOLConversion" runat="server" /></td>
					<td id="tdApplyEOLConversionSetting" runat="server" visible="false"><asp:Button ID="ButtonApplyEOLConversionSetting" runat="server" Text="Apply to Repositories" OnClick="ButtonApplyEOLConversionSetting_Click" /></td></tr>
				<tr><td></td><td><asp:Button ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" /></td>
					<td id="tdBlankColumnInRowSave" runat="server" visible="false"></td></tr>
			</table>
		</asp:View>
		<asp:View ID="ViewBatchApplySetting" runat="server">
			<vs:BatchApplyRepositorySetting ID="BatchApplyRepositorySetting0" runat="server" OnFinished="BatchApplyRepositorySetting0_Finished" />
		</asp:View>
	</asp:MultiView>
</asp:Content>
