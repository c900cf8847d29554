namespace VaultNotifyService
{
    /// <summary>
    /// Codes the plugin's web methods return; a rejected security token gives 1027, data-store
    /// failures their own 11xx codes.
    /// </summary>
    public enum VaultPluginErrors
    {
        Success = 0,
        OperationFailed = 1
    }
}
