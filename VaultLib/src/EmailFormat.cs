namespace VaultLib
{
   /// <summary>
   /// Format of an e-mail body.
   /// </summary>
   public enum EmailFormat
   {
      PlainText,
      Html
   }
}
