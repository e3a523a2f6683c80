/*
 * Guards login actions and records failed attempts. The caller's IPv4 address is checked with
 * IIpAccessControlService; if it is refused, a 403 JSON body is returned. Otherwise the action
 * runs, and lock or failure exceptions are logged through IMsAppService before being rethrown.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using BelraNo.Ms.Data.Enums;
using BelraNo.Ms.Exceptions;
using BelraNo.Ms.Services;
using BelraNo.UnifyResult;

namespace BelraNo.Ms.Filters;

/// <summary>
/// 登录访问控制及登录日志记录
/// </summary>
public class LoginActionAttribute : Attribute, IAsyncActionFilter, IOrderedFilter
{
    /// <summary>
    /// Ordered filters run in ascending Order, so -9 places this before filters with a higher
    /// Order, such as the default 0.
    /// </summary>
    private const int FilterOrder = -9;

    /// <inheritdoc />
    public int Order => FilterOrder;

    /// <inheritdoc />
    public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        var ip = context.HttpContext.GetRemoteIpAddressToIPv4();
        var ipWhiteListService = context.HttpContext.RequestServices.GetService<IIpAccessControlService>();
        var appService = context.HttpContext.RequestServices.GetService<IMsAppService>();
        // If the access control service is not registered, the check cannot pass and the request
        // is refused.
        if (ipWhiteListService is not null && (ipWhiteListService.VerifyLogin(ip)))
        {
            try
            {
                //执行登录方法; the action's exception comes back in the executed context
                if ((await next()).Exception is { } loginException) throw loginException;
            }
            catch (Exception e)
            {
                // Lock is tested first because LoginLockException derives from LoginFailException.
                // PasswordSecurityException is logged as FAIL, and any other exception is rethrown
                // without a log entry.
                if (e is LoginLockException loginLockExc)
                {
                    appService?.WriteLoginLog(loginLockExc.LoginAccount, MsLoginStatusEnum.LOCK);
                }
                else if (e is LoginFailException loginFailExc)
                {
                    appService?.WriteLoginLog(loginFailExc.LoginAccount, MsLoginStatusEnum.FAIL);
                }
                throw;
            }
        }
        else
        {
            // Setting Result without calling next skips the action, and the 403 is carried in the
            // body's Code field.
            context.Result = new JsonResult(new RESTfulResult<object>()
            {
                Code = StatusCodes.Status403Forbidden,
                Msg = "拒绝访问"
            }, UnifyContext.GetSerializerSettings(context));
        }
    }
}
