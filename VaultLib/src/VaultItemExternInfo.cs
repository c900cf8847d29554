using System;

namespace VaultLib
{
   /// <summary>
   /// Where an item was imported from.
   /// </summary>
   public class VaultItemExternInfo
   {
      /// <summary>The kind of source.</summary>
      public short ExternType;
      /// <summary>The source's ID.</summary>
      public int ExternID;
      /// <summary>The item's path in the source.</summary>
      public string ExternPath;
      /// <summary>When it was imported.</summary>
      public VaultDateTime ImportDate;
      /// <summary>Who imported it.</summary>
      public string ImportUserName;
   }
}
