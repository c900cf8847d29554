<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Obliterate" Title="Obliterate" %>
<%@ Register TagPrefix="vs" TagName="WebRepository" Src="~/UserControls/Repository.ascx" %>
<asp:Content ID="ContentObliterate" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
	<div id="updateProgressDiv" style="display:none">Working...</div>
	<table>
		<tr>
			<td valign="top"><vs:WebRepository ID="WebRepository1" runat="server" /></td>
			<td valign="top">
				<asp:ObjectDataSource ID="ObjectDataSourceDeletedFiles" runat="server" TypeName="VaultWebLib.DeletedItemData" SelectMethod="Select">
					<SelectParameters><asp:ControlParameter Name="path" ControlID="WebRepository1" PropertyName="SelectedPath" Type="String" /></SelectParameters>
				</asp:ObjectDataSource>
				<asp:ObjectDataSource ID="ObjectDataSourceItemsBeingObliterated" runat="server" TypeName="VaultWebLib.ItemBeingObliteratedData" SelectMethod="Select" />
				<vwl:GridViewToujours ID="GridViewDeletedItems" runat="server" DataSourceID="ObjectDataSourceDeletedFiles" AutoGenerateColumns="false" EmptyDataText="No deleted items in this folder.">
					<Columns>
						<asp:TemplateField>
							<HeaderTemplate>
								<asp:LinkButton ID="ButtonSelectAll" runat="server" Text="All" OnClick="ButtonSelectAll_Click" />
								<asp:LinkButton ID="ButtonSelectNone" runat="server" Text="None" OnClick="ButtonSelectNone_Click" />
							</HeaderTemplate>
							<ItemTemplate>
								<asp:CheckBox ID="CheckBoxRowSelected" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBoxRowSelected_CheckedChanged1" />
								<asp:HiddenField ID="HiddenFieldObjID" runat="server" Value='<%# Eval("ObjID") %>' />
								<asp:HiddenField ID="HiddenFieldPath" runat="server" Value='<%# Eval("FullPath") %>' />
								<asp:HiddenField ID="HiddenFieldDeletionID" runat="server" Value='<%# Eval("DeletionID") %>' />
							</ItemTemplate>
						</asp:TemplateField>
						<asp:BoundField DataField="Type" HtmlEncode="false" />
						<asp:BoundField DataField="Name" HeaderText="Name" />
						<asp:BoundField DataField="FullPath" HeaderText="Path" />
						<asp:BoundField DataField="Date" HeaderText="Deleted On" />
					</Columns>
				</vwl:GridViewToujours>
				<asp:Button ID="ButtonObliterate" runat="server" Text="Obliterate" OnClientClick="return false;" />
			</td>
		</tr>
	</table>
	<asp:Panel ID="PanelConfirmDelete" runat="server" style="display:none">
		<asp:Panel ID="Panel1" runat="server" />
		<asp:Button ID="ButtonOK" runat="server" Text="OK" OnClick="ButtonOK_Click" />
		<asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_Click" />
	</asp:Panel>
	<ajax:ModalPopupExtender ID="ButtonObliterate_ModalPopupExtender" runat="server" TargetControlID="ButtonObliterate" PopupControlID="PanelConfirmDelete" />
	<ajax:DynamicPopulateExtender ID="DynamicPopulateExtender1" runat="server" TargetControlID="Panel1" PopulateTriggerControlID="ButtonObliterate"
		ServiceMethod="GetItemsToObliterate" UpdatingCssClass="updating" ClearContentsDuringUpdate="true" />
	<ajax:DynamicPopulateExtender ID="DynamicPopulateExtenderObliterate" runat="server" TargetControlID="Panel1" PopulateTriggerControlID="ButtonOK"
		ServiceMethod="ObliterateItems" />
	<ajax:DynamicPopulateExtender ID="DynamicPopulateExtenderCacnel" runat="server" TargetControlID="Panel1" PopulateTriggerControlID="ButtonCancel"
		ServiceMethod="CancelObliterate" />
</asp:Content>
