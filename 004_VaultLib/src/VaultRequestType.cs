namespace VaultLib
{
   /// <summary>
   /// Kinds of the requests of a transaction (VaultRequestItem.Type, and the request type that
   /// transaction history stores). Names that the begin and end of a transaction use for the same
   /// request share its value.
   /// </summary>
   public class VaultRequestType
   {
      public const int AddFile = 1;
      public const int vrtAddFile = AddFile;
      public const int AddFolder = 2;
      public const int CheckIn = 3;
      public const int Checkin = CheckIn;
      public const int vrtCheckIn = CheckIn;
      public const int Delete = 4;
      public const int PurgeDelete = 5;
      public const int DeleteWithPin = PurgeDelete;
      public const int Undelete = 7;
      public const int Move = 8;
      public const int Rename = 9;
      public const int Share = 10;
      public const int ShareFolder = Share;
      public const int Branch = 11;
      public const int CreateFolderBranch = 12;
      public const int BranchFolder = CreateFolderBranch;
      public const int CopyBranch = 13;
      public const int Snapshot = 14;
      public const int CreateSnapShot = Snapshot;
      public const int Pin = 15;
      public const int Unpin = 16;
      public const int Rollback = 17;
      public const int RollbackVersion = Branch;
      public const int ChangeProperty = 18;
      public const int ChangeFileProperty = ChangeProperty;
      public const int ChangeExtProperty = 19;
      public const int ChangeFileExtendedProperties = ChangeExtProperty;
      public const int Obliterate = 20;
      public const int UndoCheckOut = 21;
      public const int vrtAddMoveFolder = 22;

      private static readonly string[] s_arNames = {
         "Unknown", "Add File", "Add Folder", "Check In", "Delete", "Delete", "Delete", "Undelete",
         "Move", "Rename", "Share", "Branch", "Branch", "Copy Branch", "Snapshot", "Pin", "Unpin",
         "Rollback", "Property Change", "Extended Property Change", "Obliterate", "Undo Check Out",
         "Add/Move Folder" };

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
