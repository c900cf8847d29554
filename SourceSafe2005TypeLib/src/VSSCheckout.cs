namespace SourceSafe2005TypeLib
{
    /// <summary>
    /// The checkout type that IVSSCheckouts hands out.
    /// </summary>
    public interface VSSCheckout : IVSSCheckout
    {
    }
}
