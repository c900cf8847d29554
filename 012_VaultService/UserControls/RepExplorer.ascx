<%@ Control Language="C#" Inherits="VaultService.UserControls.RepExplorer" %>
<vwl:RepositoryTree ID="RepositoryTree1" runat="server" />
