using System;

namespace VaultLib
{
   /// <summary>
   /// Comment markers of one file extension, for keyword expansion.
   /// </summary>
   public class KeywordFile
   {
      /// <summary>Empty markers, for the XML serializer (the type travels in VaultRepositoryOptions).</summary>
      public KeywordFile()
      {
      }

      /// <summary>Markers for the given extension.</summary>
      public KeywordFile(string strExtension, string strCommentStart, string strCommentEnd)
      {
         Extension = strExtension;
         CommentStart = strCommentStart;
         CommentEnd = strCommentEnd;
      }
      /// <summary>The file extension.</summary>
      public string Extension;
      /// <summary>Text that opens a comment.</summary>
      public string CommentStart;
      /// <summary>Text that closes a comment.</summary>
      public string CommentEnd;
   }
}
