using System;

namespace VaultLib
{
   /// <summary>
   /// One matching line of a file.
   /// </summary>
   public class FindInFilesLineData
   {
      /// <summary>The line's number.</summary>
      public uint LineNumber;
      /// <summary>The line's text.</summary>
      public string LineData;
   }
}
