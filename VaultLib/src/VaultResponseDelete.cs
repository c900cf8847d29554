namespace VaultLib
{
   /// <summary>
   /// The answer to a delete (travels over SOAP).
   /// </summary>
   public class VaultResponseDelete : VaultResponseItem
   {
      public VaultResponseDelete()
      {
      }

      /// <summary>Deletion record the delete made.</summary>
      public long DeletionID;
   }
}
