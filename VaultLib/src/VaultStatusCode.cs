namespace VaultLib
{
   /// <summary>
   /// Status codes of the server's label, check-in and tree operations (returned as int).
   /// </summary>
   public enum VaultStatusCode
   {
      /// <summary>The operation succeeded.</summary>
      Ok = 0,
      /// <summary>The operation succeeded.</summary>
      Success = Ok,
      /// <summary>The operation failed for no more specific reason.</summary>
      Failure = 1600,
      /// <summary>An argument is missing or out of range.</summary>
      InvalidArguments = 1601,
      /// <summary>No repository has the given id.</summary>
      InvalidRepositoryID = 1602,
      /// <summary>The item does not exist.</summary>
      ObjectNotFound = 1603,
      /// <summary>The user lacks the right the operation needs.</summary>
      PermissionDenied = 1604,
      /// <summary>The item already has a label of that name.</summary>
      LabelNameExists = 1901,
      /// <summary>The label does not exist.</summary>
      LabelNonexistant = 1606,
      /// <summary>Checking in an item failed.</summary>
      CheckInError = 1607,
      /// <summary>Building the repository tree failed.</summary>
      BuildTreeError = 1608,
      /// <summary>No repository tree has been built.</summary>
      ErrorNoTreeBuilt = 1609,
      /// <summary>Locking the check-out list failed.</summary>
      LockCheckoutListError = 1610,
      /// <summary>A database error with no more specific code.</summary>
      ErrorDbGeneric = 1611,
      /// <summary>A database query failed.</summary>
      ErrorDbQueryGeneric = 1612,
      /// <summary>Beginning a database transaction failed.</summary>
      ErrorDbBeginTransaction = 1613,
      /// <summary>A database transaction failed.</summary>
      ErrorDbTransaction = 1614,
      /// <summary>A database transaction is already open.</summary>
      ErrorDbOpenTransaction = 1615,
      /// <summary>The database chose this request as a deadlock victim.</summary>
      ErrorDbDeadLock = 1616,
      /// <summary>The request list could not be locked in the database.</summary>
      ErrorDbRequestListLock = 1617,
      /// <summary>A SQL command threw.</summary>
      SqlException = 1618,
      /// <summary>Beginning a SQL transaction failed.</summary>
      SqlBeginTransactionError = 1619,
      /// <summary>Committing a SQL transaction failed.</summary>
      SqlCommitTransactionError = 1620
   }
}
