/*
 * Declares the application service behind the controller: password or verify-code login, auth data
 * for a member id, logout, and login and operation logging. Verify codes are stored per account
 * with an expiry by SetLoginVerifyCode and read back by GetLoginVerifyCode.
 */
using BelraNo.Ms.Data.Dtos;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Data.Enums;

namespace BelraNo.Ms.Services;

public interface IMsAppService
{
    void SetLoginVerifyCode(string account, string code, long expiredTime);
    string GetLoginVerifyCode(string account);

    LoginResultDto Login(string account, string password);
    LoginResultDto VerifyCodeLogin(string account, string code);



    Task<IAppAuthResult> GetAppAuthResult(long memberId);
    /// <summary>
    /// 登出系统
    /// </summary>
    Task Logout();


    void WriteLoginLog(string loginAccount, MsLoginStatusEnum status);
    void WriteOperateLog(string desc, string content, string operateUserId = null);
}
