namespace VaultLib
{
   /// <summary>
   /// Where a branch was made from (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultBranchPointInfo
   {
      public VaultBranchPointInfo()
      {
      }

      /// <summary>
      /// Object nObjID (of type nObjType, version nObjVerID) was branched into nBranchObjID
      /// (version nBranchObjVerID) by transaction nTxID.
      /// </summary>
      public VaultBranchPointInfo(long nObjID, short nObjType, long nObjVerID, long nBranchObjID, long nBranchObjVerID, long nTxID)
      {
         ObjID = nObjID;
         ObjType = nObjType;
         ObjVerID = nObjVerID;
         BranchObjID = nBranchObjID;
         BranchObjVerID = nBranchObjVerID;
         TxID = nTxID;
      }

      /// <summary>The object branched from.</summary>
      public long ObjID { get; set; }
      /// <summary>Its type flags.</summary>
      public short ObjType { get; set; }
      /// <summary>The version branched from.</summary>
      public long ObjVerID { get; set; }
      /// <summary>The branch.</summary>
      public long BranchObjID { get; set; }
      /// <summary>The branch's first version.</summary>
      public long BranchObjVerID { get; set; }
      /// <summary>The transaction that branched.</summary>
      public long TxID { get; set; }
   }
}
