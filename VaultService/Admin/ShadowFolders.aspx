<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Admin.ShadowFolders" Title="Shadow Folders" %>
<asp:Content ID="ContentShadowFolders" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:MultiView ID="MultiViewShadowFolders" runat="server" ActiveViewIndex="0">
		<asp:View ID="ViewShadowFolders" runat="server">
			<vwl:CustomCaption ID="cc1" runat="server" Text="Shadow Folders" />
			<asp:ObjectDataSource ID="ObjectDataSourceShadowFolders" runat="server" TypeName="VaultWebLib.ShadowFolderData"
				SelectMethod="Select" UpdateMethod="Update" DeleteMethod="Delete" />
			<asp:GridView ID="GridViewShadowFolders" runat="server" DataSourceID="ObjectDataSourceShadowFolders" DataKeyNames="RepositoryPath,ShadowDirectory"
				AutoGenerateColumns="false" OnRowDeleted="GridViewShadowFolders_RowDeleted">
				<Columns>
					<asp:BoundField DataField="RepositoryPath" HeaderText="Repository Folder" ReadOnly="true" />
					<asp:BoundField DataField="ShadowDirectory" HeaderText="Shadow Directory" ReadOnly="true" />
					<asp:CheckBoxField DataField="Readonly" HeaderText="Read-only" />
					<asp:CheckBoxField DataField="SpeedOptimized" HeaderText="Speed Optimized" />
					<asp:TemplateField HeaderText="File Dates">
						<ItemTemplate><%# Eval("FileDateOption") %></ItemTemplate>
						<EditItemTemplate>
							<asp:DropDownList ID="DropDownListEditFileDates" runat="server" SelectedValue='<%# Bind("FileDateOption") %>'>
								<asp:ListItem>Current Time</asp:ListItem><asp:ListItem>Modification Time</asp:ListItem><asp:ListItem>Check-In Time</asp:ListItem>
							</asp:DropDownList>
						</EditItemTemplate>
					</asp:TemplateField>
					<asp:CommandField ShowEditButton="true" ShowDeleteButton="true" />
				</Columns>
			</asp:GridView>
			<vwl:CustomCaption ID="cc2" runat="server" Text="Add a Shadow Folder" />
			<table>
				<tr><td>Repository folder:</td><td><asp:TextBox ID="TextBoxRepositoryPath" runat="server" /></td></tr>
				<tr><td>Shadow directory:</td><td><asp:TextBox ID="TextBoxShadowDirectory" runat="server" /></td></tr>
				<tr><td>Files:</td><td><asp:DropDownList ID="DropDownListReadonlyOption" runat="server"><asp:ListItem>Read-only</asp:ListItem><asp:ListItem>Writable</asp:ListItem></asp:DropDownList></td></tr>
				<tr><td>Synchronization:</td><td><asp:DropDownList ID="DropDownListSynchronizationOption" runat="server"><asp:ListItem>Synchronize with the repository</asp:ListItem><asp:ListItem>Speed optimized</asp:ListItem></asp:DropDownList></td></tr>
				<tr><td>File dates:</td><td><asp:DropDownList ID="DropDownListFileDatesOption" runat="server"><asp:ListItem Text="Current Time" Value="0" /><asp:ListItem Text="Modification Time" Value="1" /><asp:ListItem Text="Check-In Time" Value="2" /></asp:DropDownList></td></tr>
			</table>
			<asp:Button ID="ButtonAdd" runat="server" Text="Add" OnClick="ButtonAdd_Click" />
		</asp:View>
		<asp:View ID="ViewShadowFolderServiceNotFound" runat="server">
			<p>The shadow folder service could not be reached. Its address:</p>
			<asp:TextBox ID="TextBoxShadowFolderServiceUrl" runat="server" Columns="70" />
			<asp:Button ID="ButtonTryAgain" runat="server" Text="Try Again" OnClick="ButtonTryAgain_Click" />
		</asp:View>
		<asp:View ID="ViewShadowFolderConnection" runat="server">
			<p>The shadow folder service needs this server's address and a login to it.</p>
			<p>Server URL: <asp:TextBox ID="TextBoxServerUrl" runat="server" Columns="60" /></p>
			<p>User name: <asp:TextBox ID="TextBoxUsername" runat="server" /> Password: <asp:TextBox ID="TextBoxPassword" runat="server" TextMode="Password" /></p>
			<asp:Button ID="ButtonSubmit" runat="server" Text="Submit" OnClick="ButtonSubmit_Click" />
		</asp:View>
		<asp:View ID="ViewShadowFolderServiceException" runat="server">
			<asp:Label ID="LabelShadowFolderServiceExcption" runat="server" />
		</asp:View>
	</asp:MultiView>
</asp:Content>
