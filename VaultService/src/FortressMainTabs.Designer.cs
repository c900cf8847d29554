namespace VaultService {
    /// <summary>
    ///FortressMainTabs 的控件類別。
    ///</summary>
    public partial class FortressMainTabs {
        
        /// <summary>
        /// bugtracking 控制項。
        /// </summary>
        /// <remarks>
        /// 自動產生的欄位。
        /// 若要進行變更，請將欄位宣告從 Designer 檔案移到分割檔。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl bugtracking;
        
        /// <summary>
        /// HyperLinkBugTracking 控制項。
        /// </summary>
        /// <remarks>
        /// 自動產生的欄位。
        /// 若要進行變更，請將欄位宣告從 Designer 檔案移到分割檔。
        /// </remarks>
        protected global::System.Web.UI.WebControls.HyperLink HyperLinkBugTracking;
        
        /// <summary>
        /// scc 控制項。
        /// </summary>
        /// <remarks>
        /// 自動產生的欄位。
        /// 若要進行變更，請將欄位宣告從 Designer 檔案移到分割檔。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl scc;
        
        /// <summary>
        /// HyperLinkSCC 控制項。
        /// </summary>
        /// <remarks>
        /// 自動產生的欄位。
        /// 若要進行變更，請將欄位宣告從 Designer 檔案移到分割檔。
        /// </remarks>
        protected global::System.Web.UI.WebControls.HyperLink HyperLinkSCC;
        
        /// <summary>
        /// admin 控制項。
        /// </summary>
        /// <remarks>
        /// 自動產生的欄位。
        /// 若要進行變更，請將欄位宣告從 Designer 檔案移到分割檔。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl admin;
        
        /// <summary>
        /// HyperLinkAdmin 控制項。
        /// </summary>
        /// <remarks>
        /// 自動產生的欄位。
        /// 若要進行變更，請將欄位宣告從 Designer 檔案移到分割檔。
        /// </remarks>
        protected global::System.Web.UI.WebControls.HyperLink HyperLinkAdmin;
    }
}
