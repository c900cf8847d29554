namespace VaultLib
{
   /// <summary>
   /// A request to download a file of a shelveset (travels over SOAP).
   /// </summary>
   public class VaultRequestGetShelvedFile : VaultRequestGetFile
   {
      protected ShelvesetItem _ssItem;

      public VaultRequestGetShelvedFile()
      {
      }

      /// <summary>The shelved item.</summary>
      public ShelvesetItem Item
      {
         get { return _ssItem; }
         set { _ssItem = value; }
      }

      /// <summary>Shelveset id.</summary>
      public long SsId;
      /// <summary>Repository of the shelveset.</summary>
      public int RepId;
   }
}
