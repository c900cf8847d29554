<%@ Control Language="C#" Inherits="VaultService.VaultWeb.WebMenu" %>
<%@ Register TagPrefix="vw" Namespace="VaultService.VaultWeb" Assembly="VaultService" %>
<%@ Register TagPrefix="vs" TagName="CommitCommentDialog" Src="~/UserControls/CommitCommentDialog.ascx" %>
<table id="HtmlTable1" runat="server">
	<tr>
		<td>
			<vw:WebMenuEntry ID="WebMenuEntryRoot" runat="server" Text="Root" />
			<vw:WebMenuEntry ID="WebMenuEntryViewFile" runat="server" Text="View" />
			<vw:WebMenuEntry ID="WebMenuEntryHistory" runat="server" Text="History" />
			<vw:WebMenuEntry ID="WebMenuEntryGetFile" runat="server" Text="Get" />
			<vw:WebMenuEntry ID="WebMenuEntryEdit" runat="server" Text="Edit" />
			<vw:WebMenuEntry ID="WebMenuEntryAnnotations" runat="server" Text="Blame" />
			<vw:WebMenuEntry ID="WebMenuEntryWorkingCopy" runat="server" Text="Working Copy" />
			<vw:WebMenuEntry ID="WebMenuEntryNewItem" runat="server" Text="New" Visible="false" />
			<vw:WebMenuEntry ID="WebMenuEntryAnalyzeEdits" runat="server" Text="Analyze Edits" />
			<vw:WebMenuEntry ID="WebMenuEntryLock" runat="server" Text="Lock" />
			<vw:WebMenuEntry ID="WebMenuEntryLocks" runat="server" Text="Locks" />
			<vw:WebMenuEntry ID="WebMenuEntryShares" runat="server" Text="Shares" />
			<vw:WebMenuEntry ID="WebMenuEntryResolveConflict" runat="server" Text="Resolve Conflict" />
			<vw:WebMenuEntry ID="WebMenuEntryDeleteAnnotation" runat="server" Text="Delete Annotation" />
		</td>
	</tr>
	<tr id="ButtonsUploadDownload" runat="server">
		<td>
			<vw:WebMenuEntry ID="WebMenuEntryUpload" runat="server" Text="Upload" />
			<vw:WebMenuEntry ID="WebMenuEntryDownload" runat="server" Text="Download" />
		</td>
	</tr>
	<tr id="ButtonsCopyCutPasteZip" runat="server">
		<td>
			<vw:WebMenuEntry ID="WebMenuEntryCopy" runat="server" Text="Copy" />
			<vw:WebMenuEntry ID="WebMenuEntryCut" runat="server" Text="Cut" />
			<vw:WebMenuEntry ID="WebMenuEntryPaste" runat="server" Text="Paste" />
			<vw:WebMenuEntry ID="WebMenuEntryZip" runat="server" Text="Zip" />
			<vw:WebMenuEntry ID="WebMenuEntryRefreshCache" runat="server" Text="Refresh" />
		</td>
	</tr>
	<tr id="ButtonDelete" runat="server">
		<td><vw:WebMenuEntry ID="WebMenuEntryDelete" runat="server" Text="Delete" /></td>
	</tr>
</table>
<asp:PlaceHolder ID="PlaceHolder1" runat="server" />
<vs:CommitCommentDialog ID="CommitCommentDialog1" runat="server" Visible="false" />
