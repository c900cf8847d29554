<%@ Control Language="C#" Inherits="VaultService.UserControls.RepExplorer" %>
<vwl:RepositoryTree ID="RepositoryTree1" runat="server">
	<Nodes>
		<asp:TreeNode Text="$" Value="$" PopulateOnDemand="true" />
	</Nodes>
</vwl:RepositoryTree>
