using System;

namespace VaultLib
{
   /// <summary>
   /// Lengths of the string parameters of the transaction and history procedures.
   /// </summary>
   public enum VaultDBLenInfo
   {
      /// <summary>Longest object name.</summary>
      MAX_LEN_NAME = 256,
      /// <summary>Longest item path of a transaction item.</summary>
      MAX_LEN_TXITEM_PATH = 1024,
      /// <summary>Longest transaction comment.</summary>
      MAX_LEN_TX_COMMENT = 4000,
      /// <summary>Longest extra information of an object version.</summary>
      MAX_LEN_OBJECT_VERSION_MISCINFO = 1024,
      /// <summary>Longest comma-separated list of transaction item types.</summary>
      MAX_LEN_TX_TYPE_LIST = 512,
      /// <summary>Longest comma-separated list of user IDs.</summary>
      MAX_LEN_USERIDS_LIST = 4000,
      /// <summary>Longest list of transaction item paths.</summary>
      MAX_LEN_TXITEM_PATH_LIST = 8000,
      /// <summary>Longest list of commands.</summary>
      MAX_LEN_COMMAND_LIST = 8000
   }
}
