<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Group" Title="Group" %>
<asp:Content ID="ContentGroup" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:MultiView ID="MultiViewGroup" runat="server" ActiveViewIndex="0">
		<asp:View ID="ViewGroup" runat="server">
			<vwl:CustomCaption ID="cc1" runat="server" />
			<table>
				<tr><td>Name:</td><td><asp:TextBox ID="TextBoxName" runat="server" /></td></tr>
				<tr><td>Description:</td><td><asp:TextBox ID="TextBoxDescription" runat="server" /></td></tr>
				<tr><td>Owner:</td><td><asp:Label ID="LabelOwner" runat="server" />
					<asp:HiddenField ID="HiddenFieldOwnerType" runat="server" /><asp:HiddenField ID="HiddenFieldOwnerID" runat="server" /></td></tr>
				<tr><td>Members:</td><td>
					<asp:ListBox ID="ListBoxUsersNotInGroup" runat="server" SelectionMode="Multiple" />
					<asp:Button ID="ButtonArrowRight" runat="server" Text="&gt;" OnClick="ButtonArrowRight_Click" />
					<asp:Button ID="ButtonArrowLeft" runat="server" Text="&lt;" OnClick="ButtonArrowLeft_Click" />
					<asp:ListBox ID="ListBoxUsersInGroup" runat="server" SelectionMode="Multiple" /></td></tr>
				<tr id="trGroupShares" runat="server"><td>Shared with:</td><td>
					<asp:ObjectDataSource ID="ObjectDataSourceRepositories" runat="server" TypeName="VaultWebLib.GroupShareData" SelectMethod="Select_Repositories" />
					<asp:GridView ID="GridViewRepositories" runat="server" DataSourceID="ObjectDataSourceRepositories" AutoGenerateColumns="false"
						OnRowDataBound="GridViewRepositories_RowDataBound">
						<Columns>
							<asp:TemplateField HeaderText="Repository">
								<ItemTemplate><%# Eval("Name") %><asp:HiddenField ID="HiddenFieldRepID" runat="server" Value='<%# Eval("ID") %>' /></ItemTemplate>
							</asp:TemplateField>
							<asp:TemplateField HeaderText="Access">
								<ItemTemplate><asp:DropDownList ID="DropDownListAccessLevel" runat="server">
									<asp:ListItem Text="None" /><asp:ListItem Text="Use" /><asp:ListItem Text="Manage" /></asp:DropDownList></ItemTemplate>
							</asp:TemplateField>
						</Columns>
					</asp:GridView>
					<span id="spanProjects" runat="server">
						<asp:ObjectDataSource ID="ObjectDataSourceProjects" runat="server" TypeName="VaultWebLib.GroupShareData" SelectMethod="Select_Projects" />
						<asp:GridView ID="GridViewProjects" runat="server" DataSourceID="ObjectDataSourceProjects" AutoGenerateColumns="false"
							OnRowDataBound="GridViewProjects_RowDataBound">
							<Columns>
								<asp:TemplateField HeaderText="Project">
									<ItemTemplate><%# Eval("Name") %><asp:HiddenField ID="HiddenFieldPID" runat="server" Value='<%# Eval("ID") %>' /></ItemTemplate>
								</asp:TemplateField>
								<asp:TemplateField HeaderText="Access">
									<ItemTemplate><asp:DropDownList ID="DropDownListAccessLevel" runat="server">
										<asp:ListItem Text="None" /><asp:ListItem Text="Use" /><asp:ListItem Text="Manage" /></asp:DropDownList></ItemTemplate>
								</asp:TemplateField>
							</Columns>
						</asp:GridView>
					</span></td></tr>
			</table>
			<asp:Button ID="ButtonSubmit" runat="server" Text="Save" OnClick="ButtonSubmit_Click" />
			<asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_OnClick" />
		</asp:View>
		<asp:View ID="ViewMessageGroupInaccessibleFromHere" runat="server">
			This group is not shared with this <asp:Label ID="LabelType" runat="server" />.
			<asp:Button ID="ButtonOK" runat="server" Text="OK" OnClick="ButtonCancel_OnClick" />
		</asp:View>
	</asp:MultiView>
</asp:Content>
