using System;

namespace VaultLib
{
   /// <summary>
   /// One item promoted into a label.
   /// </summary>
   public class VaultLabelPromotionItem
   {
      /// <summary>An empty one (for SOAP).</summary>
      public VaultLabelPromotionItem()
      {
      }

      /// <summary>The item strItemName (object nID, version nObjVerID) changed as nChangeType at strItemPath.</summary>
      public VaultLabelPromotionItem(string strItemName, long nID, long nObjVerID, long nVersion, int nChangeType, string strItemPath)
      {
         ItemName = strItemName;
         ID = nID;
         ObjVerID = nObjVerID;
         Version = nVersion;
         ChangeType = nChangeType;
         ItemPath = strItemPath;
      }
      /// <summary>The item's name.</summary>
      public string ItemName;
      /// <summary>The object's ID.</summary>
      public long ID;
      /// <summary>The object version now in the label.</summary>
      public long ObjVerID;
      /// <summary>Its version number.</summary>
      public long Version;
      /// <summary>What the promotion did to the item (1 file, 2 folder change rows).</summary>
      public int ChangeType;
      /// <summary>The item's path in the label.</summary>
      public string ItemPath;
   }
}
