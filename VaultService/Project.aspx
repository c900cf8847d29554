<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="Project" Title="Project" %>
<asp:Content ID="ContentProject" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:Panel ID="Panel1" runat="server">
		<vwl:CustomCaption ID="cc1" runat="server" />
		<table>
			<tr id="trProjectName" runat="server"><td>Name:</td><td>
				<asp:TextBox ID="TextBoxProjectName" runat="server" />
				<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="TextBoxProjectName" ErrorMessage="A name is required." />
				<asp:RegularExpressionValidator ID="RegularExpressionValidatorName" runat="server" ControlToValidate="TextBoxProjectName" ValidationExpression=".{1,128}" ErrorMessage="The name may hold up to 128 characters." />
			</td></tr>
			<tr><td>Description:</td><td>
				<asp:TextBox ID="TextBoxDescription" runat="server" TextMode="MultiLine" />
				<asp:RegularExpressionValidator ID="RegularExpressionValidatorDescription" runat="server" ControlToValidate="TextBoxDescription" ValidationExpression="[\s\S]{0,2000}" ErrorMessage="The description may hold up to 2000 characters." />
			</td></tr>
			<tr id="trCheckBoxActive" runat="server"><td></td><td><asp:CheckBox ID="CheckBoxActive" runat="server" Text="Active" /></td></tr>
			<tr><td></td><td><asp:CheckBox ID="CheckBoxExternal" runat="server" Text="Allow external submission" /></td></tr>
			<tr><td></td><td><asp:CheckBox ID="CheckBoxPublic" runat="server" Text="Allow public items" AutoPostBack="true" OnCheckedChanged="CheckBoxPublic_OnCheckedChanged" /></td></tr>
		</table>
		<div id="divPublicPrivateItems" runat="server">
			<asp:ObjectDataSource ID="ObjectDataSourcePublicGroups" runat="server" TypeName="VaultWebLib.ProjectPublicGroupData" SelectMethod="Select" />
			<asp:GridView ID="GridViewPublicGroups" runat="server" DataSourceID="ObjectDataSourcePublicGroups" AutoGenerateColumns="false"
				OnRowDataBound="GridViewPublicGroups_RowDataBound">
				<Columns>
					<asp:BoundField DataField="Name" HeaderText="Group" />
					<asp:TemplateField HeaderText="Items">
						<ItemTemplate>
							<asp:HiddenField ID="HiddenFieldID" runat="server" Value='<%# Eval("ID") %>' />
							<asp:DropDownList ID="DropDownListGroupAccess" runat="server" AutoPostBack="true" OnSelectedIndexChanged="GridViewDropDownListGroupAccess_OnSelectedIndexChanged">
								<asp:ListItem Text="Private items" Value="0" /><asp:ListItem Text="Public items" Value="1" />
							</asp:DropDownList>
						</ItemTemplate>
					</asp:TemplateField>
				</Columns>
			</asp:GridView>
		</div>
		<asp:Button ID="ButtonSubmit" runat="server" Text="Save" OnClick="ButtonSubmit_Click" />
		<asp:Button ID="ButtonReturn" runat="server" Text="Cancel" OnClick="ButtonReturn_Click" CausesValidation="false" />
	</asp:Panel>
	<div id="error" runat="server"><asp:Label ID="LabelError" runat="server" /></div>
</asp:Content>
