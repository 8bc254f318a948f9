// Stand-in for the ZNetCS Basic authentication library: reads "Authorization: Basic
// base64(user:password)", lets the events decide, and challenges with 401 and the realm.
using System;
using System.Text;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using ZNetCS.AspNetCore.Authentication.Basic.Events;

namespace ZNetCS.AspNetCore.Authentication.Basic
{
    public class BasicAuthenticationHandler : AuthenticationHandler<BasicAuthenticationOptions>
    {
        private const string Prefix = "Basic ";

        public BasicAuthenticationHandler(IOptionsMonitor<BasicAuthenticationOptions> options, ILoggerFactory logger, UrlEncoder encoder, ISystemClock clock)
            : base(options, logger, encoder, clock)
        {
        }

        protected new BasicAuthenticationEvents Events => (BasicAuthenticationEvents)base.Events;

        protected override Task<object> CreateEventsAsync() => Task.FromResult<object>(new BasicAuthenticationEvents());

        protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            string header = Request.Headers["Authorization"];
            if (string.IsNullOrEmpty(header) || !header.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase))
            {
                return AuthenticateResult.NoResult();
            }

            string credentials;
            try
            {
                credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(Prefix.Length).Trim()));
            }
            catch (FormatException)
            {
                return AuthenticateResult.Fail("Invalid basic authentication header.");
            }

            int colon = credentials.IndexOf(':');
            if (colon < 0)
            {
                return AuthenticateResult.Fail("Invalid basic authentication header.");
            }

            var context = new ValidatePrincipalContext(Context, Scheme, Options, credentials.Substring(0, colon), credentials.Substring(colon + 1));
            return await Events.ValidatePrincipalAsync(context);
        }

        protected override Task HandleChallengeAsync(AuthenticationProperties properties)
        {
            Response.StatusCode = 401;
            Response.Headers["WWW-Authenticate"] = "Basic realm=\"" + Options.Realm + "\"";
            return Task.CompletedTask;
        }
    }
}
