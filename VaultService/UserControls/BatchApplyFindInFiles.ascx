<%@ Control Language="C#" Inherits="VaultService.UserControls.BatchApplyFindInFiles" AutoEventWireup="false" %>
<asp:ObjectDataSource ID="_dsFindInFilesRepositories" runat="server" TypeName="VaultWebLib.RepositoryFindInFilesInfoDataSource"
	SelectMethod="SelectRepositoriesFindInFilesInfo" OnSelecting="_dsFindInFilesRepositories_Selecting" OnSelected="_dsFindInFilesRepositories_Selected">
	<SelectParameters>
		<asp:Parameter Name="objRepCache" Type="Object" />
		<asp:Parameter Name="bGetEnabledIndexReps" Type="Boolean" />
	</SelectParameters>
</asp:ObjectDataSource>
<asp:MultiView ID="_mvBatchApply" runat="server" ActiveViewIndex="0">
	<asp:View ID="_viewRepositories" runat="server">
		<p>Set Find in Files to <asp:Label ID="LabelNewValue" runat="server" /> for these repositories:</p>
		<vwl:CustomCaption ID="vwl1" runat="server" Text="Repositories">
			<asp:LinkButton ID="LinkButtonAll" runat="server" Text="All" OnClick="LinkButtonAll_Click" />
			<asp:LinkButton ID="LinkButtonNone" runat="server" Text="None" OnClick="LinkButtonNone_Click" />
		</vwl:CustomCaption>
		<asp:GridView ID="_grdViewRepositories" runat="server" DataSourceID="_dsFindInFilesRepositories" DataKeyNames="RepID" AutoGenerateColumns="false">
			<Columns>
				<asp:TemplateField><ItemTemplate><asp:CheckBox ID="CheckBoxSelected" runat="server" Checked='<%# Eval("Selected") %>' /></ItemTemplate></asp:TemplateField>
				<asp:BoundField DataField="RepositoryName" HeaderText="Repository" />
				<asp:TemplateField HeaderText="Find in Files"><ItemTemplate><%# CalcFindInFilesStatusToDisplay((int)Eval("Status"), (string)Eval("LastStatusMessage")) %></ItemTemplate></asp:TemplateField>
				<asp:TemplateField HeaderText="Purge Index Data"><ItemTemplate><asp:CheckBox ID="CheckBoxPurgeIndexData" runat="server" Checked='<%# Eval("PurgeIndexData") %>' /></ItemTemplate></asp:TemplateField>
			</Columns>
		</asp:GridView>
		<asp:Button ID="ButtonOK" runat="server" Text="OK" OnClick="ButtonOK_Click" />
		<asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_Click" />
	</asp:View>
	<asp:View ID="_viewPurgeWarning" runat="server">
		<div id="divPurgeWarning" runat="server"><asp:Label ID="_lblPurgeWarning" runat="server" /></div>
		<asp:Button ID="ButtonPurgeOK" runat="server" Text="OK" OnClick="ButtonPurgeOK_Click" />
		<asp:Button ID="ButtonPurgeCancel" runat="server" Text="Cancel" OnClick="ButtonPurgeCancel_Click" />
	</asp:View>
	<asp:View ID="_viewNoRepositories" runat="server">
		<div id="divNoRepositories" runat="server"><asp:Label ID="LabelOther" runat="server" Text="No repository can be changed to this setting." /></div>
		<asp:Button ID="ButtonNoRepositories" runat="server" Text="OK" OnClick="ButtonCancel_Click" />
	</asp:View>
	<asp:View ID="_viewError" runat="server">
		<div id="divError" runat="server"><asp:Label ID="_lblError" runat="server" /></div>
		<asp:Button ID="ButtonError" runat="server" Text="OK" OnClick="ButtonError_Click" />
	</asp:View>
</asp:MultiView>
