/*
 * Gates each request on the caller's IPv4 address. When the UseIpAccessControl setting is on and
 * an IIpAccessControlService is registered, that service decides whether the address may pass. In
 * every other case the request goes on to the next delegate. A denied request is logged and
 * answered with a JSON RESTfulResult whose Code is 403, and the rest of the pipeline does not run.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using BelraNo.Ms.Exceptions;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Dataview;
using BelraNo.Ms.Services;
using BelraNo.UnifyResult;
using BelraNo.FriendlyException;

namespace BelraNo.Ms.Middlewares
{
    public class IpAccessControlMiddleware
    {
        private readonly RequestDelegate NextFunc;
        private readonly ILogger<IpAccessControlMiddleware> Log;
        /// <summary>
        /// Read through CurrentValue on every request, so a changed UseIpAccessControl setting
        /// applies to the next request.
        /// </summary>
        private readonly IOptionsMonitor<MsSettingsOptions> MsAppOptions;

        public IpAccessControlMiddleware(
            RequestDelegate next,
            ILogger<IpAccessControlMiddleware> logger,
            IOptionsMonitor<MsSettingsOptions> msAppOptions)
        {
            NextFunc = next;
            Log = logger;
            MsAppOptions = msAppOptions;
        }

        public async Task InvokeAsync(HttpContext context)
        {
            // Starts as allowed, so the request passes when control is off, no service is
            // registered, or no IPv4 address could be read.
            bool accessResult = true;
            var accessIp = context.GetRemoteIpAddressToIPv4();
            if (MsAppOptions.CurrentValue.UseIpAccessControl)
            {
                // Resolved from the request's own service provider rather than the constructor. A
                // scoped registration therefore works, and a missing one yields null.
                var ipAccessService = context.RequestServices.GetService<IIpAccessControlService>();
                if (ipAccessService != null && accessIp != null)
                {
                    accessResult = ipAccessService.VerifyAccess(accessIp);
                }
            }

            if (accessResult)
            {
                await NextFunc(context);
            }
            else
            {
                Log.LogInformation("IP:" + accessIp + " 访问被拒绝");
                // The 403 is only the Code field of the JSON body. The next delegate is never
                // called on this path.
                await context.Response.WriteAsJsonAsync(new RESTfulResult<object>() { Code = StatusCodes.Status403Forbidden, Msg = "拒绝访问" });
            }
        }
    }
}
