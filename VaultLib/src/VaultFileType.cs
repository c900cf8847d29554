namespace VaultLib
{
   /// <summary>
   /// Sort order of a file's version list (none given).
   /// </summary>
   public class VaultFileType
   {
      /// <summary>No particular order.</summary>
      public const uint UNKNOWN = 0;
   }
}
