namespace VaultNotifyService
{
    /// <summary>
    /// Success code of the data store's SQL calls (failures are 1100 to 1104).
    /// </summary>
    public enum VaultReplErrors
    {
        ERROR_SUCCESS = 0
    }
}
