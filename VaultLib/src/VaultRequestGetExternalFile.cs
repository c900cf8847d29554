namespace VaultLib
{
   /// <summary>
   /// A request to download a file from the external source (SourceSafe) it was imported from
   /// (travels over SOAP).
   /// </summary>
   public class VaultRequestGetExternalFile : VaultRequestGetFile
   {
      public VaultRequestGetExternalFile()
      {
      }

      /// <summary>Version in the external source.</summary>
      public int ExternalVersion;
      /// <summary>Label in the external source (instead of a version).</summary>
      public string ExternalLabel;
   }
}
