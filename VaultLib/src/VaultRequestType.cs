namespace VaultLib
{
   /// <summary>
   /// Kinds of the requests of a transaction (VaultRequestItem.Type), numbered as a transaction's
   /// items read back (VaultTxDetailHistoryItem.RequestType: the folder export's and the notify
   /// service's codes). Names that the begin and end of a transaction use for the same request
   /// share its value.
   /// </summary>
   public class VaultRequestType
   {
      public const int CheckIn = 1;
      public const int Checkin = CheckIn;
      public const int vrtCheckIn = CheckIn;
      public const int AddFile = 3;
      public const int vrtAddFile = AddFile;
      public const int AddFolder = 5;
      public const int Share = 6;
      public const int ShareFolder = Share;
      public const int Delete = 9;
      public const int Snapshot = 11;
      public const int CreateSnapShot = Snapshot;
      public const int Move = 12;
      public const int Pin = 13;
      public const int Unpin = 14;
      public const int Rename = 15;
      public const int Undelete = 16;
      public const int Obliterate = 17;
      public const int CopyBranch = 20;
      public const int Branch = 21;
      public const int RollbackVersion = Branch;
      public const int ChangeProperty = 22;
      public const int ChangeFileProperty = ChangeProperty;
      public const int Rollback = 23;
      public const int ChangeExtProperty = 24;
      public const int ChangeFileExtendedProperties = ChangeExtProperty;
      public const int CreateFolderBranch = 25;
      public const int BranchFolder = CreateFolderBranch;
      public const int PurgeDelete = 26;
      public const int DeleteWithPin = PurgeDelete;
      public const int UndoCheckOut = 27;
      public const int vrtAddMoveFolder = 28;

      private static readonly string[] s_arNames = {
         "Unknown", "Check In", "Unknown", "Add File", "Unknown", "Add Folder", "Share", "Unknown", "Unknown",
         "Delete", "Unknown", "Snapshot", "Move", "Pin", "Unpin", "Rename", "Undelete", "Obliterate", "Unknown",
         "Unknown", "Copy Branch", "Branch", "Property Change", "Rollback", "Extended Property Change", "Branch",
         "Delete", "Undo Check Out", "Add/Move Folder" };

      /// <summary>
      /// Display name of a request type; an unknown type reads "Unknown".
      /// </summary>
      public static string GetRequestTypeName(int nType)
      {
         if (nType < 0 || nType >= s_arNames.Length)
            return s_arNames[0];
         return s_arNames[nType];
      }
   }
}
