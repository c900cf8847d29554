namespace VaultService {
    using System;
    
    
    /// <summary>
    ///Repository 的控件類別。
    ///</summary>
    public partial class WebRepository {
        
        /// <summary>
        /// NotifySelectionChanged 事件。
        /// </summary>
        public event System.EventHandler NotifySelectionChanged;
        
        /// <summary>
        /// RepositoryTree1 控制項。
        /// </summary>
        /// <remarks>
        /// 自動產生的欄位。
        /// 若要進行變更，請將欄位宣告從 Designer 檔案移到分割檔。
        /// </remarks>
        public global::VaultWebLib.RepositoryTree RepositoryTree1;
        
        /// <summary>
        /// RepositoryDataSource1 控制項。
        /// </summary>
        /// <remarks>
        /// 自動產生的欄位。
        /// 若要進行變更，請將欄位宣告從 Designer 檔案移到分割檔。
        /// </remarks>
        public global::VaultWebLib.RepositoryDataSource RepositoryDataSource1;
    }
}
