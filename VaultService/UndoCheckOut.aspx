<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="UndoCheckOut" Title="Undo Check Out" %>
<asp:Content ID="ContentUndoCheckOut" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<vwl:CustomCaption ID="cc1" runat="server" Text="Checked out files">
		<asp:LinkButton ID="LinkButtonSelectNone" runat="server" Text="Select None" OnClick="LinkButtonSelectNone_Click" />
		<asp:LinkButton ID="LinkButtonSelectAll" runat="server" Text="Select All" OnClick="LinkButtonSelectAll_Click" />
	</vwl:CustomCaption>
	<asp:ObjectDataSource ID="ObjectDataSourceCheckedOutFiles" runat="server" TypeName="VaultWebLib.CheckedOutFileData" SelectMethod="Select"
		SortParameterName="sortExpression" />
	<vwl:GridViewToujours ID="GridViewCheckedOutFiles" runat="server" DataSourceID="ObjectDataSourceCheckedOutFiles" AutoGenerateColumns="false" AllowSorting="true" EmptyDataText="No files are checked out.">
		<Columns>
			<asp:TemplateField>
				<ItemTemplate>
					<asp:CheckBox ID="CheckBoxRowSelected" runat="server" />
					<asp:HiddenField ID="HiddenFieldObjID" runat="server" Value='<%# Eval("FileID") %>' />
					<asp:HiddenField ID="HiddenFieldMultipleCheckouts" runat="server" Value='<%# Eval("MultipleCheckouts") %>' />
				</ItemTemplate>
			</asp:TemplateField>
			<asp:BoundField DataField="FolderPath" HeaderText="Folder" SortExpression="FolderPath" />
			<asp:BoundField DataField="FileName" HeaderText="File" SortExpression="FileName" />
			<asp:BoundField DataField="User" HeaderText="Checked Out By" SortExpression="User" />
			<asp:BoundField DataField="When" HeaderText="Checked Out On" SortExpression="When" />
		</Columns>
	</vwl:GridViewToujours>
	<asp:Button ID="ButtonUndoCheckOut" runat="server" Text="Undo Check Out" OnClick="ButtonUndoCheckOut_Click" />
	<div id="divConfirm" runat="server" visible="false">
		Some of the selected files are checked out by more than one user; undoing removes every user's check out. Continue?
		<asp:Button ID="ButtonOK" runat="server" Text="OK" OnClick="ButtonOK_Click" />
		<asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_Click" />
	</div>
</asp:Content>
