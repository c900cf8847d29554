using System;

namespace VaultLib
{
   /// <summary>
   /// One upgrade of a server database, as the upgrade history records it.
   /// </summary>
   public class DatabaseUpgradeHistoryEntry
   {
      /// <summary>An upgrade record.</summary>
      public DatabaseUpgradeHistoryEntry(int nID, string strDatabase, VaultDateTime dtDate, string strFromVersion, int nBuild, string strToVersion, string strComment, string strUser)
      {
         ID = nID;
         Database = strDatabase;
         Date = dtDate;
         FromVersion = strFromVersion;
         Build = nBuild;
         ToVersion = strToVersion;
         Comment = strComment;
         User = strUser;
      }
      /// <summary>The record's ID.</summary>
      public int ID;
      /// <summary>The database upgraded.</summary>
      public string Database;
      /// <summary>When.</summary>
      public VaultDateTime Date;
      /// <summary>The version before.</summary>
      public string FromVersion;
      /// <summary>The build that upgraded.</summary>
      public int Build;
      /// <summary>The version after.</summary>
      public string ToVersion;
      /// <summary>Notes; empty when none.</summary>
      public string Comment;
      /// <summary>Who upgraded.</summary>
      public string User;
   }
}
