namespace VaultLib
{
   /// <summary>
   /// The answer to an add-file request (travels over SOAP).
   /// </summary>
   public class VaultResponseAddFile : VaultResponseItem
   {
      /// <summary>A response with a new token, under which the client uploads the file's content.</summary>
      public VaultResponseAddFile()
      {
         FileToken = System.Guid.NewGuid().ToString();
      }

      /// <summary>Token of the upload the file content comes from.</summary>
      public string FileToken;
   }
}
