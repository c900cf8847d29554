namespace VaultServiceBase
{
	/// <summary>
	/// TxAction values given to reference copies of tree objects made for a transaction. They lie
	/// above every request type, so a copied object is never taken for an unchanged one.
	/// </summary>
	public class VaultObjMoveFlags
	{
		public const int MakeCopy = 0x10000;
		public const int ReplaceFolderEntries = 0x20000;
		public const int CompressRevParents = 0x40000;
	}
}
