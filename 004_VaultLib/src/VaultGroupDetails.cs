using System;

namespace VaultLib
{
   /// <summary>
   /// A group with its members and shares.
   /// </summary>
   public class VaultGroupDetails
   {
      /// <summary>The group's ID.</summary>
      public int GroupID;
      /// <summary>Its name.</summary>
      public string Name;
      /// <summary>Its description.</summary>
      public string Description;
      /// <summary>The owner's ID.</summary>
      public int OwnerID;
      /// <summary>The owner's kind (one letter).</summary>
      public char OwnerType;
      /// <summary>The owner's name.</summary>
      public string OwnerName;
      /// <summary>The group's members.</summary>
      public VaultUser[] GroupMembers;
      /// <summary>The group's shares.</summary>
      public VaultGroupShare[] Shares;
   }
}
