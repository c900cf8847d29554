using System;

namespace VaultLib
{
   /// <summary>
   /// Constants shared by the server's layers: result codes, the path separator, string lengths.
   /// </summary>
   public sealed class VaultConstants
   {
      /// <summary>The call succeeded.</summary>
      public const int NO_ERROR = 0;
      /// <summary>The call succeeded.</summary>
      public const int VERR_OK = NO_ERROR;
      /// <summary>Separator of repository path parts.</summary>
      public const char PATH_SEPARATOR = '/';
      /// <summary>Bytes of a binary GUID.</summary>
      public const int SIZEOF_GUIDv2 = 16;
      /// <summary>Longest path or label string sent to the database.</summary>
      public const int VAULT_MAX_STRING_LEN = 1024;
      /// <summary>Longest query ID.</summary>
      public const int VAULT_QRY_ID_LEN = 64;
      /// <summary>Longest session ID.</summary>
      public const int VAULT_SESSION_ID_LEN = 64;

      private VaultConstants() {}
   }
}
