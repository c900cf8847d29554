namespace SourceSafe2005TypeLib
{
    /// <summary>
    /// The version interface that VSSVersion and VSSVersionClass implement; its slots are those of
    /// IVSSVersionOld.
    /// </summary>
    public interface IVSSVersion : IVSSVersionOld
    {
    }
}
