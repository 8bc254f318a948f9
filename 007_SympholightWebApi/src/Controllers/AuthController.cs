/*
 * Issues a signed JWT for a posted username and password. Login answers a null body with 400.
 * Otherwise it hashes the password through the injected IUserAuthorization and asks the same
 * service to verify the name and hash. On success it returns the token and its expiry, and any
 * failed check yields 401.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Security.Claims;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Licensing;
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.Tokens;
using NSwag.Annotations;
using SympholightWebApi.Entities;
using SympholightWebApi.ResponseCodes;
using Localization = SympholightWebApi.Properties.Resources;

namespace SympholightWebApi.Controllers
{
    [TrackCoverage]
    [Route("api/[controller]")]
    [ApiController]
    public class AuthController : Controller
    {
        private static int _unauthorizedCounter;
        private readonly IUserAuthorization _userAuthorization;

        public AuthController(IUserAuthorization userAuthorization)
        {
            _userAuthorization = userAuthorization;
        }

        [SwaggerResponse(HttpStatusCode.OK, typeof(LoginTokenResponse))]
        [SwaggerResponse(HttpStatusCode.BadRequest, typeof(ApiResponse), Description = "Invalid client request.")]
        [SwaggerResponse(HttpStatusCode.Unauthorized, typeof(ApiResponse), Description = "Username or password is incorrect.")]
        [HttpPost]
        [Route("login")]
        public IActionResult Login([FromBody] Login user)
        {
            if (user == null)
            {
                return new ApiBadRequest(Localization.InvalidClientRequest);
            }

            // VerifyCredentials receives the hash, not the plain password, so
            // CalculatePasswordHash must hash the same way the stored credentials were hashed for
            // a user to match.
            if (_userAuthorization.VerifyCredentials(user.Username, _userAuthorization.CalculatePasswordHash(user.Password)))
            {
                // The token is signed with RSA-SHA256 using Keys.StaticRsaSecurityKey, so whatever
                // validates it must hold the matching RSA key.
                SigningCredentials signinCredentials = new(Keys.StaticRsaSecurityKey, SecurityAlgorithms.RsaSha256);

                // second argument wont work if not from SympholightWebApp
                List<Claim> claimsInfo = new()
                {
                    new Claim(ClaimTypes.Name, user.Username),
                    new Claim("aud", "SympholightWebApp")
                };

                // The same local-time value sets the token's expiry and is returned in the
                // response, so the client learns the 60-minute lifetime without decoding the
                // token.
                DateTime expDateTime = DateTime.Now.AddMinutes(60);

                var tokenOptions = new JwtSecurityToken(
                    "http://localhost:5000",
                    "http://*",
                    claimsInfo,
                    expires: expDateTime,
                    signingCredentials: signinCredentials
                );

                string tokenString = new JwtSecurityTokenHandler().WriteToken(tokenOptions);

                return Ok(new LoginTokenResponse(tokenString, expDateTime));
            }
            
            // Reached whenever verification fails; the message does not say which of the two
            // fields was wrong.
            return new ApiUnauthorized(new ApiResponse(Localization.UsernameOrPasswordIsIncorrect));
        }
    }
}
