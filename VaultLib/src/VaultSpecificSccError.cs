using System;

namespace VaultLib
{
   /// <summary>
   /// Source-control specific error codes.
   /// </summary>
   public enum VaultSpecificSccError
   {
      /// <summary>An item with the undeleted item's name exists already.</summary>
      SPN_E_UNDELETE_NAME_CONFLICT = 1180
   }
}
