using System;

namespace VaultLib
{
   /// <summary>
   /// The matches in one file version.
   /// </summary>
   public class FindInFilesData
   {
      /// <summary>The file's object ID.</summary>
      public long ID;
      /// <summary>The file version.</summary>
      public long ObjVerID;
      /// <summary>The version number.</summary>
      public long Version;
      /// <summary>The file's name.</summary>
      public string FileName;
      /// <summary>The paths where the file is.</summary>
      public string[] FolderPaths;
      /// <summary>The matching lines.</summary>
      public FindInFilesLineData[] FindInFileLines;
   }
}
