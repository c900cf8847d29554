namespace VaultLib
{
   /// <summary>
   /// A deleted file or folder that can still be undeleted (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultDeletedObject
   {
      public VaultDeletedObject()
      {
      }

      /// <summary>
      /// Deleted object nID (type flags nType, deletion nDeletionID) named strName at strFullPath.
      /// </summary>
      public VaultDeletedObject(int nType, long nDeletionID, string strName, string strFullPath, VaultDateTime dtDeletionDate,
                                long nID, long nObjVerID, VaultDateTime dtModDate)
      {
         Type = nType;
         DeletionID = nDeletionID;
         Name = strName;
         FullPath = strFullPath;
         DeletionDate = dtDeletionDate;
         ID = nID;
         ObjVerID = nObjVerID;
         ModDate = dtModDate;
      }

      /// <summary>The object's type flags.</summary>
      public int Type { get; set; }
      /// <summary>The deletion's ID.</summary>
      public long DeletionID { get; set; }
      /// <summary>The object's name.</summary>
      public string Name { get; set; }
      /// <summary>The path it was deleted from.</summary>
      public string FullPath { get; set; }
      /// <summary>When it was deleted.</summary>
      public VaultDateTime DeletionDate { get; set; }
      /// <summary>The object's ID.</summary>
      public long ID { get; set; }
      /// <summary>Its last object version.</summary>
      public long ObjVerID { get; set; }
      /// <summary>That version's modification time.</summary>
      public VaultDateTime ModDate { get; set; }

      /// <summary>The object's type flags (the same as Type; bit 0x1 marks a folder; not sent over SOAP).</summary>
      public int Properties
      {
         get { return Type; }
      }
   }
}
