namespace VaultNotifyService
{
    /// <summary>
    /// Access of a work item or project as the work-item database reports it.
    /// </summary>
    public enum ItemAccessType
    {
        Public = 1,
        Private = 2
    }
}
