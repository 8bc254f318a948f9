namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// Hashes the passwords of the core's logins. The configuration keeps a password as the
    /// Base64 form of its hash.
    /// </summary>
    public interface IUserAuthorization
    {
        byte[] GetPasswordHash(string password);

        /// <summary>
        /// The hash of a new random password.
        /// </summary>
        byte[] GeneratePasswordHash();

        /// <summary>
        /// The form in which the configuration keeps the password: the Base64 form of its hash.
        /// </summary>
        string CalculatePasswordHash(string password);

        /// <summary>
        /// True iff the user name and the password hash (as from <see cref="CalculatePasswordHash"/>)
        /// are those of the configured login.
        /// </summary>
        bool VerifyCredentials(string username, string passwordHash);
    }
}
