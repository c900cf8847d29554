<%@ Page Language="C#" Inherits="VaultService.VaultWeb.About" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>About</title></head>
<body>
	<form id="FormAbout" runat="server">
		<p><asp:Label ID="LabelProduct" runat="server" /></p>
		<p><asp:Label ID="LabelVersion" runat="server" /></p>
		<p><asp:Label ID="LabelCopyright" runat="server" /></p>
	</form>
</body>
</html>
