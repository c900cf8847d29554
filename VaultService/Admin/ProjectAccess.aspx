<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Admin.ProjectAccess" Title="Project Access" %>
<asp:Content ID="ContentProjectAccess" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<vwl:CustomCaption ID="cc1" runat="server" Text="Project Access" />
	<table><tr id="trDefaultAccess" runat="server"><td></td></tr></table>
	<div id="divGroupsAndUsers" runat="server">
		<vwl:CustomCaption ID="cc2" runat="server" Text="Groups" />
		<asp:ObjectDataSource ID="ObjectDataSourceGroups" runat="server" TypeName="VaultWebLib.ProjectAccessForGroupData"
			SelectMethod="Select" UpdateMethod="Update" DeleteMethod="Delete" />
		<vwl:GridViewToujours ID="GridViewGroups" runat="server" DataSourceID="ObjectDataSourceGroups" DataKeyNames="GroupID" AutoGenerateColumns="false"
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
							<asp:ListItem>No Access</asp:ListItem><asp:ListItem>Read Only</asp:ListItem><asp:ListItem>Modify</asp:ListItem><asp:ListItem>Full Admin</asp:ListItem>
						</asp:DropDownList>
					</EditItemTemplate>
					<FooterTemplate>
						<asp:DropDownList ID="DropDownListNewGroupAssignmentRights" runat="server">
							<asp:ListItem>No Access</asp:ListItem><asp:ListItem>Read Only</asp:ListItem><asp:ListItem>Modify</asp:ListItem><asp:ListItem>Full Admin</asp:ListItem>
						</asp:DropDownList>
					</FooterTemplate>
				</asp:TemplateField>
				<asp:TemplateField>
					<ItemTemplate>
						<asp:LinkButton ID="LinkButtonEdit" runat="server" CommandName="Edit" Text="Edit" />
						<asp:LinkButton ID="LinkButtonDelete" runat="server" CommandName="Delete" Text="Remove" />
					</ItemTemplate>
					<EditItemTemplate>
						<asp:LinkButton ID="LinkButtonUpdate" runat="server" CommandName="Update" Text="Save" />
						<asp:LinkButton ID="LinkButtonCancel" runat="server" CommandName="Cancel" Text="Cancel" />
					</EditItemTemplate>
					<FooterTemplate><asp:Button ID="ButtonInsert" runat="server" Text="Add" OnClick="ButtonInsert_Click" /></FooterTemplate>
				</asp:TemplateField>
			</Columns>
		</vwl:GridViewToujours>
		<vwl:CustomCaption ID="cc3" runat="server" Text="Users" />
		<vwl:HideInactiveUsersCheckbox ID="HideInactiveUsersCheckbox0" runat="server" />
		<asp:ObjectDataSource ID="ObjectDataSourceUsers" runat="server" TypeName="VaultWebLib.ProjectAccessForUserData"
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
							<asp:ListItem>No Access</asp:ListItem><asp:ListItem>Read Only</asp:ListItem><asp:ListItem>Modify</asp:ListItem><asp:ListItem>Full Admin</asp:ListItem>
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
						<asp:LinkButton ID="LinkButtonUpdate" runat="server" CommandName="Update" Text="Save" />
						<asp:LinkButton ID="LinkButtonCancel" runat="server" CommandName="Cancel" Text="Cancel" />
					</EditItemTemplate>
				</asp:TemplateField>
			</Columns>
		</asp:GridView>
	</div>
</asp:Content>
