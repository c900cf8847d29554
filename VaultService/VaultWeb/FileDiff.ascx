<%@ Control Language="C#" Inherits="VaultService.VaultWeb.FileDiff" AutoEventWireup="false" %>
<asp:Label ID="LabelError" runat="server" />
<table>
	<tr>
		<td>
			<asp:DropDownList ID="ddl_DiffModeType" runat="server" />
			<asp:DropDownList ID="ddl_DiffModeWrap" runat="server" />
			<asp:DropDownList ID="ddl_DiffModeContext" runat="server" />
			<asp:Button ID="btn_DiffModeView" runat="server" Text="View" OnClick="btn_DiffView_Click" />
		</td>
	</tr>
</table>
<table id="OtherDiffs" runat="server">
	<tr>
		<td>
			<asp:DropDownList ID="ddl_OtherDiffLeft" runat="server" OnSelectedIndexChanged="ddl_OtherDiff_Changed" />
			<asp:DropDownList ID="ddl_OtherDiffRight" runat="server" OnSelectedIndexChanged="ddl_OtherDiff_Changed" />
			<asp:Button ID="btn_OtherDiffView" runat="server" Text="Compare" OnClick="btn_DiffView_Click" />
		</td>
	</tr>
</table>
<asp:Label ID="lbl_DiffCaption" runat="server" />
<asp:Label ID="lbl_DiffEmpty" runat="server" Text="The two versions are identical." />
<asp:Label ID="lbl_DiffBody" runat="server" />
