using System;

namespace VaultLib
{
   /// <summary>
   /// The settings of one repository (the repository options dialog).
   /// </summary>
   public class VaultRepositoryOptions
   {
      /// <summary>The repository's ID.</summary>
      public int RepID;
      /// <summary>Whether check-ins need a comment.</summary>
      public bool CheckInCommentReq;
      /// <summary>Whether check-outs are exclusive.</summary>
      public bool ExclusiveLocksRequired;
      /// <summary>The default end-of-line setting of new files.</summary>
      public int DefaultEOL;
      /// <summary>Whether keywords are expanded.</summary>
      public bool ExpandKeywords;
      /// <summary>The bug tracker's URL.</summary>
      public string BugURL;
      /// <summary>Which bug tracker is used.</summary>
      public int BugTrackingApp;
      /// <summary>Whether check-ins need a bug ID.</summary>
      public bool RequireBugID;
      /// <summary>The default access to the repository.</summary>
      public VaultRepositoryAccess DefaultAccess;
      /// <summary>Extra settings of the bug tracker.</summary>
      public string BugTrackingAppExtraData;
      /// <summary>File patterns left out of adds.</summary>
      public string[] FileExclusionList;
      /// <summary>Folder patterns left out of adds.</summary>
      public string[] FolderExclusionList;
      /// <summary>Extensions of files that can be merged.</summary>
      public string[] MergeableFileExtensions;
      /// <summary>Comment markers per extension for keyword expansion.</summary>
      public KeywordFile[] KeywordExpansionInfo;
      /// <summary>The largest request the server accepts, in bytes (from the server's MaxRequestLength setting).</summary>
      public long MaxRequestLengthBytes;
      /// <summary>The repository's integration connections, as the server lists them.</summary>
      public string[] IntegrationConnections;
   }
}
