<%@ Control Language="C#" Inherits="VaultService.BatchApplyRepositorySetting" %>
<p>Setting: <asp:Label ID="LabelSettingName" runat="server" /> New value: <asp:Label ID="LabelNewValue" runat="server" /></p>
<div id="divRepositories" runat="server">
	<vwl:CustomCaption ID="cc1" runat="server" Text="Repositories whose value differs" />
	<asp:ObjectDataSource ID="ObjectDataSourceRepositories" runat="server" TypeName="VaultWebLib.RepositorySettingData" SelectMethod="Select" />
	<asp:GridView ID="GridViewRepositories" runat="server" DataSourceID="ObjectDataSourceRepositories" AutoGenerateColumns="false" EnableViewState="false">
		<Columns>
			<asp:TemplateField>
				<HeaderTemplate>
					<asp:LinkButton ID="LinkButtonAll" runat="server" Text="All" OnClick="LinkButtonAll_Click" />
					<asp:LinkButton ID="LinkButtonNone" runat="server" Text="None" OnClick="LinkButtonNone_Click" />
				</HeaderTemplate>
				<ItemTemplate>
					<asp:CheckBox ID="CheckBoxRowSelected" runat="server" />
					<asp:HiddenField ID="HiddenFieldRepID" runat="server" Value='<%# Eval("RepID") %>' />
				</ItemTemplate>
			</asp:TemplateField>
			<asp:BoundField DataField="Repository" HeaderText="Repository" />
			<asp:BoundField DataField="CurrentValue" HeaderText="Current Value" />
		</Columns>
	</asp:GridView>
	<asp:Button ID="ButtonOK" runat="server" Text="Apply Now" Visible="false" OnClick="ButtonOK_Click" />
	<asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_Click" />
</div>
<div id="divNoRepositories" runat="server" visible="false">
	No <asp:Label ID="LabelOther" runat="server" Text="other" /> repositories need this value.
	<asp:Button ID="ButtonNoRepositories" runat="server" Text="OK" OnClick="ButtonCancel_Click" />
</div>
