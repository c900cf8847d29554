using System.Web.Services.Protocols;

namespace VaultLib
{
   /// <summary>
   /// SOAP header that the work item tracking web service proxy sends with each call: it names the
   /// Vault web session on whose behalf the call is made.
   /// </summary>
   public class VaultAuth : SoapHeader
   {
      /// <summary>The Vault web session ID.</summary>
      public string VaultSessionID;
   }
}
