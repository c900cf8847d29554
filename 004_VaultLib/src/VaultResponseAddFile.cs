namespace VaultLib
{
   /// <summary>
   /// The answer to an add-file request (travels over SOAP).
   /// </summary>
   public class VaultResponseAddFile : VaultResponseItem
   {
      public VaultResponseAddFile()
      {
      }

      /// <summary>Token of the upload the file content comes from.</summary>
      public string FileToken;
   }
}
