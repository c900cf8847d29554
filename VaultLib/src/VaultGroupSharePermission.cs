using System;

namespace VaultLib
{
   /// <summary>
   /// What a group member may do with the group.
   /// </summary>
   public enum VaultGroupSharePermission
   {
      /// <summary>No permission.</summary>
      None = 0,
      /// <summary>No permission.</summary>
      SP_NONE = None,
      /// <summary>A member of the group.</summary>
      User = 1,
      /// <summary>A member of the group.</summary>
      SP_READ = User,
      /// <summary>A manager of the group.</summary>
      Manager = 2,
      /// <summary>A manager of the group.</summary>
      SP_ADMIN = Manager,
      /// <summary>A disabled share.</summary>
      Disabled = 3,
      /// <summary>Shown in the group's selection list.</summary>
      Select = 4,
      /// <summary>Shown in the selection list and the filter button.</summary>
      SelectAndFilterButton = 5
   }
}
