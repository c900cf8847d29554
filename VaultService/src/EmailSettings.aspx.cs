/*
 * Edits the server's SMTP and digest email settings and can send a test email. Every handler first
 * fetches the stored VaultServerEmailOptions and lays the form fields over them, so options not on
 * the form keep their stored values. Saving writes the merged options back with
 * SetServerEmailOptions, while the test handler only passes them to SendTestEmail. The password
 * box is never filled from stored data, and a blank password keeps the stored one.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using VaultLib;
using VaultWebLib;
using VaultServiceAPILib;

namespace VaultService
{
  public class EmailSettings : VaultPage
  {
    protected TextBox TextBoxSMTPServer;
    protected TextBox TextBoxSMTPPort;
    protected CheckBox CheckBoxUseSSL;
    protected TextBox TextBoxSMTPAuthUser;
    protected TextBox TextBoxSMTPPassword;
    protected TextBox TextBoxFromAddress;
    protected TextBox TextBoxServerURL;
    protected TextBox TextBoxDigestSendTime;
    protected Button ButtonSave;
    protected LinkButton LinkButtonOpenTestEmail;
    protected Panel PanelTestEmail;
    protected TextBox TestEmailAddress;
    protected Button ButtonSendTestEmail;
    protected Button ButtonCancelTestEmail;
    protected AjaxControlToolkit.AnimationExtender AnimationExtender2;
    protected AjaxControlToolkit.ModalPopupExtender PanelTestEmail_ModalPopupExtender;

    protected void Page_Load(object sender, EventArgs e)
    {
      Helpers.RequireGlobalAdmin();

      // Client functions that show a progress element and hide another one around partial updates.
      // They are registered on every request under the key "Updating", so the page always has
      // them.
      string strUpdating = "\r\n<script type='text/javascript' language='javascript'>\r\n    function hideBox(comp1)\r\n     {\r\n        \r\n        var p = $get(comp1);\r\n      \r\n        p.style.display = 'none';\r\n\r\n     }\r\n    function onUpdating(nameofprogdiv, nameofdivtohide){\r\n        // get the update progress div\r\n        var updateProgressDiv = $get(nameofprogdiv); \r\n\r\n        \r\n        // make it visible        \r\n        updateProgressDiv.style.display = '';\t    \r\n        // get the update progress div\r\n        var updateProgressDiv = $get(nameofdivtohide); \r\n\r\n        \r\n        // make it visible        \r\n        updateProgressDiv.style.display = 'none';\t            \r\n           \r\n    }\r\n\r\n    function onUpdated(nameofprogdiv) {\r\n        // get the update progress div\r\n        var updateProgressDiv = $get(nameofprogdiv) ;\r\n        // make it invisible\r\n        updateProgressDiv.style.display = 'none';\r\n\r\n\r\n    }\r\n</script>";
      Page.ClientScript.RegisterStartupScript(this.GetType(), "Updating", strUpdating);

      if (!IsPostBack)
      {
        VaultServerEmailOptions eEmailOptions;

        int nReturn = VaultAdminServiceAPI.GetServerEmailOptions(out eEmailOptions);
        // A load failure throws rather than showing a message, so the form is never shown half
        // filled.
        if (nReturn != 0)
        {
          throw new Exception("An error occurred loading Email Options: " + Helpers.ErrorMessage(nReturn));
        }

        this.TextBoxSMTPServer.Text = eEmailOptions.SMTPServer;
        this.TextBoxSMTPPort.Text = eEmailOptions.SMTPPort.ToString();
        this.TextBoxSMTPAuthUser.Text = eEmailOptions.SMTPAuthUserName;
        this.CheckBoxUseSSL.Checked = eEmailOptions.SMTPUseSSL;
        this.TextBoxSMTPPassword.Text = string.Empty;
        // The stored password never reaches the browser: the box is emptied and any value
        // attribute is removed.
        this.TextBoxSMTPPassword.Attributes.Remove("value");
        this.TextBoxFromAddress.Text = eEmailOptions.SMTPFromAddress;
        this.TextBoxServerURL.Text = eEmailOptions.ServerURL;
        // The digest time is taken from the text form of the date, split at spaces, with the time
        // as the second token. For example, "1/1/1900 6:30:00 PM" gives "1/1/1900", "6:30:00" and
        // "PM".
        string[] digestStrings = eEmailOptions.DigestSendTime.ToString().Split(new char[] { ' ' });
        // hrs:min:sec
        string[] times = digestStrings[1].Split(new char[] { ':' });

        // if the time carries an AM or PM designator, need to persist it
        this.TextBoxDigestSendTime.Text = times[0] + ":" + times[1];
        // With a 12-hour format the third token holds AM or PM and is appended, so the example
        // shows "6:30 PM". With a 24-hour format, "18:30:00" yields just "18:30".
        if (digestStrings.Length >= 3)
        {
          if (digestStrings[2].ToUpper() == "AM" || digestStrings[2].ToUpper() == "PM")
          {
            this.TextBoxDigestSendTime.Text += ' ' + digestStrings[2];
          }
        }
      }
    }

    protected void ButtonSave_Click(object sender, EventArgs e)
    {
      int nReturn;
      VaultServerEmailOptions eEmailOptions;

      // Options are fetched fresh so that fields not on this form are written back unchanged.
      nReturn = VaultAdminServiceAPI.GetServerEmailOptions(out eEmailOptions);
      if (nReturn != 0)
      {
        ShowErrorMessage("An error occurred: " + Helpers.ErrorMessage(nReturn));
        return;
      }
      
      eEmailOptions.SMTPServer = TextBoxSMTPServer.Text;
      eEmailOptions.SMTPPort = int.Parse(TextBoxSMTPPort.Text);
      eEmailOptions.SMTPAuthUserName = TextBoxSMTPAuthUser.Text;
      // The password is replaced only when one was typed, or when the user name is blank. So user
      // "mail" with an empty box keeps the stored password, while an empty user name with an empty
      // box stores an empty password.
      if (TextBoxSMTPPassword.Text != string.Empty || TextBoxSMTPAuthUser.Text == string.Empty)
        eEmailOptions.SMTPAuthPassWord = TextBoxSMTPPassword.Text;
      eEmailOptions.SMTPFromAddress = TextBoxFromAddress.Text;
      eEmailOptions.SMTPUseSSL = CheckBoxUseSSL.Checked;
      eEmailOptions.ServerURL = TextBoxServerURL.Text;
      // Only the time of day matters: the text is parsed after a fixed date, so "6:30 PM" becomes
      // 6:30 PM on 1/1/1900, stored as local time.
      eEmailOptions.DigestSendTime = new VaultDateTime(Convert.ToDateTime("1/1/1900 " + this.TextBoxDigestSendTime.Text), VaultDateTime.LocalKind);

      nReturn = VaultAdminServiceAPI.SetServerEmailOptions(eEmailOptions);
      if (nReturn != 0)
      {
        ShowErrorMessage("An error occurred: " + Helpers.ErrorMessage(nReturn));
        return;
      }
      // Removes the value attribute again so no password value is rendered back after the save.
      this.TextBoxSMTPPassword.Attributes.Remove("value");
      ShowFeedbackMessage(FeedbackMessageType.Success, "The settings have been saved.");
    }

    /// <summary>
    /// Tests the settings as typed without saving them. The form fields are laid over the stored
    /// options, and the result goes only to SendTestEmail.
    /// </summary>
    protected void ButtonSendTestEmail_Click(object sender, EventArgs e)
    {
      VaultServerEmailOptions eEmailOptions;

      int nReturn = 1;
      nReturn = VaultAdminServiceAPI.GetServerEmailOptions(out eEmailOptions);
      if (nReturn != 0)
      {
        ShowErrorMessage("An error occurred: " + Helpers.ErrorMessage(nReturn));
        return;
      }

      eEmailOptions.SMTPServer = TextBoxSMTPServer.Text;
      // A port that doesn't parse stops here with a message instead of an exception.
      try
      {
        eEmailOptions.SMTPPort = int.Parse(this.TextBoxSMTPPort.Text);
      }
      catch
      {
        ShowErrorMessage("Please enter a valid SMTP port. The default port for SMTP is 25.");
        return;
      }
      eEmailOptions.SMTPAuthUserName = this.TextBoxSMTPAuthUser.Text;
      // Without a typed password, the stored one is used for the test.
      if (this.TextBoxSMTPPassword.Text != string.Empty)
        eEmailOptions.SMTPAuthPassWord = this.TextBoxSMTPPassword.Text;
      eEmailOptions.SMTPFromAddress = this.TextBoxFromAddress.Text;
      eEmailOptions.SMTPUseSSL = this.CheckBoxUseSSL.Checked;
      eEmailOptions.ServerURL = this.TextBoxServerURL.Text;

      if (eEmailOptions.SMTPServer == null || eEmailOptions.SMTPServer == string.Empty)
      {
        ShowErrorMessage("Please enter a valid SMTP server address. ");
        return;
      }

      if (this.TestEmailAddress.Text == null || this.TestEmailAddress.Text == string.Empty)
      {
        ShowErrorMessage("Please enter a valid email address to send a test email. ");
        return;
      }

      // Port 0 is refused as well, even though it parses.
      if (eEmailOptions.SMTPPort == 0)
      {
        ShowErrorMessage("Please enter a valid SMTP port. The default port for SMTP is 25.");
        return;
      }

      string result = VaultAdminServiceAPI.SendTestEmail(eEmailOptions, this.TestEmailAddress.Text);

      // The service reports success with the exact string "OK". Any other string is shown as the
      // error text.
      if (result != "OK")
      {
        ShowErrorMessage("An error occurred: " + result);
        return;
      }
      ShowFeedbackMessage(FeedbackMessageType.Success, "The email was successfully sent.");
    }

  } // EmailSettings class
} // VaultService namespace
