using System;

namespace VaultLib
{
   /// <summary>
   /// Status codes of the server's file and rights operations.
   /// </summary>
   public enum VaultServerErrors
   {
      /// <summary>The operation succeeded.</summary>
      OK = 0,
      /// <summary>The operation failed.</summary>
      ERROR = 1170,
      /// <summary>The user lacks the rights.</summary>
      ACCESS_DENIED = 1171,
      /// <summary>Reading the rights failed.</summary>
      GET_RIGHTS_FAIL = 1172,
      /// <summary>Querying the folder failed.</summary>
      QRY_FOLDER_FAIL = 1173,
      /// <summary>Setting the history failed.</summary>
      HISTORY_SET_FAIL = 1174,
      /// <summary>Making the snapshot failed.</summary>
      FILE_SNAPSHOT_FAIL = 1175,
      /// <summary>Undeleting failed (the next four codes are the undelete's sub-errors).</summary>
      FILE_UNDEL_FAIL = 1176
   }
}
