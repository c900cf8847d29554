using System;

namespace VaultLib
{
   /// <summary>
   /// A history query: the object it starts at, filters on dates, users, actions, names and comments, and the sort order.
   /// </summary>
   public class VaultHistoryQueryRequest
   {
      /// <summary>Label filter: none.</summary>
      public const int LABEL_FILTER_TYPE_NONE = 0;
      /// <summary>Label filter: between two labels.</summary>
      public const int LABEL_FILTER_TYPE_RANGE = 1;
      /// <summary>Transaction kinds a query can ask for (the Actions filter).</summary>
      public enum ENUM_TRANSACTIONTYPE
      {
         ADD = 1, BRANCH, CHECKIN, CREATE_LABEL, DELETE, DESTROY, LATEST, OBLITERATE, PIN, PROMOTE, RENAME,
         REPLACE_LABEL, SHARE, UNDELETE, UNPIN, UNSHARE, UPDATE
      }
      /// <summary>How the Substrings filter the item names (1, as the history filter stores it: names containing them).</summary>
      public enum ENUM_SUBSTRINGTYPE
      {
         /// <summary>No name filter.</summary>
         NONE = 0,
         /// <summary>The substrings are file extensions.</summary>
         FILE_EXT = 2
      }
      /// <summary>How the dates filter the results.</summary>
      public enum ENUM_DATEFILTERMODE
      {
         /// <summary>No date filter.</summary>
         NONE = 0,
         /// <summary>The last IncludePastDays days.</summary>
         INCLUDE_PAST = 4
      }
      /// <summary>How the comment filters the results.</summary>
      public enum ENUM_TXCOMMENTFILTERMODE
      {
         /// <summary>No comment filter.</summary>
         NONE = 0,
         /// <summary>Only transactions with a comment.</summary>
         HAS_COMMENT = 1
      }
      /// <summary>The repository.</summary>
      public int RepID;
      /// <summary>The object the query starts at.</summary>
      public long TopID;
      /// <summary>That object's path.</summary>
      public string TopName;
      /// <summary>That object's type flags.</summary>
      public int Type;
      /// <summary>Whether that object is a folder.</summary>
      public bool IsFolder;
      /// <summary>Whether items below it are included.</summary>
      public bool Recursive;
      /// <summary>An ENUM_DATEFILTERMODE.</summary>
      public int DateFilterType;
      /// <summary>Which dates the filter applies to.</summary>
      public uint DateFilterMask;
      /// <summary>The first date.</summary>
      public VaultDateTime BeginDate;
      /// <summary>The last date.</summary>
      public VaultDateTime EndDate;
      /// <summary>The days back for INCLUDE_PAST.</summary>
      public int IncludePastDays;
      /// <summary>An ENUM_SUBSTRINGTYPE.</summary>
      public int SubstringType;
      /// <summary>The name filters.</summary>
      public string[] Substrings;
      /// <summary>An ENUM_TXCOMMENTFILTERMODE.</summary>
      public int CommentFilter;
      /// <summary>Text the comment must hold.</summary>
      public string CommentSubstring;
      /// <summary>LABEL_FILTER_TYPE_NONE or LABEL_FILTER_TYPE_RANGE.</summary>
      public int LabelFilterType;
      /// <summary>The first label.</summary>
      public string LabelBeginName;
      /// <summary>Its date.</summary>
      public VaultDateTime LabelBeginDate;
      /// <summary>The last label.</summary>
      public string LabelEndName;
      /// <summary>Its date.</summary>
      public VaultDateTime LabelEndDate;
      /// <summary>Only transactions of these users.</summary>
      public VaultUser[] Users;
      /// <summary>Only these ENUM_TRANSACTIONTYPE values.</summary>
      public long[] Actions;
      /// <summary>The sort columns, in order.</summary>
      public long[] Sorts;
   }
}
