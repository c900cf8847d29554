namespace VaultNotifyService
{
    public partial class VaultNotifyManager
    {
        /// <summary>
        /// A manager over the given data store that reads no settings and starts no threads: the
        /// notification steps run only when called.
        /// </summary>
        internal VaultNotifyManager(IVaultNotifyDataStore vaultNotifyDataStore)
        {
            _vaultNotifyDataStore = vaultNotifyDataStore;
        }
    }
}
