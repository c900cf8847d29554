using System;

namespace VaultLib
{
   /// <summary>
   /// State of the find-in-files index of one repository.
   /// </summary>
   public class RepositoryIndexInfo
   {
      /// <summary>Index states, as the index database stores them.</summary>
      public enum RepositoryIndexStatus
      {
         /// <summary>The repository is not indexed.</summary>
         NotIndexed = 0,
         /// <summary>The index is being built.</summary>
         Indexing = 1,
         /// <summary>The index is up to date.</summary>
         Indexed = 2,
         /// <summary>Indexing failed.</summary>
         Error = 3,
         /// <summary>No state recorded (the index service's names).</summary>
         NotSet = -1,
         STATUSNOTSET = NotSet,
         Unknown = NotSet,
         /// <summary>No change of state (a placeholder where only other values are updated).</summary>
         Idle = NotSet,
         /// <summary>Find in files is off for the repository (the index service's name of NotIndexed).</summary>
         Off = NotIndexed,
         /// <summary>The index service is building the index (a build found in this state after a restart is started again).</summary>
         IndexActive = Indexing,
         IndexCreationInProgress = Indexing,
         /// <summary>The index is up to date and kept so (the index service's name of Indexed).</summary>
         On = Indexed,
         Failure = Error,
         /// <summary>A build was asked for and waits for the index service.</summary>
         IndexPendingCreation = 4,
         /// <summary>Removal of the index was asked for and waits for the index service.</summary>
         IndexPendingDeletion = 5,
         /// <summary>Suspending the index was asked for and waits for the index service.</summary>
         IndexSuspended = 6,
         /// <summary>The index is suspended: kept, but no longer updated.</summary>
         DisabledAndSuspended = 7,
         /// <summary>The index is behind the repository and waits for an update.</summary>
         IndexStale = 8,
         /// <summary>No status was read (the repository has no index record).</summary>
         Null = NotSet,
         /// <summary>The index is built and answers queries.</summary>
         ReadyForQueries = Indexed,
         /// <summary>Indexing failed.</summary>
         IndexError = Error,
         /// <summary>Nothing is indexed because the repository holds no files.</summary>
         NotIndexedEmpty = 9,
         /// <summary>The admin pages' names: ready for queries, ready with its removal pending, being built, waiting to be built, unknown, behind the repository.</summary>
         READY = Indexed,
         READY_DELETING = IndexPendingDeletion,
         INDEXING = Indexing,
         INQUEUE = IndexPendingCreation,
         UNKNOWN = NotSet,
         OUT_OF_SYNC = IndexStale,
         /// <summary>The admin Find in Files page's names: being built, suspending asked for.</summary>
         Building = Indexing,
         SuspendBuildRequested = IndexSuspended,
         /// <summary>The batch Find in Files control's names: turning indexing on (a new build), turning it off (removal).</summary>
         RepositoryIndexStatus_Re_Enabling = IndexPendingCreation,
         RepositoryIndexStatus_Disabling = IndexPendingDeletion
      }

      /// <summary>
      /// The status with the number nStatus (as stored or posted by a page); NotSet for a
      /// number that is no status.
      /// </summary>
      public static RepositoryIndexStatus ConvertIntToRepositoryIndexStatus(int nStatus)
      {
         if (System.Enum.IsDefined(typeof(RepositoryIndexStatus), nStatus))
            return (RepositoryIndexStatus)nStatus;
         return RepositoryIndexStatus.NotSet;
      }
      /// <summary>The repository's ID.</summary>
      public int RepID;
      /// <summary>The index state.</summary>
      public RepositoryIndexStatus IndexStatus;
      /// <summary>The error code of the last failure; 0 when none.</summary>
      public int ErrorStatus;
      /// <summary>Whether the index database holds data for the repository.</summary>
      public bool DBDataExists;
      /// <summary>The last transaction indexed.</summary>
      public long LastTxID;
      /// <summary>How far indexing has got, in percent.</summary>
      public int PercentComplete;
      /// <summary>Ticks of the last index update.</summary>
      public long LastUpdateTicks;
      /// <summary>The last status message of the indexer.</summary>
      public string LastStatusMessage;
      /// <summary>The repository's name (filled in by the server for display).</summary>
      public string Repository;
   }
}
