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
   }
}
