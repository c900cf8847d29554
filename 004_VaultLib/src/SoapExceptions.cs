namespace VaultLib
{
   /// <summary>
   /// Texts for the status codes the server returns (in its replies or in its SOAP faults).
   /// </summary>
   public class SoapExceptions
   {
      /// <summary>
      /// The text of a server status code, for a message to the user or the log.
      /// </summary>
      public static string GetSoapExceptionMessage(int nStatusCode)
      {
         return string.Format("The server refused the request (status {0}).", nStatusCode);
      }
   }
}
