namespace Torverex.Base.Net
{
    /// <summary>
    /// How a mail is sent to the server: in plain, over SSL, or upgraded with STARTTLS.
    /// </summary>
    public enum SendMailEncryption
    {
        None,
        Ssl,
        StartSsl
    }
}
