/*
 * Signs members in by password or by a cached one-time code, with a failed-attempt lockout stored
 * on the member row, and writes login and operation logs. Both login methods fetch the auth user
 * from the member service and pass a comparison delegate to LoginUserVerify. LoginUserVerify
 * throws on failure and updates the error count, lock flag and unlock time through the SqlSugar
 * context. Verification codes share one cache key prefix across set, get and remove.
 */
using BelraNo.Authorization;
using BelraNo.Caching;
using BelraNo.Ms.Data.Dtos;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Data.Enums;
using BelraNo.Ms.Dtos;
using SqlSugar;
using Mapster;
using Microsoft.AspNetCore.Http;
using BelraNo.Ms.Exceptions;
using Microsoft.Extensions.Caching.Distributed;
using BelraNo.FriendlyException;

namespace BelraNo.Ms.Services;

public class MsAppServiceImpl : SimpleClient<MsMemberEntity>, IMsAppService
{
    protected readonly IMsMemberService MemberService;
    protected readonly IDistributedCache DistributedCache;
    protected readonly IAuthenticationServiceProvider AuthenticationServiceProvider;
    public MsAppServiceImpl(
        ISqlSugarClient db,
        IMsMemberService sysMemberService,
        IAuthenticationServiceProvider authenticationServiceProvider,
        IDistributedCache distributedCache
    ) : base()
    {
        // The base constructor takes no arguments, so the injected client is assigned to Context
        // here; every query and update below goes through it.
        Context = db;
        MemberService = sysMemberService;
        DistributedCache = distributedCache;
        AuthenticationServiceProvider = authenticationServiceProvider;
    }


    /// <summary>
    /// Throws LoginLockException or LoginFailException instead of returning a result; returning
    /// normally means the check passed and any error state was cleared.
    /// </summary>
    protected void LoginUserVerify(MsAuthUserIdentity msAuthUser, Func<bool> verifyFn)
    {
        var appOptions = MkApp.GetOptions<MsSettingsOptions>();
        var authUserId = msAuthUser.Id;
        var now = DateTime.Now;
        var unlockDatetime = now;
        var curLoginUser = msAuthUser.NickName ?? msAuthUser.Account ?? msAuthUser.Email;

        if (msAuthUser.IsLock == 1)
        {
            if (!string.IsNullOrEmpty(msAuthUser.UnlockDatetime))
            {
                // If parsing fails, TryParse sets unlockDatetime to DateTime.MinValue, so the lock
                // check below does not throw.
                DateTime.TryParse(msAuthUser.UnlockDatetime, out unlockDatetime);
            }
            // A stored unlock time still in the future rejects the attempt before the credential
            // is checked, reporting the remaining minutes rounded.
            if (now <= unlockDatetime)
                throw new LoginLockException(curLoginUser, Math.Round((unlockDatetime - now).TotalMinutes));
        }
        if (verifyFn())
        {
            if (appOptions.UseLoginErrerLock && msAuthUser.IsLock == 1 && now <= unlockDatetime)
                throw new LoginLockException(curLoginUser, Math.Round((unlockDatetime - now).TotalMinutes));
            // Clears the counter and lock after a successful check; when the member is not locked,
            // unlockDatetime equals now, so the condition holds.
            if (msAuthUser.ErrorCount > 0 || now >= unlockDatetime)
                Context.Updateable<MsMemberEntity>(t => new MsMemberEntity()
                {
                    ErrorCount = 0,
                    IsLock = 0,
                    UnlockDatetime = null
                }).Where(t => t.Id == authUserId).ExecuteCommand();
        }
        else
        {
            // Example: with AllowLoginMaxErrCount 5 and ErrorCount 5, this attempt makes 6, which
            // exceeds the limit and locks the account.
            if (appOptions.UseLoginErrerLock && (msAuthUser.ErrorCount + 1) > appOptions.AllowLoginMaxErrCount)
            {
                if (now > unlockDatetime)
                {
                    unlockDatetime = now;
                }
                // The lock window starts at the later of now and the stored unlock time, and
                // formatting then re-parsing drops fractions of a second; with
                // LoginErrerLockDuration 30 the unlock time lands about 30 minutes ahead.
                unlockDatetime = DateTime.Parse(unlockDatetime.AddMinutes(appOptions.LoginErrerLockDuration).ToString("yyyy-MM-dd HH:mm:ss"));
                Context.Updateable<MsMemberEntity>(t => new MsMemberEntity()
                {
                    ErrorCount = msAuthUser.ErrorCount + 1,
                    IsLock = 1,
                    UnlockDatetime = unlockDatetime,
                }).Where(t => t.Id == authUserId).ExecuteCommand();
                throw new LoginLockException(curLoginUser, Math.Round((unlockDatetime - now).TotalMinutes));
            }
            Context.Updateable<MsMemberEntity>(t => new MsMemberEntity()
            {
                ErrorCount = msAuthUser.ErrorCount + 1,
            }).Where(t => t.Id == authUserId).ExecuteCommand();
            throw new LoginFailException(curLoginUser, "登录失败！");
        }
    }
    /// <summary>
    /// expiredTime is read as minutes; setting a code again for the same account replaces the
    /// previous one.
    /// </summary>
    public void SetLoginVerifyCode(string account, string code, long expiredTime)
    {
        DistributedCache.SetString("MS:LOGIN:VERIFY:" + account, code, new()
        {
            AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(expiredTime)
        });
    }
    public string? GetLoginVerifyCode(string account)
    {
        return DistributedCache.GetString("MS:LOGIN:VERIFY:" + account);
    }
    protected void RemoveLoginVerifyCode(string account)
    {
        DistributedCache.Remove("MS:LOGIN:VERIFY:" + account);
    }
    public T Login<T>(string account, string password) where T : class, new()
    {
        if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(password))
        {
            throw Oops.Bah("登陆失败！");
        }
        var authUser = MemberService.GetMsAppAuthUserByAccount(account);
        if (authUser == null)
        {
            throw Oops.Bah("登陆失败！");
        }
        // Sign-in and the success log run only if verification returns without throwing.
        LoginUserVerify(authUser, () => authUser.Password == password);
        AuthenticationServiceProvider.SignIn(authUser);
        WriteLoginLog(account, MsLoginStatusEnum.SUCCESS);
        return authUser.Adapt<T>();
    }
    public T VerifyCodeLogin<T>(string account, string code) where T : class, new()
    {
        if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(code))
        {
            throw Oops.Bah("登陆失败！");
        }
        var authUser = MemberService.GetMsAppAuthUserByAccount(account);
        if (authUser == null)
        {
            throw Oops.Bah("登陆失败！");
        }
        LoginUserVerify(authUser, () => code == GetLoginVerifyCode(account));
        // The code is removed only after a successful check, so it works once; a wrong code leaves
        // it cached until it expires.
        RemoveLoginVerifyCode(account);
        AuthenticationServiceProvider.SignIn(authUser);
        WriteLoginLog(account, MsLoginStatusEnum.SUCCESS);
        return authUser.Adapt<T>();
    }
    public async Task Logout()
    {
        await AuthenticationServiceProvider.Logout(null);
    }
    public List<MsRouteEntity> GetRoutes()
    {
        return Context.Queryable<MsRouteEntity>().ToList();
    }
    public void WriteLoginLog(string loginAccount, MsLoginStatusEnum status)
    {
        // Client id and IP address fall back to "unknown" when there is no HTTP context or no
        // value.
        var loginRecord = new MsMemberLoginRecordEntity()
        {
            Account = loginAccount,
            ClientId = MkApp.HttpContext?.GetMkReqeustContext()?.RequestClientId ?? "unknown",
            TraceId = MkApp.GetTraceId(),
            IpAddress = MkApp.HttpContext?.GetRemoteIpAddressToIPv4() ?? "unknown",
            Status = status
        };
        Context.Insertable(loginRecord).AutoExecuteReturnRecId();
    }
    public void WriteOperateLog(string desc, string content, string id)
    {
        // id is parsed as a long for both creator and modifier; a non-numeric id makes long.Parse
        // throw.
        var operateLog = new MsOperateLogEntity()
        {
            Content = content,
            Desc = desc,
            Creator = id == null ? null : long.Parse(id),
            Modifier = id == null ? null : long.Parse(id)
        };
        Context.Insertable(operateLog).AutoExecuteReturnRecId();
    }
}
