using System.Collections;

namespace SourceSafe2005TypeLib
{
    /// <summary>
    /// The checkouts of one file, enumerable like the other collections of the type library.
    /// </summary>
    public interface IVSSCheckouts : IEnumerable
    {
        int Count { get; }
        VSSCheckout this[object sItem] { get; }
    }
}
