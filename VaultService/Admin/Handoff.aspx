<%@ Page Language="C#" MasterPageFile="~/AdminMaster.Master" Inherits="VaultService.Admin.Handoff" Title="Handoff" %>
<%@ Register TagPrefix="vs" TagName="WebRepository" Src="~/UserControls/Repository.ascx" %>
<asp:Content ID="ContentHandoff" ContentPlaceHolderID="ContentPlaceHolderOnAdminMaster" runat="server">
	<asp:Panel ID="Panel1" runat="server">
		<asp:Wizard ID="Wizard1" runat="server" DisplaySideBar="false" OnNextButtonClick="NextButtonClicked" OnPreviousButtonClick="PreviousButtonClicked">
			<WizardSteps>
				<asp:WizardStep ID="WizardStepVSS" runat="server" Title="VSS Folder" OnActivate="VSSPathLoaded">
					<p>Choose the VSS folder to hand off:</p>
					<vs:WebRepository ID="WebRepository2" runat="server" VSSMode="true" />
				</asp:WizardStep>
				<asp:WizardStep ID="WizardStepRepository" runat="server" Title="Repository">
					<p>Repository: <asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged" />
						<asp:LinkButton ID="LinkButton1" runat="server" Text="New Repository" OnClick="LinkButton1_Click" /></p>
					<asp:Panel ID="Panel2" runat="server">
						Repository name: <asp:TextBox ID="TextBox1" runat="server" />
						<asp:Button ID="Button1" runat="server" Text="Create" OnClick="Button1_Click" />
						<asp:Button ID="Button2" runat="server" Text="Cancel" />
					</asp:Panel>
					<ajax:ModalPopupExtender ID="ModalPopupExtender1" runat="server" TargetControlID="LinkButton1" PopupControlID="Panel2" CancelControlID="Button2" />
				</asp:WizardStep>
				<asp:WizardStep ID="WizardStepFolder" runat="server" Title="Repository Folder">
					<p>Choose the folder that receives the VSS folder:
						<asp:LinkButton ID="LinkButton2" runat="server" Text="New Folder" OnClick="LinkButton2_Click" /></p>
					<vs:WebRepository ID="WebRepository1" runat="server" />
					<asp:Panel ID="Panel3" runat="server">
						Folder: <asp:TextBox ID="TextBox2" runat="server" />
						<asp:Button ID="Button3" runat="server" Text="Create" OnClick="Button3_Click" />
						<asp:Button ID="Button4" runat="server" Text="Cancel" />
					</asp:Panel>
					<ajax:ModalPopupExtender ID="ModalPopupExtender2" runat="server" TargetControlID="LinkButton2" PopupControlID="Panel3" CancelControlID="Button4" />
				</asp:WizardStep>
				<asp:WizardStep ID="WizardStepWorking" runat="server" Title="Handoff" OnActivate="WorkingLoaded">
					<asp:Label ID="LabelImportPreview" runat="server" />
					<asp:Panel ID="PanelStartMessage" runat="server">Press Start to perform the Handoff.</asp:Panel>
					<asp:Button ID="Button5" runat="server" Text="Start" OnClientClick="return false;" />
					<asp:Label ID="LabelKickOffImport" runat="server" />
					<ajax:DynamicPopulateExtender ID="dp" runat="server" TargetControlID="LabelKickOffImport" PopulateTriggerControlID="Button5" ServiceMethod="KickOffImport" />
					<asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Conditional">
						<ContentTemplate>
							<asp:Timer ID="Timer1" runat="server" Interval="2000" Enabled="false" OnTick="Timer_Tick" />
							<asp:Label ID="LabelImportResult" runat="server" />
						</ContentTemplate>
					</asp:UpdatePanel>
					<ajax:DynamicPopulateExtender ID="DynamicPopulateExtender1" runat="server" TargetControlID="LabelImportResult" PopulateTriggerControlID="Button5" ServiceMethod="GetMessages" />
				</asp:WizardStep>
				<asp:WizardStep ID="WizardStepFinished" runat="server" Title="Finished" StepType="Complete" OnActivate="FinishedLoaded">
					<asp:Label ID="LabelFinished" runat="server" />
				</asp:WizardStep>
			</WizardSteps>
		</asp:Wizard>
	</asp:Panel>
</asp:Content>
