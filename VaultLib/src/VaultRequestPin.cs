namespace VaultLib
{
   /// <summary>
   /// A request to pin an item to a version (travels over SOAP).
   /// </summary>
   public class VaultRequestPin : VaultRequestItem
   {
      public VaultRequestPin()
      {
         _mtType = VaultRequestType.Pin;
      }

      /// <summary>Object version the item is pinned to.</summary>
      public long PinToObjVerID;
   }
}
