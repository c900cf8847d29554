using System;

namespace VaultLib
{
   /// <summary>
   /// Result codes of the user, group and list calls of the Fortress data layer (0 is success).
   /// Callers turn them into int with Convert.ToInt32.
   /// </summary>
   public enum Errors
   {
      Success = 0,
      UnknownError = 1100,
      AuthUIDInvalid = 1006,
      AccessDenied = 1009,
      AuthorityViolation = 1010,
      ListFailed = 1203,
      ModifyFailed = 1204,
      DeleteFailed = 1205,
      AddGroupFailed = 1206,
      BadGroupID = 1405,
      BadUser = 1406,
      UserExists = 1108,
      BadMilestoneName = 1109,
      /// <summary>No error (the admin pages' name of Success).</summary>
      NONE = Success
   }
}
