<%@ Page Language="C#" Inherits="VaultService.VaultWeb.Error" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Error</title></head>
<body>
	<form id="FormError" runat="server">
		<asp:Label ID="LabelErrorMessage" runat="server" />
	</form>
</body>
</html>
