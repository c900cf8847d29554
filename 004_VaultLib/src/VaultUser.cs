namespace VaultLib
{
   /// <summary>
   /// A user account (travels over SOAP).
   /// </summary>
   public class VaultUser
   {
      protected string _strLogin;

      public VaultUser()
      {
      }

      /// <summary>
      /// Login name; logins are compared without regard to case.
      /// </summary>
      public string Login
      {
         get { return _strLogin; }
         set { _strLogin = value; }
      }

      /// <summary>
      /// A user with the given ID, login, default rights and status (-1 inactive).
      /// </summary>
      public VaultUser(int nUserID, string strLogin, uint nDefaultRights, int nStatus)
      {
         UserID = nUserID;
         _strLogin = strLogin;
         DefaultRights = nDefaultRights;
         Status = nStatus;
         isActive = (nStatus != -1);
      }

      /// <summary>The user's ID.</summary>
      public int UserID { get; set; }
      /// <summary>The user's full name.</summary>
      public string Name { get; set; }
      /// <summary>The user's e-mail address.</summary>
      public string Email { get; set; }
      /// <summary>The user's password (digest).</summary>
      public string Password { get; set; }
      /// <summary>A description of the user.</summary>
      public string Description { get; set; }
      /// <summary>The user's default rights.</summary>
      public uint DefaultRights { get; set; }
      /// <summary>The user's status as stored.</summary>
      public int Status { get; set; }
      /// <summary>Whether the account is active.</summary>
      public bool isActive { get; set; }
      /// <summary>How the user is authenticated.</summary>
      public UserAuthType AuthType { get; set; }
      /// <summary>The domain the user authenticates in.</summary>
      public string AuthDomain { get; set; }
      /// <summary>The kind of account.</summary>
      public VaultUserType UserType { get; set; }
      /// <summary>The groups the user belongs to.</summary>
      public VaultGroup[] BelongToGroups { get; set; }
      /// <summary>The user's access to the repository or project listed.</summary>
      public VaultAccessInfo AccessInfo { get; set; }
   }
}
