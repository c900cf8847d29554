using System;

namespace VaultLib
{
   /// <summary>
   /// Properties of a repository object version, as the properties dialog shows them.
   /// </summary>
   [System.Xml.Serialization.XmlInclude(typeof(VaultFolderProperties))]
   public class VaultObjectProperties
   {
      /// <summary>Properties of object nObjID at version nObjVerID.</summary>
      /// <summary>An empty set of properties (for SOAP).</summary>
      public VaultObjectProperties()
      {
      }

      public VaultObjectProperties(long nObjID, long nObjVerID, string strName, VaultDateTime dtModDate, VaultDateTime dtCreateDate, long nLatestVersion, long nSize, string strComment)
      {
         ObjID = nObjID;
         ObjVerID = nObjVerID;
         Name = strName;
         ModDate = dtModDate;
         CreateDate = dtCreateDate;
         LatestVersion = nLatestVersion;
         Size = nSize;
         Comment = strComment;
      }
      /// <summary>The object's ID.</summary>
      public long ObjID;
      /// <summary>The object version.</summary>
      public long ObjVerID;
      /// <summary>The object's name.</summary>
      public string Name;
      /// <summary>The version's comment.</summary>
      public string Comment;
      /// <summary>The modification time.</summary>
      public VaultDateTime ModDate;
      /// <summary>When the version was made.</summary>
      public VaultDateTime CreateDate;
      /// <summary>The newest version number.</summary>
      public long LatestVersion;
      /// <summary>The size (of the file, or of the folder's files).</summary>
      public long Size;
      /// <summary>The label the version came from; empty when none.</summary>
      public string LabeledOrigin;
      /// <summary>The paths the object is shared at.</summary>
      public string[] SharedPaths;
      /// <summary>The kind bits of an object's properties (VaultDeletedObject.Properties).</summary>
      public enum Types
      {
         /// <summary>The object is a folder.</summary>
         Folder = 1,
         /// <summary>The object is a file.</summary>
         File = 2
      }
   }
}
