using System;

namespace VaultLib
{
   /// <summary>
   /// An object version named by its IDs.
   /// </summary>
   public class VaultFSObjectIdentifier
   {
      /// <summary>An empty one (for SOAP).</summary>
      public VaultFSObjectIdentifier()
      {
      }

      /// <summary>The object nID at version nVersion (object version nObjVerID).</summary>
      public VaultFSObjectIdentifier(long nID, long nObjVerID, long nVersion)
      {
         ID = nID;
         ObjVerID = nObjVerID;
         Version = nVersion;
      }
      /// <summary>The object's ID.</summary>
      public long ID;
      /// <summary>The object version.</summary>
      public long ObjVerID;
      /// <summary>The version number.</summary>
      public long Version;
   }
}
