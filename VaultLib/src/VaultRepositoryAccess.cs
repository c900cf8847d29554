namespace VaultLib
{
   /// <summary>
   /// Access to a repository; each value is the letter that the database stores for it.
   /// </summary>
   public enum VaultRepositoryAccess
   {
      NoAccess = 'N',
      Access = 'U',
      FullAdmin = 'F',
      /// <summary>A user outside the repository: one without access to it.</summary>
      Outsider = NoAccess,
      /// <summary>Read and write access (the external-user page's name for Access).</summary>
      ReadWrite = Access,
      /// <summary>The repository access page's names, in the order of its rights list ("No Access", "Access",
      /// "Full Admin", as VaultWebLib.Helpers.ToString names them).</summary>
      rvNO_ACCESS = NoAccess,
      rvREPOSITORY_ACCESS = Access,
      rvNO_PROJECT_ACCESS = FullAdmin
   }
}
