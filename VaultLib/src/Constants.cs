using System;

namespace VaultLib
{
   /// <summary>
   /// Sizes of string parameters and return values shared by the services.
   /// </summary>
   public sealed class Constants
   {
      /// <summary>Longest authentication token (a session GUID in text form fits).</summary>
      public const int AUTHTOKENMAXLEN = 256;
      /// <summary>Longest query token (paged query results).</summary>
      public const int QUERYTOKENMAXLEN = 256;
      /// <summary>Longest project name.</summary>
      public const int PROJECTNAMEMAXLEN = 128;
      /// <summary>Longest project description.</summary>
      public const int PROJECTDESCRIPTIONMAXLEN = 512;

      /// <summary>A stored procedure succeeded.</summary>
      public const int ERROR_SUCCESS = 0;
      /// <summary>A stored procedure hit a constraint (SQL Server error 547).</summary>
      public const int ERROR_DB_INTEGRITY_CONSTRAINT_ERROR = 547;

      private Constants() {}

      /// <summary>No error (the data layer's success code).</summary>
      public const int VAULT_E_NOERROR = 0;
      /// <summary>An error of unknown kind.</summary>
      public const int VAULT_E_UNKNOWN = 1260;
      /// <summary>An item with the name exists already.</summary>
      public const int VAULT_E_NAMEEXISTS = 1261;
      /// <summary>No folder fits as the parent of the item.</summary>
      public const int VAULT_E_NOSUITABLEPARENT = 1262;

      /// <summary>The log level at which the data layer logs verbosely (the log manager's full level).</summary>
      public const int VAULT_LOG_VERBOSE = 1;

      /// <summary>Object version flag: a branch (the property bits of the tree rows).</summary>
      public const int OBJVER_BRANCHED_FLAG = 4;
      /// <summary>Object version flag: a snapshot.</summary>
      public const int OBJVER_SNAPSHOT_FLAG = 8;
      /// <summary>Object version flag: virtual.</summary>
      public const int OBJVER_VIRTUAL_FLAG = 16;

      /// <summary>The folder rights of an administrator (every right bit).</summary>
      public const int ADMINISTER_RIGHTS = 7;

      /// <summary>Transaction action of an added item (the tree objects' TxAction).</summary>
      public const int VAULT_TX_ITEM_ADD = 2;
      /// <summary>Transaction action of the root of an added branch.</summary>
      public const int VAULT_TX_ITEM_TYPE_ADDBRANCHROOT = VAULT_TX_ITEM_ADD;
      /// <summary>Transaction action of a branched item.</summary>
      public const int VAULT_TX_ITEM_TYPE_BRANCH = 5;
      /// <summary>Transaction item type (stored) of a folder added by branching.</summary>
      public const int VAULT_TX_ADDED_BRANCH_FOLDER = (int)TX_ACTIONS.COPIED;
   }
}
