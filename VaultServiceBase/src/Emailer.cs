/*
 * Sends server email over SMTP using settings read from a stored procedure. GetServerEmailOptions
 * loads the settings row into a VaultServerEmailOptions, which is then packed with the recipients
 * into an Item. Send expands the %SERVERURL% token through CleanURL, adds the CDO fields from
 * SetupSmtpFields and mails each recipient in turn. Failures go to the Windows Application event
 * log. TestEmail is the path that lets them propagate, so it can report the exception chain as
 * text.
 */
using System;
using System.Security.Principal;
using System.Web.Hosting;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Data;
using System.Web.Mail;
using System.Text;
using VaultLib;
using System.Security;

namespace VaultServiceBase
{
	/// <summary>
	/// This class does all the emailing for the server.
	/// </summary>
	/// 
	public class Emailer
	{
		/// <summary>
		/// Reads the first row by column position, so the procedure's column order must match the
		/// nine reads below. It uses the caller's transaction when one is given. On any exception
		/// it logs and returns null, so callers must check for null.
		/// </summary>
		public static VaultServerEmailOptions GetServerEmailOptions(SqlConnection connection, SqlTransaction transaction)
		{
            SqlCommand command;
            if(transaction==null)
                command = new SqlCommand("sgmaster.dbo.spgetemailsettings", connection);
            else
                command = new SqlCommand("sgmaster.dbo.spgetemailsettings", connection, transaction);

			command.CommandType = CommandType.StoredProcedure;
			SqlDataReader reader = null;
			try
			{
				reader = command.ExecuteReader();

				reader.Read();
				VaultServerEmailOptions serverEmailOptions = new VaultServerEmailOptions();
				serverEmailOptions.ServerURL = reader.GetString(0);
				serverEmailOptions.SMTPServer = reader.GetString(1);
				serverEmailOptions.SMTPPort = reader.GetInt32(2);
				serverEmailOptions.SMTPConnectionTimeout = reader.GetInt32(3);
				serverEmailOptions.SMTPUseSSL = reader.GetBoolean(4);
				serverEmailOptions.SMTPAuthType = reader.GetInt32(5);
				serverEmailOptions.SMTPAuthUserName = reader.GetString(6);
				serverEmailOptions.SMTPAuthPassWord = reader.GetString(7);
				serverEmailOptions.SMTPFromAddress = reader.GetString(8);
				reader.Close();

				return serverEmailOptions;
			}
			catch(Exception ex)
			{
				EventLog myLog = new EventLog("Application", ".", "Application"); 
				myLog.WriteEntry("Sending email failed with exception: " + ex.Message + "\r\nStack trace: " + ex.StackTrace, EventLogEntryType.Error); 
				if(reader != null)
				{
					reader.Close();
				}
				return null;
			}

		}


		/// <summary>
		/// Returns "OK" when Send completes. Otherwise it returns "Exception: " followed by one
		/// "Inner Exception:" line per nested exception. Passing true makes Send rethrow, but a
		/// blank SMTP server still yields "OK" because Send exits first.
		/// </summary>
		public static string TestEmail(VaultServerEmailOptions serverEmailOptions, String[] to)
		{
			try
			{
				Send(new Emailer.Item(serverEmailOptions, VaultLib.Brander.ProductName + " test email", to, EmailFormat.PlainText,
					"This test email was sent from the " + VaultLib.Brander.ProductName + " server. To adjust email settings, go to %SERVERURL%/VaultService/EmailSettings.aspx\r\n"), true);
			}
			catch(System.Exception ex)
			{
				string text = "Exception: " + ex.Message;
				Exception innerEx = ex.InnerException;
				while(innerEx != null)
				{
					text += "\r\nInner Exception: " + innerEx.Message;
					innerEx = innerEx.InnerException;
				}
				return text;
			}
			return "OK";
		}

		private static void Send(Emailer.Item item)
		{
			Emailer.Send(item, false);
		}

		private static void Send(Emailer.Item item, bool pleaseThrowExceptions)
		{
			try
			{
				// A missing or blank SMTP server means email is off, so nothing is sent and no
				// error is raised.
				if(item.ServerEmailOptions.SMTPServer == null ||
					item.ServerEmailOptions.SMTPServer.Trim() == String.Empty)
				{
					return;
				}

				SmtpMail.SmtpServer = item.ServerEmailOptions.SMTPServer;

				item.Body = item.Body.Replace("%SERVERURL%/", "%SERVERURL%");	// Clean up any extra slashes that might make it into the message
				// CleanURL always ends with '/', and the previous step drops a slash after the
				// token. So "%SERVERURL%/VaultService/x" ends up with exactly one slash before
				// VaultService.
				item.Body = item.Body.Replace("%SERVERURL%", CleanURL(item.ServerEmailOptions.ServerURL));

				MailMessage mailMessage = new MailMessage();
				mailMessage.From = item.ServerEmailOptions.SMTPFromAddress;
				mailMessage.BodyFormat = item.Format==EmailFormat.PlainText ? System.Web.Mail.MailFormat.Text : System.Web.Mail.MailFormat.Html;

				mailMessage.Body = item.Body;
				mailMessage.Subject = item.Subject;

				SetupSmtpFields(mailMessage, item.ServerEmailOptions);

				// One message object is reused with To replaced each pass, so every recipient gets
				// a separate message. An exception stops the remaining recipients.
				foreach(string path in item.To)
				{
					mailMessage.To = path;
					SmtpMail.Send(mailMessage);
				}
			}
			catch(Exception ex)
			{
				EventLog myLog = new EventLog("Application", ".", "Application"); 
				myLog.WriteEntry("Sending email failed with exception: " + ex.Message + "\r\nStack trace: " + ex.StackTrace, EventLogEntryType.Error); 
				if(pleaseThrowExceptions)
				{
					throw;
				}
			}
		}

		public static string CleanURL(string url)
		{
			string s = url;
			StringBuilder sb = new StringBuilder(s.TrimEnd('/').ToLower());
			if(!url.StartsWith("http://") && !url.StartsWith("https://"))
			{
				sb.Insert(0, "http://");
			}

			string[] removeTheseStrings = new string[]{"/vaultweb", "/vaultservice", "/dragnet", "/vaultpro"};
			foreach(string badString in removeTheseStrings)
			{
				// Keeps the range passed to Replace inside the text, since a suffix longer than
				// the text would make the range invalid.
				if(sb.Length-badString.Length >= 0)
				{
					sb.Replace(badString, "", sb.Length-badString.Length, badString.Length);
				}
			}
			sb.Append('/');
			return sb.ToString();
		}

		private static void SetupSmtpFields(MailMessage mailMessage, VaultServerEmailOptions vseo)
		{
			{
				mailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusing", 2);//sendusing.cdoSendUsingPort
				mailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpserverport", vseo.SMTPPort);
				mailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpconnectiontimeout", vseo.SMTPConnectionTimeout);
				mailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpusessl", vseo.SMTPUseSSL);
				// Authentication fields are added only when a user name is set.
				if(vseo.SMTPAuthUserName != null && vseo.SMTPAuthUserName != "")
				{
					mailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", vseo.SMTPAuthType);
					mailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusername", vseo.SMTPAuthUserName);
					mailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendpassword", vseo.SMTPAuthPassWord);
				}
			}
		}

		/// <summary>
		/// Carries one email into Send, which rewrites Body in place with the server URL expanded.
		/// </summary>
		private class Item
		{
			public VaultServerEmailOptions ServerEmailOptions;
			public string Subject;
			public string[] To;
			public VaultLib.EmailFormat Format;
			public string Body;

			public Item(VaultServerEmailOptions serverEmailOptions, string subject, string[] to, EmailFormat format, string body)
			{
				ServerEmailOptions = serverEmailOptions;
				Subject = subject;
				To = to;
				Format = format;
				Body = body;
			}
		}
	}
}
