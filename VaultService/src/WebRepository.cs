namespace VaultService
{
    using VaultServiceAPILib;
    using VaultServiceBase;

    public partial class WebRepository
    {
        /// <summary>
        /// Drops the repository's tree from the server's tree cache, so it is read again from the
        /// database, and fills the selected folder of the tree again.
        /// </summary>
        public void RefreshCache()
        {
            VaultTreeManager treeManager = (VaultTreeManager)ApplicationState.Instance["TreeManager"];
            int nRepID = RepID;
            if (treeManager != null && nRepID > 0)
            {
                treeManager.FlushRepositoryFromCache(nRepID);
            }
            RepositoryTree1.RepositoryTree_TreeNodeRefresh(SelectedPath ?? "$");
        }
    }
}
