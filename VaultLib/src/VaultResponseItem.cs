using System.Xml.Serialization;

namespace VaultLib
{
   /// <summary>
   /// The server's answer to one request (travels over SOAP; the kinds of answer are listed so
   /// they travel in one array).
   /// </summary>
   [XmlInclude(typeof(VaultResponseAddFile)), XmlInclude(typeof(VaultResponseAddFolder)), XmlInclude(typeof(VaultResponseCheckIn)),
    XmlInclude(typeof(VaultResponseDelete)), XmlInclude(typeof(VaultResponseRollback)), XmlInclude(typeof(VaultResponseChangeProperty)),
    XmlInclude(typeof(VaultResponseObliterate)), XmlInclude(typeof(VaultResponseGetFile)),
    XmlInclude(typeof(VaultResponseChangeExtProperty))]
   public class VaultResponseItem
   {
      public VaultResponseItem()
      {
      }

      /// <summary>
      /// An answer with the given status.
      /// </summary>
      public VaultResponseItem(int nStatus)
      {
         Status = nStatus;
      }

      /// <summary>Result of the request: 0 for success, else an error code.</summary>
      public int Status;
   }
}
