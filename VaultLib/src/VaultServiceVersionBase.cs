using System.Xml.Serialization;

namespace VaultLib
{
   /// <summary>
   /// The version of the server's interface, which every caller may ask for (travels over SOAP;
   /// VaultServiceVersion adds the details a logged-in user gets).
   /// </summary>
   [XmlInclude(typeof(VaultServiceVersion))]
   public class VaultServiceVersionBase
   {
      public VaultServiceVersionBase()
      {
      }

      /// <summary>Version of the server's interface.</summary>
      public string Version;
   }
}
