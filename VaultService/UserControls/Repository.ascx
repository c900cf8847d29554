<%@ Control Language="C#" Inherits="VaultService.WebRepository" %>
<vwl:RepositoryDataSource ID="RepositoryDataSource1" runat="server" />
<vwl:RepositoryTree ID="RepositoryTree1" runat="server">
	<Nodes>
		<asp:TreeNode Text="$" Value="$" PopulateOnDemand="true" />
	</Nodes>
</vwl:RepositoryTree>
