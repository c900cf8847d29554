using System;

namespace VaultLib
{
   /// <summary>
   /// A user's notification subscription for one work-item project.
   /// </summary>
   public class WITProjectNotification
   {
      /// <summary>The project's ID.</summary>
      public int ProjectID;
      /// <summary>The project's name.</summary>
      public string Project;
      /// <summary>Whether notifications are on.</summary>
      public bool Enabled;
      /// <summary>Which assignments trigger a notification.</summary>
      public int AssignmentCriteria;
   }
}
