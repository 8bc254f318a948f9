using System;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;
using Torverex.Base.Net;

namespace Torverex.Base.Messaging
{
    /// <summary>
    /// Sends the mails of a mail block through an SMTP server with System.Net.Mail. The account's
    /// user name is the sender address; with encryption the connection is secured with STARTTLS
    /// (System.Net.Mail's only kind), for Ssl and StartSsl alike.
    /// </summary>
    internal sealed class SmtpClient
    {
        private readonly string server;
        private readonly int port;
        private readonly SendMailEncryption encryption;
        private readonly string userName;
        private readonly string password;

        public SmtpClient(string server, int port, SendMailEncryption encryption, string userName, string password)
        {
            this.server = server;
            this.port = port;
            this.encryption = encryption;
            this.userName = userName;
            this.password = password;
        }

        /// <summary>
        /// Sends the mail in the background and then calls <paramref name="completed"/> with null,
        /// or with the exception that made sending fail.
        /// </summary>
        /// <param name="recipients">addresses separated by ';' or ','</param>
        /// <param name="attachmentPath">a file sent with the mail; none when empty</param>
        /// <param name="replyTo">the reply address; none when empty</param>
        public void SendAsync(string subject, string body, string recipients, string attachmentPath, string replyTo, Action<Exception> completed)
        {
            Task.Run(() =>
            {
                Exception error = null;
                try
                {
                    Send(subject, body, recipients, attachmentPath, replyTo);
                }
                catch (Exception e)
                {
                    error = e;
                }
                completed?.Invoke(error);
            });
        }

        private void Send(string subject, string body, string recipients, string attachmentPath, string replyTo)
        {
            using (var message = new MailMessage())
            using (var client = new System.Net.Mail.SmtpClient(server, port))
            {
                message.From = new MailAddress(userName);
                foreach (var recipient in (recipients ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    message.To.Add(recipient.Trim());
                }
                if (!string.IsNullOrEmpty(replyTo))
                {
                    message.ReplyToList.Add(replyTo);
                }
                message.Subject = subject ?? string.Empty;
                message.Body = body ?? string.Empty;
                if (!string.IsNullOrEmpty(attachmentPath))
                {
                    message.Attachments.Add(new Attachment(attachmentPath));
                }

                client.EnableSsl = encryption != SendMailEncryption.None;
                client.DeliveryMethod = SmtpDeliveryMethod.Network;
                if (!string.IsNullOrEmpty(password))
                {
                    client.Credentials = new NetworkCredential(userName, password);
                }
                client.Send(message);
            }
        }
    }
}
