using System;

namespace VaultLib
{
   /// <summary>
   /// Values shared by the server's file operations.
   /// </summary>
   public sealed class VaultUtils
   {
      private VaultUtils() {}

      /// <summary>
      /// End-of-line settings of a file version, as stored; values above Undefined are real
      /// settings.
      /// </summary>
      public enum EOLID
      {
         /// <summary>Keep the setting the file has.</summary>
         Unchanged = -1,
         /// <summary>No setting stored.</summary>
         Undefined = 0
      }
   }
}
