<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.PluginInfo" Title="Plugin" %>
<asp:Content ID="ContentPluginInfo" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:MultiView ID="MultiViewPlugin" runat="server" ActiveViewIndex="0">
		<asp:View ID="MultiViewPluginView0" runat="server">
			<div id="divMessage" runat="server"><asp:Label ID="LabelMessage" runat="server" /></div>
			<table>
				<tr><td>Database:</td><td><asp:DropDownList ID="DropDownListDatabaseOrigin" runat="server"></asp:DropDownList></td></tr>
				<tr><td>Name:</td><td><asp:TextBox ID="TextBoxName" runat="server" /></td></tr>
				<tr><td>URL:</td><td><asp:TextBox ID="TextBoxURL" runat="server" /></td></tr>
				<tr><td>Events:</td><td><asp:DropDownList ID="DropDownListEvents" runat="server"><asp:ListItem Text="ChangeSet Events" Value="8" /><asp:ListItem Text="Notification Events" Value="27" /><asp:ListItem Text="Notification Events" Value="16355" /></asp:DropDownList></td></tr>
				<tr><td colspan="2"><asp:CheckBox ID="CheckBoxActive" runat="server" Text="Active" /></td></tr>
			</table>
			<asp:HiddenField ID="HiddenFieldURLHash" runat="server" />
			<asp:HiddenField ID="HiddenFieldName" runat="server" />
			<asp:Button ID="ButtonSave" runat="server" Text="Save" OnClick="ButtonSave_Click" />
			<asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_Click" />
		</asp:View>
		<asp:View ID="MultiViewPluginView1" runat="server">
			<asp:Label ID="LabelError" runat="server" />
			<asp:Button ID="ButtonReturn" runat="server" Text="Return" OnClick="ButtonReturn_Click" />
		</asp:View>
	</asp:MultiView>
</asp:Content>
