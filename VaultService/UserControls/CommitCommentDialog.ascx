<%@ Control Language="C#" Inherits="VaultService.UserControls.CommitCommentDialog" %>
Comment: <asp:TextBox ID="TextBoxComment" runat="server" TextMode="MultiLine" Rows="3" Columns="60" />
