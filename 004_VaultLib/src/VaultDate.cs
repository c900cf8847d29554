using System;

namespace VaultLib
{
   /// <summary>
   /// Helpers for "no date" values.
   /// </summary>
   public class VaultDate
   {
      /// <summary>
      /// A new value standing for "no date": DateTime.MinValue, local kind.
      /// </summary>
      public static VaultDateTime EmptyDate()
      {
         return new VaultDateTime(DateTime.MinValue, VaultDateTime.LocalKind);
      }
   }
}
