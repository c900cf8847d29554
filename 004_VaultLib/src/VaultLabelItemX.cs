namespace VaultLib
{
   /// <summary>
   /// One label and the item it is applied to (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultLabelItemX
   {
      public VaultLabelItemX()
      {
      }
   }
}
