<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Admin.Rebind" Title="Rebind Projects and Solutions" %>
<%@ Register TagPrefix="vs" TagName="WebRepository" Src="~/UserControls/Repository.ascx" %>
<asp:Content ID="ContentRebind" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:Panel ID="Panel1" runat="server">
		<p>Choose the folder whose solutions and projects (<asp:Label ID="LabelFileTypes" runat="server" Text="sln, csproj, vbproj, vcproj, vcxproj, vdproj, vdp, etp, dbp, webinfo" />) are rebound:</p>
		<vs:WebRepository ID="WebRepository1" runat="server" />
		<asp:Button ID="Panel1NextButton" runat="server" Text="Next" OnClick="Panel1NextButton_Clicked" />
		<ajax:AnimationExtender ID="AnimationExtender2" runat="server" TargetControlID="Panel1NextButton" />
	</asp:Panel>
	<asp:Panel ID="PanelStep2" runat="server" Style="display:none">
		<p>Server URL the solutions are bound to: <asp:TextBox ID="TextBoxServerURL" runat="server" /></p>
		<asp:Button ID="ButtonPanel2" runat="server" Text="Next" OnClick="ButtonPanel2_Clicked" />
		<ajax:AnimationExtender ID="AnimationExtender3" runat="server" TargetControlID="ButtonPanel2" />
	</asp:Panel>
	<asp:Panel ID="PanelStep3" runat="server" Style="display:none">
		<p><asp:Label ID="LabelExplanation" runat="server" /></p>
		<vwl:CustomCaption ID="cc1" runat="server" Text="Solutions and Projects">
			<asp:LinkButton ID="LinkButtonSelectAll" runat="server" Text="Select All" OnClick="LinkButtonSelectAll_Click" />
			<asp:LinkButton ID="LinkButtonSelectNone" runat="server" Text="Select None" OnClick="LinkButtonSelectNone_Click" />
		</vwl:CustomCaption>
		<asp:ObjectDataSource ID="ObjectDataSourceSolutions" runat="server" TypeName="VaultService.Admin.SolutionsAndProjects" SelectMethod="Select">
			<SelectParameters>
				<asp:QueryStringParameter Name="repid" QueryStringField="repid" Type="Int32" />
				<asp:SessionParameter Name="selectedPath" SessionField="RebindSelection" Type="String" />
				<asp:ControlParameter Name="fileTypes" ControlID="LabelFileTypes" PropertyName="Text" Type="String" />
				<asp:ControlParameter Name="serverURL" ControlID="TextBoxServerURL" PropertyName="Text" Type="String" />
			</SelectParameters>
		</asp:ObjectDataSource>
		<asp:GridView ID="GridViewSolutions" runat="server" DataSourceID="ObjectDataSourceSolutions" AutoGenerateColumns="false" OnSorted="GridViewSolutions_Sorted">
			<Columns>
				<asp:TemplateField><ItemTemplate><asp:CheckBox ID="CheckBoxSelectItem" runat="server" /></ItemTemplate></asp:TemplateField>
				<asp:TemplateField HeaderText="File">
					<ItemTemplate>
						<%# HttpUtility.HtmlEncode((string)Eval("FilePath")) %>
						<asp:HiddenField ID="HiddenFieldFilePath" runat="server" Value='<%# Eval("FilePath") %>' />
						<asp:HiddenField ID="HiddenRepositoryPath" runat="server" Value='<%# Eval("RepositoryPath") %>' />
						<asp:HiddenField ID="HiddenPathOnDisk" runat="server" Value='<%# Eval("PathOnDisk") %>' />
					</ItemTemplate>
				</asp:TemplateField>
				<asp:BoundField DataField="Errors" HeaderText="Rebinding" HtmlEncode="false" />
			</Columns>
		</asp:GridView>
		<asp:Button ID="ButtonRebind" runat="server" Text="Rebind" OnClick="ButtonRebind_Clicked" />
		<ajax:AnimationExtender ID="AnimationExtender1" runat="server" TargetControlID="ButtonRebind" />
	</asp:Panel>
	<asp:Panel ID="FinishedPanel" runat="server" Style="display:none">
		<asp:Label ID="LabelCommitResults" runat="server" />
	</asp:Panel>
</asp:Content>
