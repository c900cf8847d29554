namespace VaultNotifyService
{
    using System;
    using System.Data.SqlClient;
    using System.Net;
    using System.Net.Mail;
    using VaultLib;

    /// <summary>
    /// Sends the notification e-mails over the SMTP server configured in sgmaster (the server's
    /// e-mail settings), filling in the placeholders the message bodies carry.
    /// </summary>
    public static class Emailer
    {
        /// <summary>
        /// Sends an HTML message to each recipient. Throws when the settings cannot be read or sending fails.
        /// </summary>
        public static void SendHtmlFormattedEmail(SqlConnection conn, SqlTransaction tran, string strSubject, string strBody, string[] arTo)
        {
            Send(conn, tran, strSubject, strBody, arTo, true);
        }

        /// <summary>
        /// Sends a plain-text message to each recipient. Throws when the settings cannot be read or sending fails.
        /// </summary>
        public static void SendPlaintextEmail(SqlConnection conn, SqlTransaction tran, string strSubject, string strBody, string[] arTo)
        {
            Send(conn, tran, strSubject, strBody, arTo, false);
        }

        private static void Send(SqlConnection conn, SqlTransaction tran, string strSubject, string strBody, string[] arTo, bool bHtml)
        {
            VaultServerEmailOptions vseo = VaultServiceBase.Emailer.GetServerEmailOptions(conn, tran);
            if (vseo == null)
            {
                throw new InvalidOperationException("The server's e-mail settings could not be read.");
            }
            // A blank SMTP server means e-mail is turned off.
            if (string.IsNullOrEmpty(vseo.SMTPServer) || vseo.SMTPServer.Trim().Length == 0)
            {
                return;
            }

            string strBodyOut = ExpandPlaceholders(strBody, vseo.ServerURL, bHtml);
            using (SmtpClient smtp = new SmtpClient(vseo.SMTPServer.Trim(), vseo.SMTPPort > 0 ? vseo.SMTPPort : 25))
            {
                smtp.EnableSsl = vseo.SMTPUseSSL;
                if (vseo.SMTPConnectionTimeout > 0)
                {
                    smtp.Timeout = vseo.SMTPConnectionTimeout * 1000;
                }
                if (!string.IsNullOrEmpty(vseo.SMTPAuthUserName))
                {
                    smtp.Credentials = new NetworkCredential(vseo.SMTPAuthUserName, vseo.SMTPAuthPassWord);
                }
                foreach (string strTo in arTo)
                {
                    using (MailMessage msg = new MailMessage())
                    {
                        msg.From = new MailAddress(vseo.SMTPFromAddress);
                        msg.To.Add(strTo);
                        msg.Subject = strSubject;
                        msg.Body = strBodyOut;
                        msg.IsBodyHtml = bHtml;
                        smtp.Send(msg);
                    }
                }
            }
        }

        /// <summary>
        /// Fills in the body placeholders: %SERVERURL% (the server's web address), %LINEBREAK%, the
        /// "published at" lead-ins, and the %BEGINHYPERLINK%..%ENDHYPERLINK% link section, which is
        /// dropped (with the lead-ins) when no server URL is configured.
        /// </summary>
        public static string ExpandPlaceholders(string strBody, string strServerURL, bool bHtml)
        {
            bool bHaveURL = !string.IsNullOrEmpty(strServerURL) && strServerURL.Trim().Length > 0;
            string strBodyOut = strBody ?? string.Empty;
            if (!bHaveURL)
            {
                int nBegin;
                while ((nBegin = strBodyOut.IndexOf("%BEGINHYPERLINK%", StringComparison.Ordinal)) >= 0)
                {
                    int nEnd = strBodyOut.IndexOf("%ENDHYPERLINK%", nBegin, StringComparison.Ordinal);
                    strBodyOut = (nEnd < 0) ? strBodyOut.Remove(nBegin, "%BEGINHYPERLINK%".Length)
                                            : strBodyOut.Remove(nBegin, nEnd + "%ENDHYPERLINK%".Length - nBegin);
                }
            }
            strBodyOut = strBodyOut.Replace("%BEGINHYPERLINK%", string.Empty).Replace("%ENDHYPERLINK%", string.Empty)
                                   .Replace("%BEGINASPX%", string.Empty).Replace("%ENDASPX%", string.Empty)
                                   .Replace("%ITEMPUBLISHEDAT%", bHaveURL ? "The item is published at:" : string.Empty)
                                   .Replace("%DISCUSSIONPUBLISHEDAT%", bHaveURL ? "The discussion is published at:" : string.Empty)
                                   .Replace("%LINEBREAK%", bHtml ? "<br>" + Environment.NewLine : Environment.NewLine);
            if (bHaveURL)
            {
                strBodyOut = strBodyOut.Replace("%SERVERURL%/", "%SERVERURL%").Replace("%SERVERURL%", VaultServiceBase.Emailer.CleanURL(strServerURL.Trim()));
            }
            else
            {
                strBodyOut = strBodyOut.Replace("%SERVERURL%", string.Empty);
            }
            return strBodyOut;
        }
    }
}
