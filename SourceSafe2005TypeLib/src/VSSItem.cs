namespace SourceSafe2005TypeLib
{
    /// <summary>
    /// The item type that the collections, versions and tree walks hand out.
    /// </summary>
    public interface VSSItem : IVSSItemOld1
    {
    }
}
