namespace VaultLib
{
   /// <summary>
   /// Status codes of client operations against the server.
   /// </summary>
   public class VaultReturnCodes
   {
      /// <summary>
      /// Status values (SuccessType is 0, the value a successful server call returns).
      /// </summary>
      public enum VaultReturnCode
      {
         SuccessType = 0,
         /// <summary>A failure with no more specific code (Errors.UnknownError).</summary>
         UnknownErrorType = 1100,
         /// <summary>The requested revision of the repository does not exist (or cannot be reached).</summary>
         RepositoryVersionDoesNotExist = 1209
      }
   }
}
