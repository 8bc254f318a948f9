// Stand-in for the ZNetCS Basic authentication library: the credentials of one request.
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;

namespace ZNetCS.AspNetCore.Authentication.Basic.Events
{
    public class ValidatePrincipalContext : PrincipalContext<BasicAuthenticationOptions>
    {
        public ValidatePrincipalContext(HttpContext context, AuthenticationScheme scheme, BasicAuthenticationOptions options, string userName, string password)
            : base(context, scheme, options, null)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; }

        public string Password { get; }
    }
}
