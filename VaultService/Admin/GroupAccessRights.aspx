<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Admin.GroupAccessRights" Title="Access Rights" %>
<asp:Content ID="ContentGroupAccessRights" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<vwl:CustomCaption ID="cc1" runat="server" Text="Repository Access" />
	<asp:ObjectDataSource ID="ObjectDataSourceRepositories" runat="server" TypeName="VaultWebLib.RepositoryAccessForGroupData" SelectMethod="SelectForGroup" />
	<asp:GridView ID="GridViewRepositories" runat="server" DataSourceID="ObjectDataSourceRepositories" AutoGenerateColumns="false">
		<Columns>
			<asp:BoundField DataField="Name" HeaderText="Repository" SortExpression="Name" />
			<asp:BoundField DataField="Rights" HeaderText="Rights" SortExpression="Rights" />
		</Columns>
	</asp:GridView>
	<vwl:CustomCaption ID="cc2" runat="server" Text="Folder Security" />
	<asp:ObjectDataSource ID="ObjectDataSourceFolders" runat="server" TypeName="VaultWebLib.FolderRightsAssignmentData" SelectMethod="SelectForGroup" />
	<asp:GridView ID="GridViewFolders" runat="server" DataSourceID="ObjectDataSourceFolders" AutoGenerateColumns="false">
		<Columns>
			<asp:BoundField DataField="Name" HeaderText="Repository" />
			<asp:BoundField DataField="Path" HeaderText="Folder" />
			<asp:BoundField DataField="Rights" HeaderText="Rights" />
			<asp:BoundField DataField="InheritedFrom" HeaderText="Inherited From" />
		</Columns>
	</asp:GridView>
	<span id="spanProjectAccess" runat="server">
		<vwl:CustomCaption ID="cc3" runat="server" Text="Item Tracking Project Access" />
		<asp:ObjectDataSource ID="ObjectDataSourceProjects" runat="server" TypeName="VaultWebLib.ProjectAccessForGroupData" SelectMethod="SelectForGroup" />
		<asp:GridView ID="GridViewProjects" runat="server" DataSourceID="ObjectDataSourceProjects" AutoGenerateColumns="false">
			<Columns>
				<asp:BoundField DataField="Name" HeaderText="Project" SortExpression="Name" />
				<asp:BoundField DataField="Rights" HeaderText="Rights" SortExpression="Rights" />
			</Columns>
		</asp:GridView>
	</span>
	<asp:Button ID="ButtonDone" runat="server" Text="Done" OnClick="ButtonDone_Click" />
</asp:Content>
