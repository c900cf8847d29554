using System;

namespace VaultLib
{
   /// <summary>
   /// A user's notification settings.
   /// </summary>
   public class NotificationCriteriaOptions
   {
      public NotificationCriteriaOptions()
      {
      }

      /// <summary>
      /// The settings of user nUserID, with the watched paths of repository nRepID.
      /// </summary>
      public NotificationCriteriaOptions(int nUserID, int nRepID)
      {
         UserID = nUserID;
         RepID = nRepID;
      }

      /// <summary>Repository the watched paths belong to.</summary>
      public int RepID;
      /// <summary>The user.</summary>
      public int UserID;
      /// <summary>Whether e-mails are sent.</summary>
      public bool EmailNotificationEnabled;
      /// <summary>Whether e-mails are collected into a digest.</summary>
      public bool SendEmailAsDigest;
      /// <summary>Whether e-mails are HTML.</summary>
      public bool SendEmailInHtml;
      /// <summary>Whether the client is notified.</summary>
      public bool ApplicationNotificationEnabled;
      /// <summary>Whether the user's own changes are left out.</summary>
      public bool SuppressSelfGeneratedItems;
      /// <summary>Where e-mails go.</summary>
      public string EmailAddress;
      /// <summary>Mask of the source-control events notified.</summary>
      public ulong SCCEvents;
      /// <summary>Request types of commits that are notified.</summary>
      public int[] SCCEndTxRequestTypes;
      /// <summary>Mask of the work-item events notified.</summary>
      public uint WITEvents;
      /// <summary>The work-item project subscriptions.</summary>
      public WITProjectNotification[] WITProjects;
      /// <summary>Paths watched.</summary>
      public VaultWatcher[] SCCWatchedPathsAdded;
   }
}
