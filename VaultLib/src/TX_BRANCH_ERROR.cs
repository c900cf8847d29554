using System;

namespace VaultLib
{
   /// <summary>
   /// Error codes the branch stored procedures report.
   /// </summary>
   public enum TX_BRANCH_ERROR
   {
      /// <summary>The branch was made.</summary>
      NoError = 0,
      /// <summary>A general error.</summary>
      CommonError = 1,
      /// <summary>The user lacks the rights.</summary>
      PrivilegeError = 2,
      /// <summary>The database reported an error.</summary>
      DatabaseError = 3,
      /// <summary>The object is not valid.</summary>
      ObjectError = 4,
      /// <summary>The path is not valid.</summary>
      PathError = 5,
      /// <summary>The name is not valid or used.</summary>
      NameError = 6,
      /// <summary>An error of unknown kind.</summary>
      UnknownError = 7,
      /// <summary>A parameter is not valid.</summary>
      BadParameterError = 8,
      /// <summary>The folder structure is incomplete.</summary>
      IncompleteDirectoryError = 9,
      /// <summary>The branch's original was deleted.</summary>
      DeletedOriginalError = 10,
      /// <summary>A pinned version is missing.</summary>
      PinMissingError = 11,
      /// <summary>A general error in an excluded item.</summary>
      ExclusionCommonError = 12,
      /// <summary>A path error in an excluded item.</summary>
      ExclusionPathError = 13,
      /// <summary>A name error in an excluded item.</summary>
      ExclusionNameError = 14,
      /// <summary>An error of unknown kind in an excluded item.</summary>
      ExclusionUnknownError = 15
   }
}
