namespace VaultService.Admin
{
    public partial class Rebind
    {
        protected global::System.Web.UI.WebControls.Panel Panel1;
        protected global::System.Web.UI.WebControls.Label LabelFileTypes;
        protected WebRepository WebRepository1;
        protected global::AjaxControlToolkit.AnimationExtender AnimationExtender2;
        protected global::System.Web.UI.WebControls.Button Panel1NextButton;
        protected global::System.Web.UI.WebControls.Panel PanelStep2;
        protected global::System.Web.UI.WebControls.TextBox TextBoxServerURL;
        protected global::AjaxControlToolkit.AnimationExtender AnimationExtender3;
        protected global::System.Web.UI.WebControls.Button ButtonPanel2;
        protected global::System.Web.UI.WebControls.Panel PanelStep3;
        protected global::System.Web.UI.WebControls.Label LabelExplanation;
        protected global::VaultWebLib.CustomCaption cc1;
        protected global::System.Web.UI.WebControls.LinkButton LinkButtonSelectAll;
        protected global::System.Web.UI.WebControls.LinkButton LinkButtonSelectNone;
        protected global::System.Web.UI.WebControls.ObjectDataSource ObjectDataSourceSolutions;
        protected global::System.Web.UI.WebControls.GridView GridViewSolutions;
        protected global::System.Web.UI.WebControls.Button ButtonRebind;
        protected global::AjaxControlToolkit.AnimationExtender AnimationExtender1;
        protected global::System.Web.UI.WebControls.Panel FinishedPanel;
        protected global::System.Web.UI.WebControls.Label LabelCommitResults;
    }
}
