<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Groups" Title="Groups" %>
<asp:Content ID="ContentGroups" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:MultiView ID="MultiViewGroups" runat="server" ActiveViewIndex="0">
		<asp:View ID="ViewGroups" runat="server">
			<vwl:CustomCaption ID="cc1" runat="server" Text="Groups">
				<asp:HyperLink ID="HyperLinkAdd" runat="server" Text="Add Group" />
			</vwl:CustomCaption>
			<asp:ObjectDataSource ID="ObjectDataSourceGroups" runat="server" TypeName="VaultWebLib.GroupData" SelectMethod="Select" SortParameterName="sortExpression" />
			<asp:GridView ID="GridViewGroups" runat="server" DataSourceID="ObjectDataSourceGroups" AutoGenerateColumns="false" AllowSorting="true"
				OnSorted="GridViewGroups_Sorted">
				<Columns>
					<asp:TemplateField HeaderText="Name" SortExpression="Name">
						<ItemTemplate><asp:HyperLink ID="HyperLinkGroup" runat="server" Text='<%# Eval("Name") %>' NavigateUrl='<%# "~/Group.aspx?gid=" + Eval("GID") + "&" + PIDOrRepID() %>' /></ItemTemplate>
					</asp:TemplateField>
					<asp:BoundField DataField="Owner" HeaderText="Owner" SortExpression="Owner" />
					<asp:BoundField DataField="Description" HeaderText="Description" SortExpression="Description" />
					<asp:HyperLinkField Text="Access Rights" DataNavigateUrlFields="GID" DataNavigateUrlFormatString="~/Admin/GroupAccessRights.aspx?gid={0}" Visible="false" />
					<asp:TemplateField>
						<ItemTemplate><asp:HyperLink ID="HyperLinkDelete" runat="server" Text="Delete" Visible='<%# Eval("IsDeletable") %>'
							NavigateUrl='<%# "~/Groups.aspx?delete=" + Eval("GID") + "&" + PIDOrRepID() %>' /></ItemTemplate>
					</asp:TemplateField>
				</Columns>
			</asp:GridView>
		</asp:View>
		<asp:View ID="ViewConfirmDelete" runat="server">
			Delete the group <asp:Label ID="LabelGroupName" runat="server" />?
			<asp:Button ID="ButtonOK" runat="server" Text="OK" OnClick="ButtonOK_Click" />
			<asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_Click" />
		</asp:View>
		<asp:View ID="ViewMessage" runat="server">
			<asp:Label ID="LabelMessage" runat="server" />
			<asp:Button ID="ButtonReturn" runat="server" Text="Return" OnClick="ButtonCancel_Click" />
		</asp:View>
	</asp:MultiView>
</asp:Content>
