<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.FolderSecurity" Title="Folder Security" %>
<%@ Register TagPrefix="vs" TagName="WebRepository" Src="~/UserControls/Repository.ascx" %>
<asp:Content ID="ContentFolderSecurity" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<table id="tableSecurity" runat="server">
		<tr>
			<td valign="top"><vs:WebRepository ID="WebRepository1" runat="server" /></td>
			<td valign="top">
				<asp:ObjectDataSource ID="ObjectDataSourceGroups" runat="server" TypeName="VaultWebLib.FolderRightsAssignmentData"
					SelectMethod="Select_Groups" DeleteMethod="Delete_Groups">
					<SelectParameters><asp:ControlParameter Name="path" ControlID="WebRepository1" PropertyName="SelectedPath" Type="String" /></SelectParameters>
					<DeleteParameters><asp:ControlParameter Name="path" ControlID="WebRepository1" PropertyName="SelectedPath" Type="String" /></DeleteParameters>
				</asp:ObjectDataSource>
				<vwl:GridViewToujours ID="GridViewGroups" runat="server" DataSourceID="ObjectDataSourceGroups" DataKeyNames="ID" AutoGenerateColumns="false" EmptyDataText="No groups are assigned."
					OnDataBound="GridViewGroups_DataBound">
					<Columns>
						<asp:TemplateField HeaderText="Group"><ItemTemplate><%# Eval("Name") %></ItemTemplate></asp:TemplateField>
						<asp:TemplateField HeaderText="Rights"><ItemTemplate><%# Eval("Rights") %></ItemTemplate></asp:TemplateField>
						<asp:TemplateField HeaderText="Inherited From"><ItemTemplate><%# Eval("InheritedFrom") %></ItemTemplate></asp:TemplateField>
						<asp:TemplateField>
							<ItemTemplate><asp:LinkButton ID="LinkButtonDelete" runat="server" CommandName="Delete" Text="Remove" Visible='<%# Eval("IsDeletable") %>' /></ItemTemplate>
						</asp:TemplateField>
					</Columns>
				</vwl:GridViewToujours>
				<table id="tablefooter" runat="server">
					<tr>
						<td><asp:DropDownList ID="DropDownListGroups" runat="server" /></td>
						<td><asp:DropDownList ID="DropDownListRights" runat="server">
							<asp:ListItem Text="(none)" Value="" /><asp:ListItem Text="R" /><asp:ListItem Text="RC" /><asp:ListItem Text="RCA" Selected="True" />
						</asp:DropDownList></td>
						<td><asp:Button ID="ButtonInsert" runat="server" Text="Add" OnClick="ButtonInsert_Click" /></td>
					</tr>
				</table>
				<vwl:HideInactiveUsersCheckbox ID="HideInactiveUsersCheckbox0" runat="server" />
				<asp:CheckBox ID="CheckBoxHideUsersWithoutRepAccess" runat="server" Text="Hide users without repository access" Checked="true"
					AutoPostBack="true" OnCheckedChanged="CheckBoxHideUsersWithoutRepAccess_CheckedChanged" />
				<asp:ObjectDataSource ID="ObjectDataSourceUsers3" runat="server" TypeName="VaultWebLib.FolderRightsAssignmentData"
					SelectMethod="Select_Users" UpdateMethod="Update_Users" DeleteMethod="Delete_Users">
					<SelectParameters>
						<asp:ControlParameter Name="path" ControlID="WebRepository1" PropertyName="SelectedPath" Type="String" />
						<asp:ControlParameter Name="hideInactive" ControlID="HideInactiveUsersCheckbox0" PropertyName="Checked" Type="Boolean" />
						<asp:ControlParameter Name="hideOutsiders" ControlID="CheckBoxHideUsersWithoutRepAccess" PropertyName="Checked" Type="Boolean" />
					</SelectParameters>
					<UpdateParameters><asp:ControlParameter Name="path" ControlID="WebRepository1" PropertyName="SelectedPath" Type="String" /></UpdateParameters>
					<DeleteParameters><asp:ControlParameter Name="path" ControlID="WebRepository1" PropertyName="SelectedPath" Type="String" /></DeleteParameters>
				</asp:ObjectDataSource>
				<asp:GridView ID="GridViewUsers" runat="server" DataSourceID="ObjectDataSourceUsers3" DataKeyNames="ID" AutoGenerateColumns="false">
					<Columns>
						<asp:TemplateField HeaderText="User"><ItemTemplate><%# Eval("Name") %></ItemTemplate></asp:TemplateField>
						<asp:TemplateField HeaderText="Rights">
							<ItemTemplate><%# Eval("Rights") %></ItemTemplate>
							<EditItemTemplate>
								<asp:DropDownList ID="DropDownListUserRights" runat="server" SelectedValue='<%# Bind("Rights") %>'>
									<asp:ListItem Text="(none)" /><asp:ListItem Text="R" /><asp:ListItem Text="RC" /><asp:ListItem Text="RCA" />
								</asp:DropDownList>
							</EditItemTemplate>
						</asp:TemplateField>
						<asp:TemplateField HeaderText="Inherited From"><ItemTemplate><%# Eval("InheritedFrom") %></ItemTemplate></asp:TemplateField>
						<asp:TemplateField>
							<ItemTemplate>
								<asp:LinkButton ID="LinkButtonEdit" runat="server" CommandName="Edit" Text="Edit" />
								<asp:LinkButton ID="LinkButtonDelete" runat="server" CommandName="Delete" Text="Remove" Visible='<%# Eval("IsDeletable") %>' />
							</ItemTemplate>
							<EditItemTemplate>
								<asp:LinkButton ID="LinkButtonUpdate" runat="server" CommandName="Update" Text="Update" />
								<asp:LinkButton ID="LinkButtonCancel" runat="server" CommandName="Cancel" Text="Cancel" />
							</EditItemTemplate>
						</asp:TemplateField>
					</Columns>
				</asp:GridView>
			</td>
		</tr>
	</table>
	<div id="nosecurity" runat="server" visible="false">
		Folder security is not enabled for this repository.
		<asp:Button ID="ButtonGoToRepositoryPage" runat="server" Text="Repository Settings" OnClick="ButtonGoToRepositoryPage_Click" />
	</div>
</asp:Content>
