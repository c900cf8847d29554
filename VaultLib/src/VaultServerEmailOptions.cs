namespace VaultLib
{
   /// <summary>
   /// The server's outgoing mail settings (travels over SOAP).
   /// </summary>
   public class VaultServerEmailOptions
   {
      protected string _strServerURL;
      protected string _strSMTPServer;
      protected int _nSMTPPort = 25;
      protected int _nSMTPConnectionTimeout;
      protected bool _bSMTPUseSSL;
      protected int _nSMTPAuthType;
      protected string _strSMTPAuthUserName;
      protected string _strSMTPAuthPassWord;
      protected string _strSMTPFromAddress;

      public VaultServerEmailOptions()
      {
      }

      /// <summary>
      /// Base URL of the server, put into mails in place of %SERVERURL%.
      /// </summary>
      public string ServerURL
      {
         get { return _strServerURL; }
         set { _strServerURL = value; }
      }

      /// <summary>
      /// SMTP host; blank turns e-mail off.
      /// </summary>
      public string SMTPServer
      {
         get { return _strSMTPServer; }
         set { _strSMTPServer = value; }
      }

      public int SMTPPort
      {
         get { return _nSMTPPort; }
         set { _nSMTPPort = value; }
      }

      /// <summary>
      /// Seconds to wait for the SMTP server.
      /// </summary>
      public int SMTPConnectionTimeout
      {
         get { return _nSMTPConnectionTimeout; }
         set { _nSMTPConnectionTimeout = value; }
      }

      public bool SMTPUseSSL
      {
         get { return _bSMTPUseSSL; }
         set { _bSMTPUseSSL = value; }
      }

      /// <summary>
      /// SMTP authentication method (0 anonymous, 1 basic, 2 NTLM).
      /// </summary>
      public int SMTPAuthType
      {
         get { return _nSMTPAuthType; }
         set { _nSMTPAuthType = value; }
      }

      public string SMTPAuthUserName
      {
         get { return _strSMTPAuthUserName; }
         set { _strSMTPAuthUserName = value; }
      }

      public string SMTPAuthPassWord
      {
         get { return _strSMTPAuthPassWord; }
         set { _strSMTPAuthPassWord = value; }
      }

      public string SMTPFromAddress
      {
         get { return _strSMTPFromAddress; }
         set { _strSMTPFromAddress = value; }
      }

      /// <summary>When the daily digest e-mails are sent.</summary>
      public VaultDateTime DigestSendTime { get; set; }
   }
}
