/*
 * Sends HTML mail in two separate ways. The static SendMail builds a System.Net.Mail message and
 * hands it to SmtpClient, which gets its login from MailCredential. The instance SendToEmail
 * overloads go through System.Web.Mail and set SMTP authentication, port and SSL as message
 * fields. The config-driven overload reads the account, server and port from appSettings and
 * forwards them to the explicit overload. Every path catches its own exceptions, logs them and
 * reports failure as false rather than throwing.
 */
using System;
using Cobweb.CommonUtility.Logger;
using System.Configuration;
using System.Net;
using System.Net.Mail;
namespace Cobweb.CommonUtility.Network
{
    #region MailCredential
    /// <summary>
    /// Gives SmtpClient the same user name and password for whatever host, port or authentication
    /// scheme it asks about.
    /// </summary>
    public class MailCredential : ICredentialsByHost
    {
        int _port;
        string _userName = "";
        string _userPwd = "";

        public MailCredential(string userName, string password)
        {
            _userName = userName;
            _userPwd = password;
        }

        public MailCredential(string userName, string password, int port)
        {
            _userName = userName;
            _userPwd = password;
            _port = port;
        }

        /// <summary>
        /// host, port and authenticationType play no part in the result, and a new
        /// NetworkCredential is built on every call.
        /// </summary>
        public NetworkCredential GetCredential(string host, int port, string authenticationType)
        {
            return new NetworkCredential(_userName, _userPwd);
        }
    }
    #endregion

    public class EmailHelper
    {

        /// <summary>
        /// Returns true only after Send completes. Any failure while adding attachments, connecting
        /// or sending is logged under "SendMail" and gives false. The client uses SmtpClient's
        /// default port for smtpServer. Disposing the message and the client also releases the
        /// attachment files.
        /// </summary>
        public static bool SendMail(string title, string mailBody, string fromEmail, string toEmail, string smtpServer, string userName, string password, params string[] attachments)
        {
            try
            {
                using (MailMessage msg = new MailMessage(fromEmail, toEmail))
                using (SmtpClient client = new SmtpClient(smtpServer))
                {
                    msg.Subject = title;
                    msg.Body = mailBody;
                    msg.IsBodyHtml = true;
                    // A null attachments array, passed explicitly, is skipped. Each entry is a
                    // file path that Attachment opens, so a missing file throws into the catch and
                    // the mail is not sent.
                    if (attachments != null)
                    {
                        foreach (var attachmentPath in attachments)
                        {
                            msg.Attachments.Add(new Attachment(attachmentPath));
                        }
                    }
                    client.Credentials = new MailCredential(userName, password);
                    client.Send(msg);
                }

                return true;
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("SendMail", ex);
                return false;
            }
        }

        #region Instance Method
        /// <summary>
        /// 根据Config配置发送邮件
        /// </summary>
        /// <param name="toEmail"></param>
        /// <param name="ccEmail"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="attachments"></param>
        /// <returns></returns>
        public bool SendToEmail(string toEmail, string ccEmail, string subject, string body, params string[] attachments)
        {
            string username = ConfigurationManager.AppSettings["EmailUserName"];
            string password = ConfigurationManager.AppSettings["EmailPassword"];
            string smtp = ConfigurationManager.AppSettings["EmailSMTP"];
            int smtpPort = 25;
            // A missing or non-numeric SMTPPort setting falls back to 25: "587" gives 587, while
            // "abc" or no setting at all gives 25.
            if (!int.TryParse(ConfigurationManager.AppSettings["SMTPPort"], out smtpPort))
                smtpPort = 25;

            // Unless all three account settings are present, nothing is sent and nothing is
            // logged; the caller only sees false.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password) || string.IsNullOrEmpty(smtp))
                return false;

            return this.SendToEmail(toEmail, ccEmail, subject, body, username, password, smtp, smtpPort, attachments);

        }

        /// <summary>
        /// 推荐使用
        /// </summary>
        /// <param name="toEmail"></param>
        /// <param name="ccEmail"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="emailUserName"></param>
        /// <param name="emailPassword"></param>
        /// <param name="emailSmtp"></param>
        /// <param name="attachments"></param>
        /// <returns></returns>
        public bool SendToEmail(string toEmail, string ccEmail, string subject, string body, string emailUserName, string emailPassword, string emailSmtp, int smtpPort, params string[] attachments)
        {
            
            try
            {
                System.Web.Mail.MailMessage myMail = new System.Web.Mail.MailMessage();
                // The login user name is also used as the sender address, so emailUserName has to
                // be a usable mailbox address.
                myMail.From = emailUserName;
                myMail.To = toEmail;
                myMail.Subject = subject;
                myMail.Body = body;
                if (attachments != null)
                {
                    foreach (var attachmentPath in attachments)
                    {
                        myMail.Attachments.Add(new System.Web.Mail.MailAttachment(attachmentPath));
                    }
                }
                myMail.Cc = ccEmail;
                myMail.BodyFormat = System.Web.Mail.MailFormat.Html;
                myMail.BodyEncoding = System.Text.Encoding.UTF8;
                // These CDO configuration fields turn on basic SMTP authentication with the given
                // account, set the port and ask for SSL. The server therefore has to accept an SSL
                // connection on smtpPort.
                myMail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", "1");
                myMail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusername", emailUserName);
                myMail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendpassword", emailPassword);
                myMail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpserverport", smtpPort);
                myMail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpusessl", "true");
                // SmtpServer is a static property, so the server set here applies to every
                // SmtpMail.Send in the process until it is set again.
                System.Web.Mail.SmtpMail.SmtpServer = emailSmtp;
                
                System.Web.Mail.SmtpMail.Send(myMail);
                return true;
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("SendToEmail", ex);
                return false;
            }
        }
        #endregion
    }
}
