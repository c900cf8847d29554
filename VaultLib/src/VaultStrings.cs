using System;

namespace VaultLib
{
   /// <summary>
   /// Lengths of the string and binary values the server passes to the database.
   /// </summary>
   public sealed class VaultStrings
   {
      /// <summary>Longest session ID.</summary>
      public const int MAX_SESSIONID_SIZE = 64;
      /// <summary>Longest lower-case item path.</summary>
      public const int MAX_LCITEM_PATH_LENGTH = 1024;
      /// <summary>Longest plugin name.</summary>
      public const int MAX_PLUGIN_NAME_SIZE = 256;
      /// <summary>Bytes of a binary GUID.</summary>
      public const int NUM_BYTES_IN_GUID = 16;

      private VaultStrings() {}
   }
}
