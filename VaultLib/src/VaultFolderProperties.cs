using System;

namespace VaultLib
{
   /// <summary>
   /// Properties of a folder version.
   /// </summary>
   public class VaultFolderProperties : VaultObjectProperties
   {
      /// <summary>An empty one (for SOAP).</summary>
      public VaultFolderProperties()
      {
      }

      /// <summary>Properties of folder nObjID at version nObjVerID with nFileCount files and nFolderCount folders.</summary>
      public VaultFolderProperties(long nObjID, long nObjVerID, string strName, VaultDateTime dtModDate, VaultDateTime dtCreateDate, long nLatestVersion, int nFileCount, int nFolderCount, long nSize, string strComment)
         : base(nObjID, nObjVerID, strName, dtModDate, dtCreateDate, nLatestVersion, nSize, strComment)
      {
         FileCount = nFileCount;
         FolderCount = nFolderCount;
      }
      /// <summary>The files in the folder.</summary>
      public int FileCount;
      /// <summary>The folders in the folder.</summary>
      public int FolderCount;
   }
}
