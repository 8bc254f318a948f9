/*
 * Registers JWT bearer authentication under a scheme name taken from StringTable and adds the
 * authentication middleware to the request pipeline. Tokens must be signed with the single
 * symmetric key held in SigningKey, must carry an expiry, and must name the issuer and audience
 * read from StringTable. AddJwtAuthentication belongs to service registration and
 * UseJwtAuthentication to pipeline setup, so both must be called.
 */
namespace SympholightWebApi {
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Authentication.JwtBearer;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.IdentityModel.Tokens;
    using System;
    using System.Text;
    
    
    internal static class AuthenticationSetup {
        
        /// <summary>
        /// The key bytes are the UTF-8 encoding of a StringTable entry. Because the field is static
        /// readonly, it is built once on first use of the class, and this same instance validates
        /// every token.
        /// </summary>
        internal static readonly SymmetricSecurityKey SigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(StringTable.Get(2730)));
        
        public static void AddJwtAuthentication(this IServiceCollection serviceCollection) {
            serviceCollection.AddAuthentication(StringTable.Get(2717))
                            .AddJwtBearer(options =>
                            {
                                options.TokenValidationParameters = new TokenValidationParameters
                                {
                                    ClockSkew = TimeSpan.FromMinutes(5),
                                    IssuerSigningKey = SigningKey,
                                    RequireSignedTokens = true,
                                    RequireExpirationTime = true,
                                    ValidateLifetime = true,
                                    ValidateAudience = true,
                                    ValidateIssuer = true,
                                    ValidateIssuerSigningKey = true,
                                    ValidIssuer = StringTable.Get(3606),
                                    ValidAudience = StringTable.Get(3647),
                                };
                            });
        }
        
        public static IApplicationBuilder UseJwtAuthentication(this IApplicationBuilder application) {
            application.UseAuthentication();
            return application;
        }
    }
}
