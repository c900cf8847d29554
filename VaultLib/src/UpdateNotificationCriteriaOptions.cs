using System;

namespace VaultLib
{
   /// <summary>
   /// Changes to a user's notification settings, with flags saying which parts changed.
   /// </summary>
   public class UpdateNotificationCriteriaOptions : NotificationCriteriaOptions
   {
      /// <summary>The repository the watched paths are in.</summary>
      public int SCCRepID;
      /// <summary>Whether the general settings changed.</summary>
      public bool GeneralCriteriaUpdated;
      /// <summary>Whether the e-mail settings changed.</summary>
      public bool EmailCriteriaUpdated;
      /// <summary>Whether the client notification settings changed.</summary>
      public bool ApplicationCriteriaUpdated;
      /// <summary>Whether the source-control settings changed.</summary>
      public bool SCCCriteriaUpdated;
      /// <summary>Whether the work-item settings changed.</summary>
      public bool WITEventCriteriaUpdated;
      /// <summary>Whether the project subscriptions changed.</summary>
      public bool WITProjectsSubscribedItemsUpdated;
      /// <summary>Paths no longer watched.</summary>
      public VaultWatcher[] SCCWatchedPathsDeleted;
   }
}
