/*
 * Identity written for a signed-in account: id, role names (empty by default), account and
 * nickname.
 */
using BelraNo.Authorization;

namespace BelraNo.Ms;

/// <summary>
/// 登录用户身份，登录时写入认证信息
/// </summary>
public class MsAuthUserIdentity : IAccountIdentity
{
    public long Id { get; set; }

    public string[] RoleNames { get; set; } = [];

    public string? Account { get; set; }

    public string? NickName { get; set; }
}
