using Torverex.Base.Net;

namespace Torverex.Base.Messaging
{
    /// <summary>
    /// Makes the SMTP client of a mail block from the block's server settings.
    /// </summary>
    internal static class SmtpClientFactory
    {
        public static SmtpClient CreateSmtpClient(string server, int port, SendMailEncryption encryption, string userName, string password)
        {
            return new SmtpClient(server, port, encryption, userName, password);
        }
    }
}
