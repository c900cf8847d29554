namespace VaultLib
{
   /// <summary>
   /// The answer to an obliterate request (travels over SOAP).
   /// </summary>
   public class VaultResponseObliterate : VaultResponseItem
   {
      public VaultResponseObliterate()
      {
      }

      /// <summary>Paths destroyed.</summary>
      public string[] ObliteratedObjects;

      /// <summary>Branches that kept the item from being destroyed.</summary>
      public string[] BranchedConflicts;
   }
}
