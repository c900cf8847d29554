using System;

namespace VaultLib
{
   /// <summary>
   /// Error codes shared by the exception types.
   /// </summary>
   public enum VaultExceptionTypesCommon
   {
      /// <summary>An argument is not valid.</summary>
      ERR_BAD_ARGUMENT = 1181
   }
}
