// Stand-in for the ZNetCS Basic authentication library: the callback that checks the credentials.
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;

namespace ZNetCS.AspNetCore.Authentication.Basic.Events
{
    public class BasicAuthenticationEvents
    {
        /// <summary>
        /// Decides on the user name and password the client sent. Without it no request is
        /// authenticated.
        /// </summary>
        public Func<ValidatePrincipalContext, Task<AuthenticateResult>> OnValidatePrincipal { get; set; } =
            context => Task.FromResult(AuthenticateResult.Fail("No credential validation configured."));

        public virtual Task<AuthenticateResult> ValidatePrincipalAsync(ValidatePrincipalContext context) => OnValidatePrincipal(context);
    }
}
