<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Admin.Category" Title="Category" %>
<asp:Content ID="ContentCategory" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:MultiView ID="MultiViewCategory" runat="server" ActiveViewIndex="0">
		<asp:View ID="ViewCategory" runat="server">
			<table>
				<tr id="trCategoryName" runat="server"><td>Name:</td><td>
					<asp:TextBox ID="TextBoxCategoryName" runat="server" />
					<asp:RequiredFieldValidator ID="RequiredFieldValidatorName" runat="server" ControlToValidate="TextBoxCategoryName" ErrorMessage="A name is required." />
					<asp:RegularExpressionValidator ID="RegularExpressionValidatorName" runat="server" ControlToValidate="TextBoxCategoryName" ValidationExpression=".{1,128}" ErrorMessage="The name may hold up to 128 characters." />
				</td></tr>
				<tr id="trDeveloper" runat="server"><td>Default assignee:</td><td><asp:DropDownList ID="ddlDeveloper" runat="server"><asp:ListItem Text="(none)" Value="0" /></asp:DropDownList></td></tr>
				<tr id="trResolver" runat="server"><td>Default resolver:</td><td><asp:DropDownList ID="ddlResolver" runat="server"><asp:ListItem Text="(none)" Value="0" /></asp:DropDownList></td></tr>
			</table>
			<asp:Button ID="ButtonSubmit" runat="server" Text="Save" OnClick="ButtonSubmit_Click" />
		</asp:View>
		<asp:View ID="ErrorView" runat="server">
			<asp:Label ID="LabelError" runat="server" />
			<asp:Button ID="ButtonReturn" runat="server" Text="Return" OnClick="ButtonReturn_Click" CausesValidation="false" />
		</asp:View>
	</asp:MultiView>
</asp:Content>
