namespace SourceSafe2005TypeLib
{
    /// <summary>
    /// The first item interface of the type library; IVSSItemOld1 extends it with the item's
    /// properties and methods.
    /// </summary>
    public interface IVSSItemOld
    {
    }
}
