namespace VaultLib
{
   /// <summary>
   /// Flags of an item in the server's item queries; the low bits are the object type.
   /// </summary>
   public class VaultItemFlags
   {
      /// <summary>The item is a folder.</summary>
      public const ushort ItemFlagFolder = 1;
      /// <summary>The item is a file.</summary>
      public const ushort ItemFlagFile = 2;
   }
}
