namespace SympholightWebApi
{
    using System;
    using System.Security.Cryptography;

    using Microsoft.IdentityModel.Tokens;

    /// <summary>
    /// The key that signs the login tokens, and the rules by which the API accepts them. The key
    /// is made when the program starts, so tokens of an earlier run are no longer accepted.
    /// </summary>
    internal static class Keys
    {
        /// <summary>
        /// RS256 needs a key of at least 2048 bits, in a provider of type 24 (RSA and AES), which
        /// signs with SHA-256 as it is.
        /// </summary>
        internal static readonly RsaSecurityKey StaticRsaSecurityKey = new RsaSecurityKey(new RSACryptoServiceProvider(2048, new CspParameters(24)));

        /// <summary>
        /// Accepts the tokens that <see cref="Controllers.AuthController"/> issues: signed with
        /// <see cref="StaticRsaSecurityKey"/>, with its issuer and audience, not expired.
        /// </summary>
        internal static TokenValidationParameters TokenValidationParameters => new TokenValidationParameters
        {
            ClockSkew = TimeSpan.FromMinutes(5),
            IssuerSigningKey = StaticRsaSecurityKey,
            RequireSignedTokens = true,
            RequireExpirationTime = true,
            ValidateLifetime = true,
            ValidateAudience = true,
            ValidateIssuer = true,
            ValidateIssuerSigningKey = true,
            ValidIssuer = "http://localhost:5000",
            ValidAudience = "http://*",
        };
    }
}
