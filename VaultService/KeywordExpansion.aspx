<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.KeywordExpansion" Title="Keyword Expansion" %>
<%@ Register TagPrefix="vs" TagName="BatchApplyRepositorySetting" Src="~/BatchApplyRepositorySetting.ascx" %>
<asp:Content ID="ContentKeywordExpansion" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:MultiView ID="MultiViewKeywordExpansion" runat="server" ActiveViewIndex="0">
		<asp:View ID="ViewKeywordExpansion" runat="server">
			<vwl:CustomCaption ID="cckw" runat="server" />
			<table>
				<tr><td><asp:Label ID="LabelKeywordExpansionEnabled" runat="server" />
					<asp:Button ID="ButtonToggleKeywordExpansion" runat="server" OnClick="ButtonToggleKeywordExpansion_Click" /></td>
					<td id="tdApplyEnableKeywordExpansionSetting" runat="server" visible="false"><asp:Button ID="ButtonApplyEnableKeywordExpansionSetting" runat="server" Text="Apply to Repositories" OnClick="ButtonApplyEnableKeywordExpansionSetting_Click" /></td></tr>
				<tr id="trFileTypes" runat="server"><td>
					<asp:Panel ID="Panel1" runat="server">
						<vwl:CustomCaption ID="cc1" runat="server" Text="File types" />
						<asp:ObjectDataSource ID="ObjectDataSourceFileTypes" runat="server" TypeName="VaultWebLib.KeywordExpansionFileTypeData"
							SelectMethod="Select" UpdateMethod="Update" DeleteMethod="Delete" />
						<vwl:GridViewToujours ID="GridViewFileTypes" runat="server" DataSourceID="ObjectDataSourceFileTypes" DataKeyNames="FileExtension"
							AutoGenerateColumns="false" ShowFooter="true" EmptyDataText="No file types." OnRowUpdated="FileTypesChangedHandler" OnRowDeleted="FileTypesChangedHandler">
							<Columns>
								<asp:TemplateField HeaderText="File Extension">
									<ItemTemplate><%# Eval("FileExtension") %></ItemTemplate>
									<FooterTemplate><asp:TextBox ID="TextBoxFileExtension" runat="server" /></FooterTemplate>
								</asp:TemplateField>
								<asp:TemplateField HeaderText="Start of History Line">
									<ItemTemplate><%# Eval("CommentStart") %></ItemTemplate>
									<EditItemTemplate><asp:TextBox ID="TextBoxStartOfHistoryLine" runat="server" Text='<%# Bind("CommentStart") %>' /></EditItemTemplate>
									<FooterTemplate><asp:TextBox ID="TextBoxStartOfHistoryLine_Insert" runat="server" /></FooterTemplate>
								</asp:TemplateField>
								<asp:TemplateField HeaderText="End of History Line">
									<ItemTemplate><%# Eval("CommentEnd") %></ItemTemplate>
									<EditItemTemplate><asp:TextBox ID="TextBoxEndOfHistoryLine" runat="server" Text='<%# Bind("CommentEnd") %>' /></EditItemTemplate>
									<FooterTemplate><asp:TextBox ID="TextBoxEndOfHistoryLine_Insert" runat="server" /></FooterTemplate>
								</asp:TemplateField>
								<asp:TemplateField>
									<ItemTemplate>
										<asp:LinkButton ID="LinkButtonEdit" runat="server" CommandName="Edit" Text="Edit" />
										<asp:LinkButton ID="LinkButtonDelete" runat="server" CommandName="Delete" Text="Delete" />
									</ItemTemplate>
									<EditItemTemplate>
										<asp:LinkButton ID="LinkButtonUpdate" runat="server" CommandName="Update" Text="Update" />
										<asp:LinkButton ID="LinkButtonCancel" runat="server" CommandName="Cancel" Text="Cancel" />
									</EditItemTemplate>
									<FooterTemplate><asp:Button ID="ButtonInsert" runat="server" Text="Add" OnClick="ButtonInsert_Click" /></FooterTemplate>
								</asp:TemplateField>
							</Columns>
						</vwl:GridViewToujours>
					</asp:Panel>
					</td>
					<td id="tdApplyKeywordExpansionFileTypesSetting" runat="server" visible="false"><asp:Button ID="ButtonApplyKeywordExpansionFileTypesSetting" runat="server" Text="Apply to Repositories" OnClick="ButtonApplyKeywordExpansionFileTypesSetting_Click" /></td></tr>
			</table>
		</asp:View>
		<asp:View ID="ViewBatchApplySetting" runat="server">
			<vs:BatchApplyRepositorySetting ID="BatchApplyRepositorySetting0" runat="server" OnFinished="BatchApplyRepositorySetting0_Finished" />
		</asp:View>
	</asp:MultiView>
</asp:Content>
