<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Admin.Milestone" Title="Milestone" %>
<asp:Content ID="ContentMilestone" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:MultiView ID="MultiViewMilestone" runat="server" ActiveViewIndex="0">
		<asp:View ID="ViewMilestone" runat="server">
			<vwl:CustomCaption ID="cc1" runat="server" />
			<table>
				<tr id="trMilestoneName" runat="server"><td>Name:</td><td>
					<asp:TextBox ID="TextBoxMilestoneName" runat="server" />
					<asp:RequiredFieldValidator ID="RequiredFieldValidatorName" runat="server" ControlToValidate="TextBoxMilestoneName" ErrorMessage="A name is required." />
					<asp:RegularExpressionValidator ID="RegularExpressionValidatorName" runat="server" ControlToValidate="TextBoxMilestoneName" ValidationExpression=".{1,128}" ErrorMessage="The name may hold up to 128 characters." />
				</td></tr>
				<tr id="trMilestoneDate" runat="server"><td>Goal date:</td><td>
					<asp:TextBox ID="TextBoxMilestoneDate" runat="server" />
					<asp:ImageButton ID="ImageButtonCalendar" runat="server" AlternateText="Calendar" OnClick="ImageButtonCalendar_Click" CausesValidation="false" />
					<asp:RequiredFieldValidator ID="RequiredFieldValidatorDate" runat="server" ControlToValidate="TextBoxMilestoneDate" ErrorMessage="A goal date is required." />
					<asp:Label ID="LabelGoalDateError" runat="server" Text="The goal date is not a valid date (e.g. 05-Mar-2027)." />
				</td></tr>
				<tr id="trCalendarRow" runat="server"><td></td><td><asp:Calendar ID="Calendar1" runat="server" OnSelectionChanged="Calendar1_SelectionChanged" /></td></tr>
				<tr id="trDescriptionRow" runat="server"><td>Description:</td><td><asp:TextBox ID="TextBoxMilestoneDescription" runat="server" TextMode="MultiLine" /></td></tr>
				<tr id="trCheckBoxActive" runat="server"><td></td><td><asp:CheckBox ID="CheckBoxActive" runat="server" Text="Active" /></td></tr>
			</table>
			<asp:Button ID="ButtonSubmit" runat="server" Text="Save" OnClick="ButtonSubmit_Click" />
		</asp:View>
		<asp:View ID="ErrorView" runat="server">
			<asp:Label ID="LabelError" runat="server" />
			<asp:Button ID="ButtonReturn" runat="server" Text="Return" OnClick="ButtonReturn_Click" CausesValidation="false" />
		</asp:View>
	</asp:MultiView>
</asp:Content>
