// Stand-in for the ZNetCS Basic authentication library: the options of the "Basic" scheme.
using Microsoft.AspNetCore.Authentication;
using ZNetCS.AspNetCore.Authentication.Basic.Events;

namespace ZNetCS.AspNetCore.Authentication.Basic
{
    public class BasicAuthenticationOptions : AuthenticationSchemeOptions
    {
        /// <summary>
        /// Sent to the client in the challenge.
        /// </summary>
        public string Realm { get; set; }

        public new BasicAuthenticationEvents Events
        {
            get => (BasicAuthenticationEvents)base.Events;
            set => base.Events = value;
        }
    }
}
