<%@ Control Language="C#" Inherits="VaultService.UserControls.UpGoButton" %>
<asp:HyperLink ID="HyperLinkUp" runat="server" Text="Up one folder" />
