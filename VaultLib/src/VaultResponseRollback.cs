namespace VaultLib
{
   /// <summary>
   /// The answer to a rollback (travels over SOAP).
   /// </summary>
   public class VaultResponseRollback : VaultResponseItem
   {
      public VaultResponseRollback()
      {
      }
   }
}
