namespace VaultNotifyService
{
    /// <summary>
    /// Status of a data-store call; other values are the 11xx error codes the data store returns.
    /// </summary>
    public enum DBStatus
    {
        ERROR_NONE = 0
    }
}
