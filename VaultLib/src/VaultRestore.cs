using System;

namespace VaultLib
{
   /// <summary>
   /// A database restore request.
   /// </summary>
   public class VaultRestore
   {
      /// <summary>The backup file name (without the database prefix).</summary>
      public string FileName;
      /// <summary>The password of the database administrator.</summary>
      public string SAPassword;
   }
}
