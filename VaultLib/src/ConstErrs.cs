using System;

namespace VaultLib
{
   /// <summary>
   /// Result codes some stored procedures return (COM style).
   /// </summary>
   public enum ConstErrs
   {
      /// <summary>Success.</summary>
      S_OK = 0,
      /// <summary>Failure.</summary>
      E_FAIL = 1,
      /// <summary>The object does not exist.</summary>
      E_NOTEXIST = 2,
      /// <summary>Out of memory.</summary>
      E_OUTOFMEMORY = 3
   }
}
