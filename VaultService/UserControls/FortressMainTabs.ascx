<%@ Control Language="C#" Inherits="VaultService.FortressMainTabs" %>
<ul>
	<li id="scc" runat="server"><asp:HyperLink ID="HyperLinkSCC" runat="server" Text="Source Code" /></li>
	<li id="bugtracking" runat="server"><asp:HyperLink ID="HyperLinkBugTracking" runat="server" Text="Item Tracking" /></li>
	<li id="admin" runat="server"><asp:HyperLink ID="HyperLinkAdmin" runat="server" Text="Admin" /></li>
</ul>
