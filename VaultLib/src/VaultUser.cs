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
      /// <summary>
      /// A user with all its settings, as the admin pages add one: active or not (Status
      /// nStatus, or -1 when inactive), its default rights, folder rights and groups.
      /// </summary>
      public VaultUser(int nUserID, string strLogin, string strName, string strPassword, string strEmail, string strDescription,
         bool bActive, int nStatus, uint nDefaultRights, VaultFolderRightsItem[] arFolderRights, VaultGroup[] arGroups,
         UserAuthType authType, string strAuthDomain, VaultUserType userType)
      {
         UserID = nUserID;
         _strLogin = strLogin;
         Name = strName;
         Password = strPassword;
         Email = strEmail;
         Description = strDescription;
         isActive = bActive;
         Status = bActive ? nStatus : -1;
         DefaultRights = nDefaultRights;
         FolderRights = arFolderRights;
         BelongToGroups = arGroups;
         AuthType = authType;
         AuthDomain = strAuthDomain;
         UserType = userType;
      }

      /// <summary>The user's folder rights assignments.</summary>
      public VaultFolderRightsItem[] FolderRights { get; set; }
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

      /// <summary>
      /// Orders users by ID: 0 for the same user, below 0 when this one comes first; a missing
      /// user comes before any.
      /// </summary>
      public int CompareTo(VaultUser other)
      {
         return (other == null) ? 1 : UserID.CompareTo(other.UserID);
      }
   }
}
