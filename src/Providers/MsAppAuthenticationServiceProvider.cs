/*
 * Authentication provider for this app; it adds nothing and passes the HTTP context accessor to
 * AbsAuthenticationServiceProvider.
 */
using Microsoft.AspNetCore.Http;

using BelraNo.Authorization;


namespace BelraNo.Ms.Providers
{
    public class MsAppAuthenticationServiceProvider : AbsAuthenticationServiceProvider
    {
        public MsAppAuthenticationServiceProvider(IHttpContextAccessor httpContextAccessor) : base(httpContextAccessor)
        {
        }
    }
}
