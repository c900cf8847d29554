namespace VaultServiceBase
{
	/// <summary>
	/// An item carried by a label (travels over SOAP). It is kept in VaultLabeledItemColl.
	/// </summary>
	public class VaultLabeledItem
	{
		public VaultLabeledItem()
		{
		}
	}
}
