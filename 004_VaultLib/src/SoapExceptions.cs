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

      /// <summary>How often AsyncRetry tries a call before it lets the call's exception through.</summary>
      public const int AsyncRetryCount = 3;

      /// <summary>
      /// Runs fnCall and returns its status; a call that throws (for instance while a parallel
      /// request holds the data it needs) is tried again after a short pause, up to
      /// AsyncRetryCount times in all, and the last try's exception is thrown.
      /// </summary>
      public static int AsyncRetry(System.Func<int> fnCall)
      {
         for (int nTry = 1; ; nTry++)
         {
            try
            {
               return fnCall();
            }
            catch (System.Exception) when (nTry < AsyncRetryCount)
            {
               System.Threading.Thread.Sleep(100 * nTry);
            }
         }
      }
   }
}
