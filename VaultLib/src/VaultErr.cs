using System;

namespace VaultLib
{
   /// <summary>
   /// Result codes of the server's SQL data layer (its methods return them as int).
   /// </summary>
   public enum VaultErr
   {
      /// <summary>The operation succeeded.</summary>
      Success = 0,
      /// <summary>The operation succeeded (the name the older methods use).</summary>
      kOK = Success,
      /// <summary>The operation failed.</summary>
      Failure = 1100,
      /// <summary>A failure with no more specific code.</summary>
      ErrGeneric = 1101,
      /// <summary>No open database connection.</summary>
      kNotConnected = 1102,
      /// <summary>A query or stored procedure failed.</summary>
      kQueryError = 1103,
      /// <summary>A database command failed while running.</summary>
      kSQLOperationFailed = 1104,
      /// <summary>The operation could not be done.</summary>
      kOperationFailed = 1105,
      /// <summary>The operation could not be done.</summary>
      ErrOperationFailed = kOperationFailed,
      /// <summary>An update changed nothing or failed.</summary>
      kUpdateFailed = 1106,
      /// <summary>The item asked for does not exist.</summary>
      kItemNotFound = 1107,
      /// <summary>The object asked for does not exist.</summary>
      kObjectDoesNotExist = 1109,
      /// <summary>The login or password is wrong.</summary>
      kInvalidLogin = VaultServiceCodes.ERROR_LOGINFAILED,
      /// <summary>The user is not authenticated.</summary>
      kUserNotAuthenticated = 1112,
      /// <summary>The transaction is not valid.</summary>
      kTxInvalid = 1113,
      /// <summary>The transaction changes nothing.</summary>
      kTxNoChange = 1114,
      /// <summary>Writing the transaction's journal entry failed.</summary>
      kLogicalJournalWriteFailed = 1115,
      /// <summary>Cloaking the folder failed.</summary>
      kCloakFolderFailed = 1116,
      /// <summary>Obliterating the folder failed.</summary>
      kObliterateFSFolderFailed = 1117,
      /// <summary>Destroying the item would break a branch made from it.</summary>
      kDestroyWouldCauseBranchConflicts = 1118,
      /// <summary>The transaction was rolled back.</summary>
      ErrRollback = 1119,
      /// <summary>There is nothing to store.</summary>
      ErrNoChangeToStore = 1120,
      /// <summary>The name is already used.</summary>
      ErrNameExists = 1121,
      /// <summary>The data is already stored.</summary>
      ErrDataAlreadyExists = 1122,
      /// <summary>The label does not exist.</summary>
      ErrNoSuchLabel = 1123,
      /// <summary>The folder is not cloaked.</summary>
      ErrNotCloaked = 1124,
      /// <summary>Reading an object's properties failed.</summary>
      ErrGettingProperties = 1125,
      /// <summary>Writing an object's properties failed.</summary>
      ErrSettingProperties = 1126,
      /// <summary>Reading a label's dates failed.</summary>
      ErrGettingLabelDates = 1127,
      /// <summary>Listing the objects not loaded failed.</summary>
      ErrListingUnloadedObjs = 1128
   }
}
