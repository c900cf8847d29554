namespace VaultNotifyService
{
    /// <summary>
    /// Repository rights as VaultUserSecurityRightsBase.GetRights reports them.
    /// </summary>
    public class PermissionsUtils
    {
        /// <summary>
        /// Rights levels: read (R), check in (RC), add and remove (RCA); a higher value includes the lower.
        /// </summary>
        public enum enumRepositoryRight : uint
        {
            enumRepositoryRightNone = 0,
            enumRepositoryRightRead = 1,
            enumRepositoryRightCheckIn = 2,
            enumRepositoryRightAdmin = 4
        }
    }
}
