namespace SourceSafe2005TypeLib
{
    /// <summary>
    /// The user type that IVSSUsers hands out.
    /// </summary>
    public interface VSSUser : IVSSUser
    {
    }
}
