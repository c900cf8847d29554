using System;

namespace VaultLib
{
   /// <summary>
   /// A request for the version of an object whose contents have a CRC.
   /// </summary>
   public class VaultVersionByCRCRequest
   {
      /// <summary>The object's ID.</summary>
      public long ObjID;
      /// <summary>The CRC of the contents.</summary>
      public uint CRC;
      /// <summary>The version found; 0 when none.</summary>
      public long FoundObjVerID;
      /// <summary>Its number.</summary>
      public long FoundVersion;
   }
}
