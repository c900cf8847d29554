<%@ Page Language="C#" MasterPageFile="~/VaultWeb/VaultWebMaster.master" Inherits="VaultService.VaultWeb.Shelvesets" Title="Shelvesets" %>
<asp:Content ID="ContentShelvesets" ContentPlaceHolderID="ContentPlaceHolderOnVaultWeb" runat="server">
	<vwl:CustomCaption ID="cc1" runat="server">
		<asp:Panel ID="paneldropdown" runat="server">
			User: <asp:DropDownList ID="DropDownUserList" runat="server" AutoPostBack="true" />
			<asp:CheckBox ID="CheckBoxHideInactiveUsers" runat="server" Text="Hide inactive users" AutoPostBack="true" OnCheckedChanged="CheckChanged" />
		</asp:Panel>
		<asp:GridView ID="FoundShelvesets" runat="server" AutoGenerateColumns="false" AllowSorting="true" OnSorting="FoundShelvesets_Sorting">
			<Columns>
				<asp:TemplateField HeaderText="Name" SortExpression="Name">
					<ItemTemplate><%# GetShelveSetLink(HttpUtility.HtmlEncode(((VaultLib.ShelvesetSummary)Container.DataItem).Name), ((VaultLib.ShelvesetSummary)Container.DataItem).ShelvesetId, ((VaultLib.ShelvesetSummary)Container.DataItem).CreatorId) %></ItemTemplate>
				</asp:TemplateField>
				<asp:TemplateField HeaderText="Date" SortExpression="Date">
					<ItemTemplate><%# ((VaultLib.ShelvesetSummary)Container.DataItem).ShelveDate %></ItemTemplate>
				</asp:TemplateField>
				<asp:TemplateField HeaderText="Creator" SortExpression="Creator">
					<ItemTemplate><%# HttpUtility.HtmlEncode(((VaultLib.ShelvesetSummary)Container.DataItem).CreatorLogin) %></ItemTemplate>
				</asp:TemplateField>
				<asp:TemplateField HeaderText="Path" SortExpression="Path">
					<ItemTemplate><%# HttpUtility.HtmlEncode(((VaultLib.ShelvesetSummary)Container.DataItem).CommonAncestorPath) %></ItemTemplate>
				</asp:TemplateField>
				<asp:TemplateField HeaderText="Delete" Visible="false">
					<ItemTemplate>
						<asp:HiddenField ID="HiddenUserID" runat="server" Value='<%# ((VaultLib.ShelvesetSummary)Container.DataItem).CreatorId %>' />
						<asp:HiddenField ID="HiddenRepID" runat="server" Value='<%# ((VaultLib.ShelvesetSummary)Container.DataItem).RepositoryId %>' />
						<asp:HiddenField ID="HiddenShelvesetName" runat="server" Value='<%# ((VaultLib.ShelvesetSummary)Container.DataItem).Name %>' />
						<asp:Button ID="ButtonDelete" runat="server" Text="Delete" OnClick="PerformShelvesetDelete" />
					</ItemTemplate>
				</asp:TemplateField>
			</Columns>
		</asp:GridView>
	</vwl:CustomCaption>
</asp:Content>
