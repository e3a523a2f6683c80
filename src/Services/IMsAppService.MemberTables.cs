/*
 * Declares login by password or verification code, code storage, logout, route listing, and login
 * and operation logging, on top of the member table's simple client; both login methods map the
 * authenticated user into the caller's chosen type T.
 */
using BelraNo.Ms.Data.Dtos;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Data.Enums;
using SqlSugar;

namespace BelraNo.Ms.Services;

public interface IMsAppService : ISimpleClient<MsMemberEntity>
{
    T Login<T>(string account, string password) where T : class, new();
    T VerifyCodeLogin<T>(string account, string code) where T : class, new();
    void SetLoginVerifyCode(string account, string code, long expiredTime);
    string? GetLoginVerifyCode(string account);
    Task Logout();
    List<MsRouteEntity> GetRoutes();

    void WriteLoginLog(string loginAccount, MsLoginStatusEnum status);
    void WriteOperateLog(string desc, string content, string id);
}
