namespace VaultLib
{
   /// <summary>
   /// Versions of the server and of what it runs on, for technical support (travels over SOAP).
   /// </summary>
   public class VaultServiceVersion : VaultServiceVersionBase
   {
      public VaultServiceVersion()
      {
      }

      /// <summary>Name of the server product.</summary>
      public string ProductName = Brander.ProductName;
      /// <summary>File version of the server's assembly.</summary>
      public string BuildVersion;
      /// <summary>Version of the .NET runtime.</summary>
      public string DotNetVersion;
      /// <summary>Version of the database server.</summary>
      public string DBMSVersion;
      /// <summary>Name of the operating system.</summary>
      public string OSVersionCaption;
      /// <summary>Version of the operating system.</summary>
      public string OSVersionVersion;
      /// <summary>Service pack of the operating system ("major.minor").</summary>
      public string OSVersionServicePack;
      /// <summary>Time zone of the server.</summary>
      public string TimeZone;
   }
}
