/*
 * Handles sign-in by password or by verification code. Each path looks up the account, runs
 * LoginUserVerify, signs in the identity from CreateSignInUserIdentity, and writes a success
 * LoginRecord. LoginUserVerify enforces password age, lock windows and failed-attempt counting,
 * and it throws on any rejection. Its Update calls, inherited from SimpleClient<MsAccount>,
 * rewrite the account row. Codes live in the distributed cache under "MS:LOGIN:VERIFY:" plus the
 * account, and are removed after a successful code login. The class also builds the post-login
 * menu, route, role and permission payload and writes operation logs.
 */
using Mapster;

using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Distributed;

using BelraNo.Authorization;
using BelraNo.Dataview;
using BelraNo.Ms.Data.Dtos;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Data.Enums;
using BelraNo.Ms.Exceptions;

using SqlSugar;

using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;

using static BelraNo.FriendlyException.Oops;

namespace BelraNo.Ms.Services
{
    /// <summary>
    /// 系统APP服务实现类
    /// </summary>
    public sealed class MsAppServiceImpl<TSignInUserIdentity> : SimpleClient<MsAccount>, IMsAppService
        where TSignInUserIdentity : class, IAccountIdentity, new()
    {
        private readonly IMsAccountService AccountService;

        private readonly IDistributedCache DistributedCache;

        private readonly IAuthenticationServiceProvider AuthenticationServiceProvider;

        public MsAppServiceImpl(
            ISqlSugarClient db,
            IMsAccountService sysAccountService,
            IAuthenticationServiceProvider authenticationServiceProvider,
            IDistributedCache distributedCache)
        {
            // Gives the inherited SimpleClient this client, so every Update in this class writes
            // the MsAccount table through it.
            Context = db;
            AccountService = sysAccountService;
            DistributedCache = distributedCache;
            AuthenticationServiceProvider = authenticationServiceProvider;
        }

        /// <summary>
        /// Checks run in this order: password age, an active lock, then the credential through
        /// verifyFn. Success clears the error state. Failure increments ErrorCount and may lock the
        /// account. Every rejection is thrown, and normal return means sign-in may proceed.
        /// </summary>
        private void LoginUserVerify(MsAccount member, Func<bool> verifyFn)
        {
            var authUserId = member.Id;
            var msOptions = MkApp.GetOptions<MsSettingsOptions>();
            var nowTime = DateTime.Now;
            // The age check comes before the credential check. An expired password is rejected
            // even when the supplied credential is wrong. Example: with a cycle of 90, a password
            // changed exactly 90 days ago is rejected, because now equals the limit.
            if (msOptions.PasswordUpdateTimeCycle > 0)
            {
                DateTime? lastUpdateTime = member.PasswordUpdateDatetime ?? member.UpdatedAt;
                if (!lastUpdateTime.HasValue)
                {
                    throw new PasswordSecurityException(member.Account, "监测到密码存在安全风险,请前去修改密码!");
                }
                if (nowTime >= lastUpdateTime.Value.AddDays(msOptions.PasswordUpdateTimeCycle))
                {
                    throw new PasswordSecurityException(member.Account, $"密码已经超过{msOptions.PasswordUpdateTimeCycle}天未修改了,为保证安全,请前去修改密码!");
                }
            }

            // A null unlock time falls back to now. A locked account with no unlock time then
            // satisfies now <= now and throws with 0 minutes remaining.
            var unlockDatetime = member.UnlockDatetime ?? nowTime;
            // A locked account inside its window is rejected before verifyFn runs, so ErrorCount
            // does not grow during the lock.
            if (member.IsLock == YesOrNoEnum.Y)
            {
                if (nowTime <= unlockDatetime)
                    throw new LoginLockException(member.Account, Math.Round((unlockDatetime - nowTime).TotalMinutes));
            }
            if (verifyFn.Invoke())
            {
                if (msOptions.UseLoginErrerLock)
                {
                    if (member.IsLock == YesOrNoEnum.Y)
                    {
                        if (nowTime <= unlockDatetime)
                            throw new LoginLockException(member.Account, Math.Round((unlockDatetime - nowTime).TotalMinutes));
                    }
                }
                // When UnlockDatetime is null, the fallback makes the second test true. The reset
                // is then written on every such success, even with ErrorCount 0.
                if (member.ErrorCount > 0 || nowTime >= unlockDatetime)
                {
                    _ = Update(t => new MsAccount() { ErrorCount = 0, IsLock = YesOrNoEnum.N, UnlockDatetime = null }, t => t.Id == authUserId);
                }
            }
            else
            {
                if (msOptions.UseLoginErrerLock)
                {
                    // Example with a maximum of 5: failures at counts 0 to 4 raise the count to 1
                    // to 5 with LoginFailException. The next failure gives 6 > 5 and locks the
                    // account.
                    if ((member.ErrorCount + 1) > msOptions.AllowLoginMaxErrCount)
                    {
                        // The lock is counted from the later of now and the stored unlock time.
                        if (nowTime > unlockDatetime)
                        {
                            unlockDatetime = nowTime;
                        }
                        // The string round-trip drops fractional seconds. With 30 minutes and now
                        // at 10:00:30.750, the unlock time is 10:30:30.
                        unlockDatetime = DateTime.Parse(unlockDatetime.AddMinutes(msOptions.LoginErrerLockDuration).ToString("yyyy-MM-dd HH:mm:ss"));
                        _ = Update(t => new MsAccount()
                        {
                            ErrorCount = member.ErrorCount + 1,
                            IsLock = YesOrNoEnum.Y,
                            UnlockDatetime = unlockDatetime,
                        }, t => t.Id == authUserId);
                        // This branch writes its own increment and throws, so the plain increment
                        // below is not applied as well.
                        throw new LoginLockException(member.Account, Math.Round((unlockDatetime - nowTime).TotalMinutes));
                    }
                }
                _ = Update(t => new MsAccount()
                {
                    ErrorCount = member.ErrorCount + 1,
                }, t => t.Id == authUserId);
                throw new LoginFailException(member.Account, "登录失败！");
            }
        }

        /// <summary>
        /// Both null gives true and one null gives false. Otherwise the UTF-8 bytes are compared
        /// with FixedTimeEquals, which returns false when the lengths differ.
        /// </summary>
        private static bool FixedTimeStringEquals(string left, string right)
        {
            if (left == null || right == null)
            {
                return left == null && right == null;
            }
            return CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(left), Encoding.UTF8.GetBytes(right));
        }

        /// <summary>
        /// 移除验证码
        /// </summary>
        /// <param name="account"></param>
        private void RemoveLoginVerifyCode(string account)
        {
            DistributedCache.Remove("MS:LOGIN:VERIFY:" + account);
        }

        /// <summary>
        /// 创建认证用户信息
        /// </summary>
        public TSignInUserIdentity CreateSignInUserIdentity(MsAccount member)
        {
            // Mapster copies matching properties. Id and RoleNames are then set explicitly.
            var identity = member.Adapt<TSignInUserIdentity>();
            // Tenant and User identities pass true to GetMemberRoles and also receive
            // SuperAdminRoleName on top of their stored roles.
            var roleNames = AccountService.GetMemberRoles(member.Id, member.Identity is AccountIdentityEnum.Tenant or AccountIdentityEnum.User).Select(role => role.Name).ToList();
            if (member.Identity is AccountIdentityEnum.Tenant or AccountIdentityEnum.User)
            {
                roleNames.Add(MsAuthorizeAttribute.SuperAdminRoleName);
            }
            identity.Id = member.Id;
            identity.RoleNames = [.. roleNames];
            return identity;
        }

        /// <summary>
        /// 设置登陆验证码
        /// </summary>
        /// <param name="account"></param>
        /// <param name="code"></param>
        /// <param name="expiredTime"></param>
        public void SetLoginVerifyCode(string account, string code, long expiredTime)
        {
            // expiredTime is in minutes and the expiry is absolute. With 5, the code disappears 5
            // minutes after it is set, however often it is read.
            var option = new DistributedCacheEntryOptions()
            {
                AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(expiredTime),
            };
            // Get and Remove build the same key, so all three must stay identical.
            DistributedCache.SetString("MS:LOGIN:VERIFY:" + account, code, option);
        }

        /// <summary>
        /// 获取登陆验证码
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public string GetLoginVerifyCode(string account)
        {
            return DistributedCache.GetString("MS:LOGIN:VERIFY:" + account);
        }

        /// <summary>
        /// 登陆
        /// </summary>
        /// <param name="account"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        /// <exception cref="LoginFailException"></exception>
        public LoginResultDto Login(string account, string password)
        {
            // Empty input and an unknown account both throw the same message.
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(password))
            {
                throw Bah("登陆失败！");
            }

            var member = AccountService.GetBaseMemberInfo(account) ?? throw Bah("登陆失败！");
            // The check compares the stored Password field with the supplied value.
            LoginUserVerify(member, () => FixedTimeStringEquals(member.Password, password));

            // Reached only when LoginUserVerify returns. No sign-in or success record happens on
            // rejection.
            AuthenticationServiceProvider.SignIn(CreateSignInUserIdentity(member));

            WriteLoginLog(account, MsLoginStatusEnum.SUCCESS);
            return member.Adapt<LoginResultDto>();
        }

        /// <summary>
        /// 跟据传入的用户获取对应的模块信息和登陆用户信息
        /// </summary>
        /// <returns></returns>
        public async Task<IAppAuthResult> GetAppAuthResult(long memberId)
        {
            // Throws when no account matches memberId. The menus, routes, permission points and
            // roles are then loaded synchronously for that account.
            var member = await AccountService.GetFirstAsync(member => member.Id == memberId) ?? throw Bah("用户信息异常");

            var menus = AccountService.GetLoginMemberAccessibleMenus(member);
            var routes = AccountService.GetLoginMemberAccessibleRoutes(member);
            var permissionPoints = AccountService.GetLoginMemberPermissionPoints(member);
            var roles = AccountService.GetMemberRoles(memberId, member.Identity is AccountIdentityEnum.Tenant or AccountIdentityEnum.User);

            return new AppAuthResultDto<MsAppMember>()
            {
                Member = member.Adapt<MsAppMember>(),
                Menus = menus.Adapt<List<AppMenuItem>>(),
                Routes = routes.Adapt<List<AppRoute>>(),
                Roles = roles.Adapt<List<AppRole>>(),
                PermissionPoints = permissionPoints.Adapt<List<AppPermissionPoint>>(),
            };
        }

        /// <summary>
        /// 验证码登陆
        /// </summary>
        /// <param name="account"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        /// <exception cref="LoginFailException"></exception>
        public LoginResultDto VerifyCodeLogin(string account, string code)
        {
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(code))
            {
                throw Bah("登陆失败！");
            }

            var member = AccountService.GetBaseMemberInfo(account) ?? throw Bah("登陆失败！");
            // An expired or missing code reads as null, so the comparison is false. The attempt
            // then counts as a failure.
            LoginUserVerify(member, () => FixedTimeStringEquals(code, GetLoginVerifyCode(account)));
            // The code is removed only after verification succeeds. A failed attempt leaves the
            // code usable until it expires, and a successful one makes it single-use.
            RemoveLoginVerifyCode(account);
            AuthenticationServiceProvider.SignIn(CreateSignInUserIdentity(member));
            WriteLoginLog(account, MsLoginStatusEnum.SUCCESS);
            return member.Adapt<LoginResultDto>();
        }

        public async Task Logout()
        {
            await AuthenticationServiceProvider.Logout(null);
        }

        /// <summary>
        /// 记录登陆日志
        /// </summary>
        /// <param name="loginAccount"></param>
        /// <param name="status"></param>
        public void WriteLoginLog(string loginAccount, MsLoginStatusEnum status)
        {
            // Outside an HTTP request there is no HttpContext, so ClientId and IpAddress fall back
            // to "unknown".
            _ = Context.Insertable<LoginRecord>(new LoginRecord()
            {
                Account = loginAccount,
                ClientId = MkApp.HttpContext?.GetMkReqeustContext()?.RequestClientId ?? "unknown",
                TraceId = MkApp.GetTraceId(),
                IpAddress = MkApp.HttpContext?.GetRemoteIpAddressToIPv4() ?? "unknown",
                Status = status,
            }).AutoExecuteReturnRecId();
        }

        /// <summary>
        /// 记录操作日志
        /// </summary>
        /// <param name="desc"></param>
        /// <param name="content"></param>
        /// <param name="id"></param>
        public void WriteOperateLog(string desc, string content, string id)
        {
            // A null id leaves Creator and Modifier null. "42" becomes 42. Non-numeric or
            // out-of-range text makes long.Parse throw.
            _ = Context.Insertable<OperateLog>(new OperateLog()
            {
                Content = content,
                Desc = desc,
                Creator = id == null ? null : long.Parse(id),
                Modifier = id == null ? null : long.Parse(id),
            }).AutoExecuteReturnRecId();
        }
    }
}
