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

      /// <summary>
      /// True for null and for a value at DateTime.MinValue (the "no date" value).
      /// </summary>
      public static bool IsEmptyDate(VaultDateTime vdt)
      {
         return vdt == null || vdt.GetDateTime() == DateTime.MinValue;
      }
   
      /// <summary>
      /// The "no date" value as a DateTime (DateTime.MinValue).
      /// </summary>
      public static DateTime EmptyDateTime()
      {
         return DateTime.MinValue;
      }
}
}
