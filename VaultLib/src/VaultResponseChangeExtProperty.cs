using System;

namespace VaultLib
{
   /// <summary>
   /// Result of changing an object's extended properties: the object and its new version.
   /// </summary>
   public class VaultResponseChangeExtProperty : VaultResponseItem
   {
      public VaultResponseChangeExtProperty()
      {
      }

      /// <summary>The object's ID.</summary>
      public long ID;
      /// <summary>The new object version.</summary>
      public long ObjVerID;
      /// <summary>Its number.</summary>
      public long Version;
   }
}
