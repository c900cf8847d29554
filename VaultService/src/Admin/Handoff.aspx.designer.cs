namespace VaultService.Admin
{
    public partial class Handoff
    {
        protected global::System.Web.UI.WebControls.Panel Panel1;
        protected global::System.Web.UI.WebControls.Wizard Wizard1;
        protected WebRepository WebRepository2;
        protected global::System.Web.UI.WebControls.Panel Panel2;
        protected global::System.Web.UI.WebControls.TextBox TextBox1;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.WebControls.Button Button2;
        protected global::AjaxControlToolkit.ModalPopupExtender ModalPopupExtender1;
        protected global::System.Web.UI.WebControls.DropDownList DropDownList1;
        protected global::System.Web.UI.WebControls.LinkButton LinkButton1;
        protected global::System.Web.UI.WebControls.Panel Panel3;
        protected global::System.Web.UI.WebControls.TextBox TextBox2;
        protected global::System.Web.UI.WebControls.Button Button3;
        protected global::System.Web.UI.WebControls.Button Button4;
        protected global::AjaxControlToolkit.ModalPopupExtender ModalPopupExtender2;
        protected global::System.Web.UI.WebControls.LinkButton LinkButton2;
        protected WebRepository WebRepository1;
        protected global::System.Web.UI.WebControls.Panel PanelStartMessage;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.Label LabelImportPreview;
        protected global::System.Web.UI.WebControls.Button Button5;
        protected global::System.Web.UI.WebControls.Label LabelKickOffImport;
        protected global::System.Web.UI.WebControls.Label LabelImportResult;
        protected global::AjaxControlToolkit.DynamicPopulateExtender dp;
        protected global::AjaxControlToolkit.DynamicPopulateExtender DynamicPopulateExtender1;
        protected global::System.Web.UI.Timer Timer1;
        protected global::System.Web.UI.WebControls.Label LabelFinished;
    }
}
