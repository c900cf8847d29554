using System;

namespace VaultLib
{
   /// <summary>
   /// Properties of a file version.
   /// </summary>
   public class VaultFileProperties : VaultObjectProperties
   {
      /// <summary>Properties of file nObjID at version nObjVerID with its merge and end-of-line settings.</summary>
      public VaultFileProperties(long nObjID, long nObjVerID, string strName, VaultDateTime dtModDate, VaultDateTime dtCreateDate, long nLatestVersion, short nMergeable, short nEOL, long nSize, string strComment)
         : base(nObjID, nObjVerID, strName, dtModDate, dtCreateDate, nLatestVersion, nSize, strComment)
      {
         Mergeable = nMergeable;
         EOL = nEOL;
      }
      /// <summary>The file's merge setting.</summary>
      public short Mergeable;
      /// <summary>The file's end-of-line setting.</summary>
      public short EOL;
   }
}
