<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Licenses" Title="Licenses" %>
<asp:Content ID="ContentLicenses" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:LinkButton ID="LinkButtonHidden" runat="server" style="display:none" />
	<asp:LinkButton ID="LinkButtonHidden2" runat="server" style="display:none" />
	<asp:Panel ID="Panel1" runat="server" style="display:none">
		<p>The serial number has been added. Users can now be imported from a Visual SourceSafe database through a hand-off source.</p>
		<asp:Button ID="Button3" runat="server" Text="Hand-off Sources" OnClick="Button3_Click" />
		<asp:Button ID="Button4" runat="server" Text="Close" />
	</asp:Panel>
	<ajax:ModalPopupExtender ID="ModalPopupExtender2" runat="server" TargetControlID="LinkButtonHidden" PopupControlID="Panel1" CancelControlID="Button4" />
	<asp:MultiView ID="MultiViewLicenses" runat="server" ActiveViewIndex="0">
		<asp:View ID="ViewLicenses" runat="server">
			<p>
				Licenses: <asp:Label ID="LabelTotalLicenses" runat="server" />
				<span id="spanTotalWebLicenses" runat="server">Web-only licenses: <asp:Label ID="LabelTotalWebLicenses" runat="server" /></span>
				Active users: <asp:Label ID="LabelNumActiveUsers" runat="server" />
				<span id="spanNumWebUsers" runat="server">Active web-only users: <asp:Label ID="LabelNumWebUsers" runat="server" /></span>
				<asp:HyperLink ID="faqLink" runat="server" Text="Licensing FAQ" />
			</p>
			<vwl:CustomCaption ID="cc1" runat="server" Text="Add a serial number" />
			<asp:TextBox ID="TextBoxSerialNumber" runat="server" />
			<asp:Button ID="ButtonAdd" runat="server" Text="Add" OnClick="ButtonAdd_Click" />
			<vwl:CustomCaption ID="cc2" runat="server" Text="Serial numbers" />
			<asp:ObjectDataSource ID="ObjectDataSourceLicenses" runat="server" TypeName="VaultWebLib.LicenseData" SelectMethod="Select" />
			<asp:GridView ID="GridViewLicenses" runat="server" DataSourceID="ObjectDataSourceLicenses" AutoGenerateColumns="false">
				<Columns>
					<asp:BoundField DataField="Serial" HeaderText="Serial Number" />
					<asp:BoundField DataField="Count" HeaderText="Users" />
					<asp:BoundField DataField="Type" HeaderText="Type" />
					<asp:BoundField DataField="Expires" HeaderText="Expires" />
					<asp:BoundField DataField="Info" HeaderText="Information" />
					<asp:HyperLinkField Text="Delete" DataNavigateUrlFields="Serial" DataNavigateUrlFormatString="Licenses.aspx?delete={0}" />
				</Columns>
			</asp:GridView>
		</asp:View>
		<asp:View ID="ViewConfirmDelete" runat="server">
			Delete the serial number <%= Server.HtmlEncode(Request.Params["delete"]) %>?
			<asp:Button ID="ButtonDelete" runat="server" Text="Delete" OnClick="ButtonDelete_Click" />
			<asp:Button ID="ButtonCancel" runat="server" Text="Cancel" OnClick="ButtonCancel_Click" />
		</asp:View>
	</asp:MultiView>
</asp:Content>
