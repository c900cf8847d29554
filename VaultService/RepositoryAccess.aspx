<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.RepositoryAccess" Title="Repository Access" %>
<%@ Register TagPrefix="vs" TagName="BatchApplyRepositorySetting" Src="~/BatchApplyRepositorySetting.ascx" %>
<asp:Content ID="ContentRepositoryAccess" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:MultiView ID="MultiViewRepositoryAccess" runat="server" ActiveViewIndex="0">
		<asp:View ID="ViewRepositoryAcess" runat="server">
			<vwl:CustomCaption ID="cc1" runat="server" Text="Default rights for all users" />
			<table>
				<tr id="trDefaultAccess" runat="server"><td><asp:Label ID="LabelDefaultAccess" runat="server" /></td>
					<td><asp:LinkButton ID="ButtonEditDefaultAccess" runat="server" Text="Edit" OnClick="ButtonEditDefaultAccess_Click" /></td>
					<td id="tdApplyDefaultAccessSetting" runat="server" visible="false"><asp:Button ID="ButtonApplyDefaultAccessSetting" runat="server" Text="Apply to Repositories" OnClick="ButtonApplyDefaultAccessSetting_Click" /></td></tr>
				<tr id="trEditDefaultAccess" runat="server" visible="false"><td>
					<asp:DropDownList ID="DropDownListDefaultAccess" runat="server"><asp:ListItem Text="No Access" /><asp:ListItem Text="Access" /></asp:DropDownList></td>
					<td><asp:LinkButton ID="ButtonSaveDefaultAccess" runat="server" Text="Save" OnClick="ButtonSaveDefaultAccess_Click" />
					<asp:LinkButton ID="ButtonCancelEditDefaultAccess" runat="server" Text="Cancel" OnClick="ButtonCancelEditDefaultAccess_Click" /></td></tr>
			</table>
			<div id="divGroupsAndUsers" runat="server">
				<vwl:CustomCaption ID="cc2" runat="server" Text="Groups" />
				<asp:ObjectDataSource ID="ObjectDataSourceGroups" runat="server" TypeName="VaultWebLib.RepositoryAccessForGroupData"
					SelectMethod="Select" UpdateMethod="Update" DeleteMethod="Delete" />
				<vwl:GridViewToujours ID="GridViewGroups" runat="server" DataSourceID="ObjectDataSourceGroups" DataKeyNames="GroupID" AutoGenerateColumns="false" EmptyDataText="No groups are assigned."
					ShowFooter="true" OnDataBound="GridViewGroups_DataBound" OnRowDeleted="GridViewGroups_RowDeleted">
					<Columns>
						<asp:TemplateField HeaderText="Group">
							<ItemTemplate><%# Eval("Name") %></ItemTemplate>
							<FooterTemplate><asp:DropDownList ID="DropDownListGroups" runat="server" /></FooterTemplate>
						</asp:TemplateField>
						<asp:TemplateField HeaderText="Rights">
							<ItemTemplate><%# Eval("Rights") %></ItemTemplate>
							<EditItemTemplate>
								<asp:DropDownList ID="DropDownListRights" runat="server" SelectedValue='<%# Bind("Rights") %>'>
									<asp:ListItem Text="No Access" /><asp:ListItem Text="Access" /><asp:ListItem Text="Full Admin" />
								</asp:DropDownList>
							</EditItemTemplate>
							<FooterTemplate>
								<asp:DropDownList ID="DropDownListNewGroupAssignmentRights" runat="server">
									<asp:ListItem Text="No Access" /><asp:ListItem Text="Access" Selected="True" /><asp:ListItem Text="Full Admin" />
								</asp:DropDownList>
							</FooterTemplate>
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
				<vwl:CustomCaption ID="cc3" runat="server" Text="Users" />
				<vwl:HideInactiveUsersCheckbox ID="HideInactiveUsersCheckbox0" runat="server" />
				<asp:ObjectDataSource ID="ObjectDataSourceUsers" runat="server" TypeName="VaultWebLib.RepositoryAccessForUserData"
					SelectMethod="Select" UpdateMethod="Update" DeleteMethod="Delete" SortParameterName="sortExpression">
					<SelectParameters>
						<asp:ControlParameter Name="hideInactive" ControlID="HideInactiveUsersCheckbox0" PropertyName="Checked" Type="Boolean" />
					</SelectParameters>
				</asp:ObjectDataSource>
				<asp:GridView ID="GridViewUsers" runat="server" DataSourceID="ObjectDataSourceUsers" DataKeyNames="UserID" AutoGenerateColumns="false" AllowSorting="true">
					<Columns>
						<asp:BoundField DataField="Name" HeaderText="User" SortExpression="Name" ReadOnly="true" />
						<asp:TemplateField HeaderText="Rights" SortExpression="Rights">
							<ItemTemplate><%# Eval("Rights") %></ItemTemplate>
							<EditItemTemplate>
								<asp:DropDownList ID="DropDownListRights" runat="server" SelectedValue='<%# Bind("Rights") %>'>
									<asp:ListItem Text="No Access" /><asp:ListItem Text="Access" /><asp:ListItem Text="Full Admin" />
								</asp:DropDownList>
							</EditItemTemplate>
						</asp:TemplateField>
						<asp:BoundField DataField="InheritedFrom" HeaderText="Inherited From" SortExpression="InheritedFrom" ReadOnly="true" />
						<asp:TemplateField>
							<ItemTemplate>
								<asp:LinkButton ID="LinkButtonEdit" runat="server" CommandName="Edit" Text="Edit" Visible='<%# Eval("IsEditable") %>' />
								<asp:LinkButton ID="LinkButtonDelete" runat="server" CommandName="Delete" Text="Remove" Visible='<%# Eval("IsDeletable") %>' />
							</ItemTemplate>
							<EditItemTemplate>
								<asp:LinkButton ID="LinkButtonUpdate" runat="server" CommandName="Update" Text="Update" />
								<asp:LinkButton ID="LinkButtonCancel" runat="server" CommandName="Cancel" Text="Cancel" />
							</EditItemTemplate>
						</asp:TemplateField>
					</Columns>
				</asp:GridView>
			</div>
		</asp:View>
		<asp:View ID="ViewBatchApplySetting" runat="server">
			<vs:BatchApplyRepositorySetting ID="BatchApplyRepositorySetting0" runat="server" OnFinished="BatchApplyRepositorySetting0_Finished" />
		</asp:View>
	</asp:MultiView>
</asp:Content>
