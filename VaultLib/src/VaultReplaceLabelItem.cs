namespace VaultLib
{
   /// <summary>
   /// A label to put in place of an existing one on an object (VaultService.ReplaceLabel; travels
   /// over SOAP).
   /// </summary>
   public class VaultReplaceLabelItem : VaultLabelItem
   {
      public VaultReplaceLabelItem()
      {
      }
   }
}
