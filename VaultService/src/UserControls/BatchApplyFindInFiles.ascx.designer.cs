namespace VaultService.UserControls
{
    public partial class BatchApplyFindInFiles
    {
        protected global::System.Web.UI.WebControls.Label LabelNewValue;
        protected global::System.Web.UI.WebControls.ObjectDataSource _dsFindInFilesRepositories;
        protected global::System.Web.UI.WebControls.MultiView _mvBatchApply;
        protected global::System.Web.UI.WebControls.View _viewRepositories;
        protected global::VaultWebLib.CustomCaption vwl1;
        protected global::System.Web.UI.WebControls.GridView _grdViewRepositories;
        protected global::System.Web.UI.WebControls.Button ButtonOK;
        protected global::System.Web.UI.WebControls.Button ButtonCancel;
        protected global::System.Web.UI.WebControls.View _viewPurgeWarning;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPurgeWarning;
        protected global::System.Web.UI.WebControls.Label _lblPurgeWarning;
        protected global::System.Web.UI.WebControls.Button ButtonPurgeOK;
        protected global::System.Web.UI.WebControls.Button ButtonPurgeCancel;
        protected global::System.Web.UI.WebControls.View _viewNoRepositories;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divNoRepositories;
        protected global::System.Web.UI.WebControls.Label LabelOther;
        protected global::System.Web.UI.WebControls.Button ButtonNoRepositories;
        protected global::System.Web.UI.WebControls.View _viewError;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divError;
        protected global::System.Web.UI.WebControls.Label _lblError;
        protected global::System.Web.UI.WebControls.Button ButtonError;
    }
}
