namespace SourceSafe2005TypeLib
{
    /// <summary>
    /// The checkout interface that VSSCheckoutClass implements; its slots are those of IVSSCheckoutOld.
    /// </summary>
    public interface IVSSCheckout : IVSSCheckoutOld
    {
    }
}
