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

      /// <summary>
      /// The permission the group's share of type cShareType ('R' repository, 'P' project) with
      /// ID nShareID gives; SP_NONE when the group is not shared there.
      /// </summary>
      public VaultGroupSharePermission Permission(char cShareType, int nShareID)
      {
         if (Shares != null)
         {
            foreach (VaultGroupShare share in Shares)
            {
               if (share != null && share.ShareType == cShareType && share.ShareID == nShareID)
                  return share.SharePermission;
            }
         }
         return VaultGroupSharePermission.SP_NONE;
      }
   }
}
