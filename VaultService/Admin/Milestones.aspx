<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Admin.Milestones" Title="Milestones" %>
<asp:Content ID="ContentMilestones" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<vwl:CustomCaption ID="cc1" runat="server" Text="Milestones" />
	<asp:HyperLink ID="HyperLinkAdd" runat="server" Enabled="false" Text="Add Milestone" />
	<asp:ObjectDataSource ID="ObjectDataSourceMilestones" runat="server" TypeName="VaultWebLib.MilestoneData" SelectMethod="Select" />
	<vwl:GridViewToujours ID="GridViewMilestones" runat="server" DataSourceID="ObjectDataSourceMilestones" AutoGenerateColumns="false"
		OnRowCreated="GridViewMilestones_RowCreated">
		<Columns>
			<asp:HyperLinkField DataTextField="Name" HeaderText="Milestone" DataNavigateUrlFields="PID,ID" DataNavigateUrlFormatString="Milestone.aspx?pid={0}&amp;mid={1}" />
			<asp:BoundField DataField="GoalDate" HeaderText="Goal Date" />
			<asp:BoundField DataField="Description" HeaderText="Description" />
			<asp:CheckBoxField DataField="Active" HeaderText="Active" />
			<asp:TemplateField HeaderText="Delete" Visible="false">
				<ItemTemplate>
					<asp:LinkButton ID="LinkButtonDelete" runat="server" Text="Delete" />
					<asp:Panel ID="PanelConfirmDelete" runat="server">
						Delete the milestone <%# Eval("Name") %>?
						<asp:Button ID="ButtonDelete_OK" runat="server" Text="OK" CommandArgument='<%# Eval("ID") %>' OnClick="ButtonDelete_OK_Click" />
						<asp:Button ID="ButtonDelete_Cancel" runat="server" Text="Cancel" />
					</asp:Panel>
					<ajax:ModalPopupExtender ID="LinkButtonDelete_ModalPopupExtender" runat="server" TargetControlID="LinkButtonDelete"
						PopupControlID="PanelConfirmDelete" CancelControlID="ButtonDelete_Cancel" />
				</ItemTemplate>
			</asp:TemplateField>
		</Columns>
	</vwl:GridViewToujours>
</asp:Content>
