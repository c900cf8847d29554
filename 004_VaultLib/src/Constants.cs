using System;

namespace VaultLib
{
   /// <summary>
   /// Sizes of string parameters and return values shared by the services.
   /// </summary>
   public sealed class Constants
   {
      /// <summary>Longest authentication token (a session GUID in text form fits).</summary>
      public const int AUTHTOKENMAXLEN = 256;
      /// <summary>Longest query token (paged query results).</summary>
      public const int QUERYTOKENMAXLEN = 256;
      /// <summary>Longest project name.</summary>
      public const int PROJECTNAMEMAXLEN = 128;
      /// <summary>Longest project description.</summary>
      public const int PROJECTDESCRIPTIONMAXLEN = 512;

      /// <summary>A stored procedure succeeded.</summary>
      public const int ERROR_SUCCESS = 0;
      /// <summary>A stored procedure hit a constraint (SQL Server error 547).</summary>
      public const int ERROR_DB_INTEGRITY_CONSTRAINT_ERROR = 547;

      private Constants() {}
   }
}
