using System;

namespace VaultLib
{
   /// <summary>
   /// One share of a group (a user or group the group is shared with).
   /// </summary>
   public class VaultGroupShare
   {
      /// <summary>The ID of the user or group shared with.</summary>
      public int ShareID;
      /// <summary>'U' for a user, 'G' for a group.</summary>
      public char ShareType;
      /// <summary>The name of the user or group.</summary>
      public string ShareName;
      /// <summary>What the share may do.</summary>
      public VaultGroupSharePermission SharePermission;
      /// <summary>Whether the share is shown.</summary>
      public bool Display;
   }
}
